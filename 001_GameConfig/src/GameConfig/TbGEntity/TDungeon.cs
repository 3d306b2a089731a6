using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TbGEntity
{
public sealed partial class TDungeon : Luban.BeanBase
{
    /// <summary>
    /// One floor of a dungeon: its name, then the counted list of rewards for clearing it.
    /// </summary>
    public TDungeon(ByteBuf _buf) 
    {
        Name = _buf.ReadString();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);Rewards = new GameConfig.TbGEntity.TReward[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { GameConfig.TbGEntity.TReward __e0;  __e0 = GameConfig.TbGEntity.TReward.DeserializeTReward(_buf);Rewards[__index0] = __e0;}}
    }

    public static TDungeon DeserializeTDungeon(ByteBuf _buf)
    {
        return new TDungeon(_buf);
    }

    public readonly string Name;
    public readonly GameConfig.TbGEntity.TReward[] Rewards;
   
    public const int __ID__ = -191293256;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Each reward resolves its resource.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in Rewards) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "name:" + Name + ","
        + "rewards:" + Luban.StringUtil.CollectionToString(Rewards) + ","
        + "}";
    }
}

}
