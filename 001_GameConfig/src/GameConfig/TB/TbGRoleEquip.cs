/*
 * Decodes one equipment record from a Luban ByteBuf: Id, Name, Position, Quality and Icon, then
 * five counted collections in a fixed order. Two of them are nested lists of TAttributeValue,
 * where each outer entry carries its own inner count. Three int lists sit before, between and
 * after them. Every count comes from ReadSize and is capped at _buf.Size. ResolveRef is empty, so
 * the TAttributeValue entries are never handed the Tables instance here.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleEquip : Luban.BeanBase
{
    public TbGRoleEquip(ByteBuf _buf) 
    {
        Id = _buf.ReadInt();
        Name = _buf.ReadString();
        Position = _buf.ReadInt();
        Quality = _buf.ReadInt();
        Icon = _buf.ReadString();
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);LevelBaseAttributesFactors = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();LevelBaseAttributesFactors[__index0] = __e0;}}
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);BaseAttributes = new GameConfig.TbGEntity.TAttributeValue[__n0][];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __n1 = System.Math.Min(_buf.ReadSize(), _buf.Size);GameConfig.TbGEntity.TAttributeValue[] __e0 = new GameConfig.TbGEntity.TAttributeValue[__n1];BaseAttributes[__index0] = __e0;  for(var __index1 = 0; __index1 < __n1 ; __index1++) { GameConfig.TbGEntity.TAttributeValue __e1;  __e1 = GameConfig.TbGEntity.TAttributeValue.DeserializeTAttributeValue(_buf);__e0[__index1] = __e1;}}}
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);LevelHighAttributesFactors = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();LevelHighAttributesFactors[__index0] = __e0;}}
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);HighAttributes = new GameConfig.TbGEntity.TAttributeValue[__n0][];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __n1 = System.Math.Min(_buf.ReadSize(), _buf.Size);GameConfig.TbGEntity.TAttributeValue[] __e0 = new GameConfig.TbGEntity.TAttributeValue[__n1];HighAttributes[__index0] = __e0;  for(var __index1 = 0; __index1 < __n1 ; __index1++) { GameConfig.TbGEntity.TAttributeValue __e1;  __e1 = GameConfig.TbGEntity.TAttributeValue.DeserializeTAttributeValue(_buf);__e0[__index1] = __e1;}}}
        {int __n0 = System.Math.Min(_buf.ReadSize(), _buf.Size);HighAttributeSize = new int[__n0];for(var __index0 = 0; __index0 < __n0 ; __index0++) { int __e0;  __e0 = _buf.ReadInt();HighAttributeSize[__index0] = __e0;}}
    }

    /// <summary>
    /// Thin factory over the constructor; the buffer must be positioned at the record's first
    /// field, Id.
    /// </summary>
    public static TbGRoleEquip DeserializeTbGRoleEquip(ByteBuf _buf)
    {
        return new TbGRoleEquip(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly int Position;
    public readonly int Quality;
    public readonly string Icon;
    public readonly int[] LevelBaseAttributesFactors;
    /// <summary>
    /// This is a jagged array, where BaseAttributes[i] is the inner list read for outer entry i and
    /// inner lengths may differ. For example, an outer count of 2 with inner counts 3 and 1 gives
    /// inner arrays of length 3 and 1, read back to back.
    /// </summary>
    public readonly GameConfig.TbGEntity.TAttributeValue[][] BaseAttributes;
    public readonly int[] LevelHighAttributesFactors;
    /// <summary>
    /// Same nested layout as BaseAttributes, read from the buffer only after
    /// LevelHighAttributesFactors.
    /// </summary>
    public readonly GameConfig.TbGEntity.TAttributeValue[][] HighAttributes;
    /// <summary>
    /// HighAttributeSize is the final list of the record and is stored exactly as read.
    /// </summary>
    public readonly int[] HighAttributeSize;
   
    public const int __ID__ = 1660355937;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Every array field, including the two jagged ones, is passed to CollectionToString rather
        // than concatenated directly.
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "position:" + Position + ","
        + "quality:" + Quality + ","
        + "icon:" + Icon + ","
        + "levelBaseAttributesFactors:" + Luban.StringUtil.CollectionToString(LevelBaseAttributesFactors) + ","
        + "baseAttributes:" + Luban.StringUtil.CollectionToString(BaseAttributes) + ","
        + "levelHighAttributesFactors:" + Luban.StringUtil.CollectionToString(LevelHighAttributesFactors) + ","
        + "highAttributes:" + Luban.StringUtil.CollectionToString(HighAttributes) + ","
        + "highAttributeSize:" + Luban.StringUtil.CollectionToString(HighAttributeSize) + ","
        + "}";
    }
}

}
