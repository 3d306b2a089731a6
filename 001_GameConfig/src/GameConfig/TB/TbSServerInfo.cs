/*
 * Decodes a record with an int Id and the strings Args and Tig, read from a Luban ByteBuf in that
 * order, which is the same layout as TbGGlobal. It holds no references, so ResolveRef is empty.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbSServerInfo : Luban.BeanBase
{
    public TbSServerInfo(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Args = _buf.ReadString();
        Tig = _buf.ReadString();
    }

    public static TbSServerInfo DeserializeTbSServerInfo(ByteBuf _buf)
    {
        return new TbSServerInfo(_buf);
    }

    public readonly int Id;
    public readonly string Args;
    public readonly string Tig;
   
    public const int __ID__ = 1231379574;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Prints as "{ id:..,args:..,tig:..,}" with a trailing comma.
        return "{ "
        + "id:" + Id + ","
        + "args:" + Args + ","
        + "tig:" + Tig + ","
        + "}";
    }
}

}
