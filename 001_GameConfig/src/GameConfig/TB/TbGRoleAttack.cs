/*
 * Decodes an attack record: an int Id, an AttackWay string, then an AttackArgs string list whose
 * length is ReadSize capped at _buf.Size. The arguments stay as raw strings; nothing here parses
 * them or resolves them against other tables.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleAttack : Luban.BeanBase
{
    public TbGRoleAttack(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        AttackWay = _buf.ReadString();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);AttackArgs = new string[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { string __e0;  __e0 = _buf.ReadString();AttackArgs[__index0] = __e0;}}
    }

    public static TbGRoleAttack DeserializeTbGRoleAttack(ByteBuf _buf)
    {
        return new TbGRoleAttack(_buf);
    }

    public readonly int Id;
    public readonly string AttackWay;
    public readonly string[] AttackArgs;
   
    public const int __ID__ = -180357321;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // AttackArgs goes through CollectionToString because concatenating the array directly
        // would print only its type name.
        return "{ "
        + "id:" + Id + ","
        + "attackWay:" + AttackWay + ","
        + "attackArgs:" + Luban.StringUtil.CollectionToString(AttackArgs) + ","
        + "}";
    }
}

}
