/*
 * Decodes a record of an int Id and two strings, Args and Tig, read from a Luban ByteBuf in that
 * order; it holds no references, so ResolveRef does nothing.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGGlobal : Luban.BeanBase
{
    public TbGGlobal(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Args = _buf.ReadString();
        Tig = _buf.ReadString();
    }

    public static TbGGlobal DeserializeTbGGlobal(ByteBuf _buf)
    {
        return new TbGGlobal(_buf);
    }

    public readonly int Id;
    public readonly string Args;
    public readonly string Tig;
   
    public const int __ID__ = 1682089212;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The output keeps a trailing comma: Id 3, Args "a" and Tig "b" give "{
        // id:3,args:a,tig:b,}".
        return "{ "
        + "id:" + Id + ","
        + "args:" + Args + ","
        + "tig:" + Tig + ","
        + "}";
    }
}

}
