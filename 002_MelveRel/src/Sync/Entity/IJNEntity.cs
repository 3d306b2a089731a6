/*
 * An entity exposes a 64-bit id and the context it belongs to.
 */
using MelveRel.Sync.Frame.Entity;

namespace MelveRel.Sync.Entity
{
    public interface IJNEntity
    {
        ulong Id { get; }
        IJNContext GetContext();
    }
}
