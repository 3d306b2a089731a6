/*
 * Wraps a payload of any type T in one Data field.
 */
namespace MelveRel.Runtime.Util
{
    public class JAPIData<T>
    {
        public T Data;
    }
}
