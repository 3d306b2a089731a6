/*
 * Decodes a record made of an int Id followed by one nested TOnHookLevel, whose own deserializer
 * keeps reading from the same ByteBuf position.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGOnHookMap120001 : Luban.BeanBase
{
    public TbGOnHookMap120001(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Data = GameConfig.TbGEntity.TOnHookLevel.DeserializeTOnHookLevel(_buf);
    }

    public static TbGOnHookMap120001 DeserializeTbGOnHookMap120001(ByteBuf _buf)
    {
        return new TbGOnHookMap120001(_buf);
    }

    public readonly int Id;
    public readonly GameConfig.TbGEntity.TOnHookLevel Data;
   
    public const int __ID__ = 196461379;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Forwards the Tables instance to the nested TOnHookLevel; ?. skips the call when Data is
        // null.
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
