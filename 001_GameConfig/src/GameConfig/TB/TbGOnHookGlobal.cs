/*
 * Decodes a record with an int Id and two strings, Args and Tig, from a Luban ByteBuf in that
 * order. Its layout and ToString output match TbGGlobal field for field, and ResolveRef is empty
 * because no field refers to another table.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGOnHookGlobal : Luban.BeanBase
{
    public TbGOnHookGlobal(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Args = _buf.ReadString();
        Tig = _buf.ReadString();
    }

    public static TbGOnHookGlobal DeserializeTbGOnHookGlobal(ByteBuf _buf)
    {
        return new TbGOnHookGlobal(_buf);
    }

    public readonly int Id;
    public readonly string Args;
    public readonly string Tig;
   
    public const int __ID__ = -340649858;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "args:" + Args + ","
        + "tig:" + Tig + ","
        + "}";
    }
}

}
