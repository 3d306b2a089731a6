/*
 * Decodes one map record from a Luban ByteBuf: an Id and MapName, three int values Map1 to Map3
 * with a matching Y offset for each, and a float Scale. Nothing in it refers to other tables, so
 * ResolveRef is empty.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGMap : Luban.BeanBase
{
    public TbGMap(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        MapName = _buf.ReadString();
        Map1 = _buf.ReadInt();
        Map2 = _buf.ReadInt();
        Map3 = _buf.ReadInt();
        // The three offsets are read after all three Map values rather than interleaved with them,
        // matching the serialized layout.
        Map1OffsetY = _buf.ReadInt();
        Map2OffsetY = _buf.ReadInt();
        Map3OffsetY = _buf.ReadInt();
        // Scale is the only float field, read with ReadFloat as the last value of the record.
        Scale = _buf.ReadFloat();
    }

    public static TbGMap DeserializeTbGMap(ByteBuf _buf)
    {
        return new TbGMap(_buf);
    }

    public readonly int Id;
    public readonly string MapName;
    public readonly int Map1;
    public readonly int Map2;
    public readonly int Map3;
    public readonly int Map1OffsetY;
    public readonly int Map2OffsetY;
    public readonly int Map3OffsetY;
    public readonly float Scale;
   
    public const int __ID__ = -2067912029;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "mapName:" + MapName + ","
        + "map1:" + Map1 + ","
        + "map2:" + Map2 + ","
        + "map3:" + Map3 + ","
        + "map1OffsetY:" + Map1OffsetY + ","
        + "map2OffsetY:" + Map2OffsetY + ","
        + "map3OffsetY:" + Map3OffsetY + ","
        + "scale:" + Scale + ","
        + "}";
    }
}

}
