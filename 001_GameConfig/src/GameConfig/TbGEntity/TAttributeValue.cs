using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TbGEntity
{
public sealed partial class TAttributeValue : Luban.BeanBase
{
    /// <summary>
    /// An attribute id (a TbGAttribute key), then its value.
    /// </summary>
    public TAttributeValue(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Value = _buf.ReadInt();
    }

    public static TAttributeValue DeserializeTAttributeValue(ByteBuf _buf)
    {
        return new TAttributeValue(_buf);
    }

    public readonly int Id;
    public readonly int Value;
   
    public const int __ID__ = -308305801;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Nothing to resolve: Id stays a plain int, as TbGRoleEquip does not resolve these values.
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
