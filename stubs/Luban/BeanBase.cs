// Stand-in for the Luban config runtime (Luban): the base of every generated config bean.
namespace Luban
{
    public abstract class BeanBase
    {
        /// <summary>The bean's type id, as the exporter computed it.</summary>
        public abstract int GetTypeId();
    }
}
