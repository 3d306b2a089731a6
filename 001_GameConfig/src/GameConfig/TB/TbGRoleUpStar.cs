/*
 * Decodes a two-int record, Grade then Merge, from a Luban ByteBuf. Unlike most records here it
 * has no Id field, so Grade is the first value read.
 */
using Luban;
using GameConfig.TbGEntity;
using GameConfig.TbGEnum;


namespace GameConfig.TB
{
public sealed partial class TbGRoleUpStar : Luban.BeanBase
{
    public TbGRoleUpStar(ByteBuf _buf) 
    {
        Grade = _buf.ReadInt();
        Merge = _buf.ReadInt();
    }

    public static TbGRoleUpStar DeserializeTbGRoleUpStar(ByteBuf _buf)
    {
        return new TbGRoleUpStar(_buf);
    }

    public readonly int Grade;
    public readonly int Merge;
   
    public const int __ID__ = 387566716;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // For Grade 2 and Merge 3 this gives "{ grade:2,merge:3,}".
        return "{ "
        + "grade:" + Grade + ","
        + "merge:" + Merge + ","
        + "}";
    }
}

}
