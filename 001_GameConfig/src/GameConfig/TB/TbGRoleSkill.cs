/*
 * Decodes a skill record: Id, the strings SkillName and SkillController, a SkillArgs string list
 * whose count is ReadSize capped at _buf.Size, and a closing SkillText string. All values stay as
 * raw strings; nothing here parses SkillArgs or looks anything up in Tables.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleSkill : Luban.BeanBase
{
    public TbGRoleSkill(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        SkillName = _buf.ReadString();
        SkillController = _buf.ReadString();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);SkillArgs = new string[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { string __e0;  __e0 = _buf.ReadString();SkillArgs[__index0] = __e0;}}
        // SkillText is read only after all SkillArgs elements, so it depends on that count being
        // right.
        SkillText = _buf.ReadString();
    }

    public static TbGRoleSkill DeserializeTbGRoleSkill(ByteBuf _buf)
    {
        return new TbGRoleSkill(_buf);
    }

    public readonly int Id;
    public readonly string SkillName;
    public readonly string SkillController;
    public readonly string[] SkillArgs;
    public readonly string SkillText;
   
    public const int __ID__ = 1673095042;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "skillName:" + SkillName + ","
        + "skillController:" + SkillController + ","
        + "skillArgs:" + Luban.StringUtil.CollectionToString(SkillArgs) + ","
        + "skillText:" + SkillText + ","
        + "}";
    }
}

}
