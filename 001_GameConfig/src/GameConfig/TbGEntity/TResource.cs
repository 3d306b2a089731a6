using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TbGEntity
{
public sealed partial class TResource : Luban.BeanBase
{
    /// <summary>
    /// An amount of one resource: the resource id, then the count.
    /// </summary>
    public TResource(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Count = _buf.ReadInt();
    }

    public static TResource DeserializeTResource(ByteBuf _buf)
    {
        return new TResource(_buf);
    }

    public readonly int Id;
    /// <summary>
    /// The TbGResource row of Id, set by ResolveRef; null when no row has that id.
    /// </summary>
    public GameConfig.TB.TbGResource Id_Ref;
    public readonly int Count;
   
    public const int __ID__ = 125240784;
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
