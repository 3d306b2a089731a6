/*
 * Reads one attribute row from a Luban ByteBuf, Id then Name, so the field order must match the
 * data file. Fields stay read-only after construction, and ResolveRef has nothing to link.
 * ToString prints id 3 named X as { id:3,name:X,}.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGAttribute : Luban.BeanBase
{
    /// <summary>
    /// An int id, then the attribute's name.
    /// </summary>
    public TbGAttribute(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
    }

    public static TbGAttribute DeserializeTbGAttribute(ByteBuf _buf)
    {
        return new TbGAttribute(_buf);
    }

    public readonly int Id;
    public readonly string Name;
   
    public const int __ID__ = 1361501859;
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
