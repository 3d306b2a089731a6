/*
 * Decodes a record of an int Id followed by one nested TDungeon read from the same ByteBuf
 * position. TbGSysDungeon160002 has the identical layout and differs only in name and __ID__.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGSysDungeon160001 : Luban.BeanBase
{
    public TbGSysDungeon160001(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Data = GameConfig.TbGEntity.TDungeon.DeserializeTDungeon(_buf);
    }

    public static TbGSysDungeon160001 DeserializeTbGSysDungeon160001(ByteBuf _buf)
    {
        return new TbGSysDungeon160001(_buf);
    }

    public readonly int Id;
    public readonly GameConfig.TbGEntity.TDungeon Data;
   
    public const int __ID__ = -319796436;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Passes Tables to the nested TDungeon; the call is skipped when Data is null.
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
