/*
 * Reads one on-hook level entry from a Luban ByteBuf, Level then Name, so the order must match the
 * data. ResolveRef links nothing. ToString gives level 2 named X as { level:2,name:X,}.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TbGEntity
{
public sealed partial class TOnHookLevel : Luban.BeanBase
{
    /// <summary>
    /// One level of an on-hook map: its level number, then its name.
    /// </summary>
    public TOnHookLevel(ByteBuf _buf) 
    {
        Level = _buf.ReadInt();
        Name = _buf.ReadString();
    }

    public static TOnHookLevel DeserializeTOnHookLevel(ByteBuf _buf)
    {
        return new TOnHookLevel(_buf);
    }

    public readonly int Level;
    public readonly string Name;
   
    /// <summary>
    /// Fixed type id that GetTypeId reports for this bean.
    /// </summary>
    public const int __ID__ = 1503395840;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "level:" + Level + ","
        + "name:" + Name + ","
        + "}";
    }
}

}
