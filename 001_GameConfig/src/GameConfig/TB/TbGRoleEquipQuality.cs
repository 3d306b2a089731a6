/*
 * Decodes an equipment quality record: Id, an Odds int list, an int Total, a Materials list of
 * TResource, and an int UpTime. Each list count is taken from ReadSize and capped at _buf.Size.
 * Only Materials holds nested beans, so ResolveRef visits just that array.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleEquipQuality : Luban.BeanBase
{
    public TbGRoleEquipQuality(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);Odds = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();Odds[__index0] = __e0;}}
        // Total is read after every Odds element, so a short or long Odds count shifts Total and
        // everything after it.
        Total = _buf.ReadInt();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);Materials = new GameConfig.TbGEntity.TResource[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { GameConfig.TbGEntity.TResource __e0;  __e0 = GameConfig.TbGEntity.TResource.DeserializeTResource(_buf);Materials[__index0] = __e0;}}
        UpTime = _buf.ReadInt();
    }

    public static TbGRoleEquipQuality DeserializeTbGRoleEquipQuality(ByteBuf _buf)
    {
        return new TbGRoleEquipQuality(_buf);
    }

    public readonly int Id;
    public readonly int[] Odds;
    public readonly int Total;
    public readonly GameConfig.TbGEntity.TResource[] Materials;
    public readonly int UpTime;
   
    public const int __ID__ = -177949602;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Materials is always allocated, possibly empty; ?. skips null entries.
        foreach(var _e in Materials) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "odds:" + Luban.StringUtil.CollectionToString(Odds) + ","
        + "total:" + Total + ","
        + "materials:" + Luban.StringUtil.CollectionToString(Materials) + ","
        + "upTime:" + UpTime + ","
        + "}";
    }
}

}
