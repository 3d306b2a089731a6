using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGAttributeFC : Luban.BeanBase
{
    /// <summary>
    /// The attribute id, then the fighting capacity one point of it is worth.
    /// </summary>
    public TbGAttributeFC(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Value = _buf.ReadInt();
    }

    public static TbGAttributeFC DeserializeTbGAttributeFC(ByteBuf _buf)
    {
        return new TbGAttributeFC(_buf);
    }

    /// <summary>
    /// The same key as the TbGAttribute row it rates.
    /// </summary>
    public readonly int Id;
    public readonly int Value;
   
    public const int __ID__ = -1561736544;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Nothing to resolve.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "value:" + Value + ","
        + "}";
    }
}

}
