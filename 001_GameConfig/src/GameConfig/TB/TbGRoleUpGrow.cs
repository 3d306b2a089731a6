/*
 * Decodes four ints (Id, Blood, Attack and Defend) in the same order and with the same ToString
 * keys as TbGRoleBaseAttribute. Only the class name and __ID__ tell the two apart.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleUpGrow : Luban.BeanBase
{
    public TbGRoleUpGrow(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Blood = _buf.ReadInt();
        Attack = _buf.ReadInt();
        Defend = _buf.ReadInt();
    }

    public static TbGRoleUpGrow DeserializeTbGRoleUpGrow(ByteBuf _buf)
    {
        return new TbGRoleUpGrow(_buf);
    }

    public readonly int Id;
    public readonly int Blood;
    public readonly int Attack;
    public readonly int Defend;
   
    public const int __ID__ = 387207741;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The keys keep the capitalized spelling Blood, Attack and Defend.
        return "{ "
        + "id:" + Id + ","
        + "Blood:" + Blood + ","
        + "Attack:" + Attack + ","
        + "Defend:" + Defend + ","
        + "}";
    }
}

}
