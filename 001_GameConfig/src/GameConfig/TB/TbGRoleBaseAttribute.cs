/*
 * Decodes a record of four ints (Id, Blood, Attack and Defend) from a Luban ByteBuf; TbGRoleUpGrow
 * reads the identical layout. Nothing is resolved.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleBaseAttribute : Luban.BeanBase
{
    public TbGRoleBaseAttribute(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Blood = _buf.ReadInt();
        Attack = _buf.ReadInt();
        Defend = _buf.ReadInt();
    }

    public static TbGRoleBaseAttribute DeserializeTbGRoleBaseAttribute(ByteBuf _buf)
    {
        return new TbGRoleBaseAttribute(_buf);
    }

    public readonly int Id;
    public readonly int Blood;
    public readonly int Attack;
    public readonly int Defend;
   
    public const int __ID__ = 1489419004;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The keys Blood, Attack and Defend keep their capitalization in the output while id is
        // lower case, so any text matching on these keys must use the same case.
        return "{ "
        + "id:" + Id + ","
        + "Blood:" + Blood + ","
        + "Attack:" + Attack + ","
        + "Defend:" + Defend + ","
        + "}";
    }
}

}
