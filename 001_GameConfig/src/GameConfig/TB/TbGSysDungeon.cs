/*
 * Decodes a dungeon entry: Id, then four strings (Name, Banner, Type and Tigs), then one nested
 * TResource stored in Consume and read from the same buffer position. ResolveRef forwards the
 * Tables instance to Consume, the record's only nested bean.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGSysDungeon : Luban.BeanBase
{
    public TbGSysDungeon(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
        Banner = _buf.ReadString();
        // Type is a string here, whereas TbGShop stores its Type as an int.
        Type = _buf.ReadString();
        Tigs = _buf.ReadString();
        Consume = GameConfig.TbGEntity.TResource.DeserializeTResource(_buf);
    }

    public static TbGSysDungeon DeserializeTbGSysDungeon(ByteBuf _buf)
    {
        return new TbGSysDungeon(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Banner;
    public readonly string Type;
    public readonly string Tigs;
    public readonly GameConfig.TbGEntity.TResource Consume;
   
    public const int __ID__ = 303165446;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // ?. skips resolution when Consume is null.
        Consume?.ResolveRef(tables);
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "banner:" + Banner + ","
        + "type:" + Type + ","
        + "tigs:" + Tigs + ","
        + "consume:" + Consume + ","
        + "}";
    }
}

}
