/*
 * Decodes one role record from a Luban ByteBuf: Id, RoleName and an int Spine, then a RoleSkillIds
 * int list, then RoleAttackRange, RoleHight and RoleScale. The list length comes from ReadSize
 * capped at _buf.Size, so a count of 10 read against a Size of 6 gives a 6-element array.
 * ResolveRef is empty.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRole : Luban.BeanBase
{
    public TbGRole(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        RoleName = _buf.ReadString();
        Spine = _buf.ReadInt();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);RoleSkillIds = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();RoleSkillIds[__index0] = __e0;}}
        RoleAttackRange = _buf.ReadInt();
        RoleHight = _buf.ReadInt();
        // RoleScale is read as an int, unlike the float Scale in TbGMap.
        RoleScale = _buf.ReadInt();
    }

    public static TbGRole DeserializeTbGRole(ByteBuf _buf)
    {
        return new TbGRole(_buf);
    }

    public readonly int Id;
    public readonly string RoleName;
    public readonly int Spine;
    public readonly int[] RoleSkillIds;
    public readonly int RoleAttackRange;
    public readonly int RoleHight;
    public readonly int RoleScale;
   
    public const int __ID__ = 319398927;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "roleName:" + RoleName + ","
        + "spine:" + Spine + ","
        + "roleSkillIds:" + Luban.StringUtil.CollectionToString(RoleSkillIds) + ","
        + "roleAttackRange:" + RoleAttackRange + ","
        + "roleHight:" + RoleHight + ","
        + "roleScale:" + RoleScale + ","
        + "}";
    }
}

}
