/*
 * Holds an HTTP API base address and a timeout, with defaults.
 */
namespace MelveRel.Runtime.Util
{
    public class JAPIConfig
    {
        public string BaseURL = "http://localhost:8080";
        public int Timeout = 5000;
    }
}
