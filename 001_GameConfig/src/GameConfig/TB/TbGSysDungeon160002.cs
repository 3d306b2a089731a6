/*
 * Decodes an int Id and then a nested TDungeon, whose deserializer keeps reading the same ByteBuf.
 * The layout matches TbGSysDungeon160001 exactly; only the class name and __ID__ differ.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGSysDungeon160002 : Luban.BeanBase
{
    public TbGSysDungeon160002(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Data = GameConfig.TbGEntity.TDungeon.DeserializeTDungeon(_buf);
    }

    public static TbGSysDungeon160002 DeserializeTbGSysDungeon160002(ByteBuf _buf)
    {
        return new TbGSysDungeon160002(_buf);
    }

    public readonly int Id;
    public readonly GameConfig.TbGEntity.TDungeon Data;
   
    public const int __ID__ = -319796435;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Forwards Tables to the nested TDungeon; ?. leaves a null Data untouched.
        Data?.ResolveRef(tables);
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "data:" + Data + ","
        + "}";
    }
}

}
