// Stand-in for the Luban config runtime (Luban): formats the array fields of a bean's ToString.
// An element that is itself a collection prints its elements too, so nested arrays read out.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Luban
{
    public static class StringUtil
    {
        /// <summary>"[a,b,c]"; a null collection prints "null", a null element prints nothing.</summary>
        public static string CollectionToString<T>(IEnumerable<T> collection)
        {
            var sb = new StringBuilder();
            Append(sb, collection);
            return sb.ToString();
        }

        private static void Append(StringBuilder sb, IEnumerable collection)
        {
            if (collection == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('[');
            bool first = true;
            foreach (object e in collection)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                if (e is IEnumerable inner && !(e is string))
                {
                    Append(sb, inner);
                }
                else
                {
                    sb.Append(e);
                }
            }
            sb.Append(']');
        }
    }
}
