/*
 * Input contract that encodes itself to bytes and decodes bytes back.
 */
using MelveRel.Runtime.Sync;
using System.Text;

namespace MelveRel.Sync.System.View
{
    public interface JNInputBase
    {
        byte[] Encoder();
        object Decoder(byte[] bytes);
    }

}
