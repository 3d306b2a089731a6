using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbBattleResource : Luban.BeanBase
{
    /// <summary>
    /// An int id, then the path of the asset the battle loads for it.
    /// </summary>
    public TbBattleResource(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Path = _buf.ReadString();
    }

    public static TbBattleResource DeserializeTbBattleResource(ByteBuf _buf)
    {
        return new TbBattleResource(_buf);
    }

    public readonly int Id;
    public readonly string Path;
   
    public const int __ID__ = 509266580;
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
        + "path:" + Path + ","
        + "}";
    }
}

}
