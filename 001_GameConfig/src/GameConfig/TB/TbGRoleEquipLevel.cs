/*
 * Decodes a two-int record, Id then Exp, from a Luban ByteBuf. With no nested data, ResolveRef
 * does nothing, and ToString prints "{ id:2,exp:150,}" for Id 2 and Exp 150.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleEquipLevel : Luban.BeanBase
{
    public TbGRoleEquipLevel(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Exp = _buf.ReadInt();
    }

    public static TbGRoleEquipLevel DeserializeTbGRoleEquipLevel(ByteBuf _buf)
    {
        return new TbGRoleEquipLevel(_buf);
    }

    public readonly int Id;
    public readonly int Exp;
   
    public const int __ID__ = 294181539;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "exp:" + Exp + ","
        + "}";
    }
}

}
