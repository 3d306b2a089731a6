/*
 * Decodes one gift record from a Luban ByteBuf: five scalar fields, then an Exchanges list of
 * TResource and a Rewards list of TReward. Each list starts with a count from ReadSize that is
 * capped at _buf.Size, so a count of 7 read with a Size of 4 gives 4 slots. ResolveRef later hands
 * the Tables instance to every nested entry, and ToString prints all fields.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGGift : Luban.BeanBase
{
    public TbGGift(ByteBuf _buf) 
    {
        // Reads follow the serialized order exactly. The buffer carries no field names, so
        // reordering any line misaligns every later value.
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
        Tig = _buf.ReadString();
        // The cast accepts any int, including one that has no named TGiftLimit member.
        Limit = (GameConfig.TbGEnum.TGiftLimit)_buf.ReadInt();
        LimitValue = _buf.ReadInt();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);Exchanges = new GameConfig.TbGEntity.TResource[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { GameConfig.TbGEntity.TResource __e0;  __e0 = GameConfig.TbGEntity.TResource.DeserializeTResource(_buf);Exchanges[__index0] = __e0;}}
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);Rewards = new GameConfig.TbGEntity.TReward[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { GameConfig.TbGEntity.TReward __e0;  __e0 = GameConfig.TbGEntity.TReward.DeserializeTReward(_buf);Rewards[__index0] = __e0;}}
    }

    public static TbGGift DeserializeTbGGift(ByteBuf _buf)
    {
        return new TbGGift(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Tig;
    public readonly GameConfig.TbGEnum.TGiftLimit Limit;
    public readonly int LimitValue;
    public readonly GameConfig.TbGEntity.TResource[] Exchanges;
    public readonly GameConfig.TbGEntity.TReward[] Rewards;
   
    public const int __ID__ = 319065289;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // The constructor always allocates both arrays, possibly empty, so foreach never meets a
        // null array; ?. skips null elements.
        foreach(var _e in Exchanges) { _e?.ResolveRef(tables); }
        foreach(var _e in Rewards) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "tig:" + Tig + ","
        + "limit:" + Limit + ","
        + "limitValue:" + LimitValue + ","
        + "exchanges:" + Luban.StringUtil.CollectionToString(Exchanges) + ","
        + "rewards:" + Luban.StringUtil.CollectionToString(Rewards) + ","
        + "}";
    }
}

}
