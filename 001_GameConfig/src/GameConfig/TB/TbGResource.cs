/*
 * Decodes one resource record from a Luban ByteBuf in this order: Id, then four strings (Icon,
 * Name, Tig and Args), then an int Quality. No field is resolved against other tables.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGResource : Luban.BeanBase
{
    public TbGResource(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        // Icon precedes Name in this record's layout, so the two strings cannot be swapped without
        // changing the serialized data.
        Icon = _buf.ReadString();
        Name = _buf.ReadString();
        Tig = _buf.ReadString();
        Args = _buf.ReadString();
        Quality = _buf.ReadInt();
    }

    public static TbGResource DeserializeTbGResource(ByteBuf _buf)
    {
        return new TbGResource(_buf);
    }

    public readonly int Id;
    public readonly string Icon;
    public readonly string Name;
    public readonly string Tig;
    public readonly string Args;
    public readonly int Quality;
   
    public const int __ID__ = 1780642599;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "icon:" + Icon + ","
        + "name:" + Name + ","
        + "tig:" + Tig + ","
        + "args:" + Args + ","
        + "quality:" + Quality + ","
        + "}";
    }
}

}
