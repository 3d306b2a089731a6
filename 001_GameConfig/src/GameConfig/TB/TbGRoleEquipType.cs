/*
 * Decodes an equipment type record of an int Id and a string Name from a Luban ByteBuf. It refers
 * to no other table, and ToString gives "{ id:1,name:Helm,}" for Id 1 and Name "Helm".
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleEquipType : Luban.BeanBase
{
    public TbGRoleEquipType(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
    }

    public static TbGRoleEquipType DeserializeTbGRoleEquipType(ByteBuf _buf)
    {
        return new TbGRoleEquipType(_buf);
    }

    public readonly int Id;
    public readonly string Name;
   
    public const int __ID__ = 1533767739;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "}";
    }
}

}
