using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TbGEntity
{
public sealed partial class TReward : Luban.BeanBase
{
    /// <summary>
    /// One reward: the id of the resource given, then how many.
    /// </summary>
    public TReward(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Count = _buf.ReadInt();
    }

    public static TReward DeserializeTReward(ByteBuf _buf)
    {
        return new TReward(_buf);
    }

    public readonly int Id;
    /// <summary>
    /// The TbGResource row of Id, set by ResolveRef; null when no row has that id.
    /// </summary>
    public GameConfig.TB.TbGResource Id_Ref;
    public readonly int Count;
   
    public const int __ID__ = 103029105;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        Id_Ref = tables.TbGResource.GetOrDefault(Id);
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "count:" + Count + ","
        + "}";
    }
}

}
