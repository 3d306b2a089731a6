/*
 * Decodes a shop record whose first value is the string Tig rather than an int Id, followed by the
 * ints GiftId and Type, read from a Luban ByteBuf. GiftId is kept as a plain int, and ResolveRef
 * does not link it to anything.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGShop : Luban.BeanBase
{
    public TbGShop(ByteBuf _buf) 
    {
        Tig = _buf.ReadString();
        GiftId = _buf.ReadInt();
        Type = _buf.ReadInt();
    }

    public static TbGShop DeserializeTbGShop(ByteBuf _buf)
    {
        return new TbGShop(_buf);
    }

    public readonly string Tig;
    public readonly int GiftId;
    public readonly int Type;
   
    public const int __ID__ = 319422095;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "tig:" + Tig + ","
        + "giftId:" + GiftId + ","
        + "type:" + Type + ","
        + "}";
    }
}

}
