/*
 * JSON envelope: a state code, a message, and typed data that is omitted when null.
 */
using Newtonsoft.Json;

namespace MelveRel.Runtime.Util
{
    public class NewsContext<T>
    {
        public int state;
        public string msg;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public T data;
    }
}
