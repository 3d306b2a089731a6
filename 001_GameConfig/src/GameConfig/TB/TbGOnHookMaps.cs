/*
 * Decodes an on-hook map entry from a Luban ByteBuf in this order: Id, Name, MapImage and MapId,
 * then a PetIds int list, then Sign and Introduce. The PetIds length comes from ReadSize capped at
 * _buf.Size. PetIds holds plain ints rather than nested beans, so ResolveRef has nothing to
 * resolve.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGOnHookMaps : Luban.BeanBase
{
    public TbGOnHookMaps(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
        MapImage = _buf.ReadString();
        MapId = _buf.ReadInt();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);PetIds = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();PetIds[__index0] = __e0;}}
        // Sign and Introduce are read after the PetIds elements, so a wrong list count shifts both
        // strings.
        Sign = _buf.ReadString();
        Introduce = _buf.ReadString();
    }

    public static TbGOnHookMaps DeserializeTbGOnHookMaps(ByteBuf _buf)
    {
        return new TbGOnHookMaps(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string MapImage;
    public readonly int MapId;
    public readonly int[] PetIds;
    public readonly string Sign;
    public readonly string Introduce;
   
    public const int __ID__ = 1197577778;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // CollectionToString renders the PetIds array inside the otherwise flat output.
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "mapImage:" + MapImage + ","
        + "mapId:" + MapId + ","
        + "petIds:" + Luban.StringUtil.CollectionToString(PetIds) + ","
        + "sign:" + Sign + ","
        + "introduce:" + Introduce + ","
        + "}";
    }
}

}
