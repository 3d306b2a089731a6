/*
 * View data runs its effect through a single Execute call.
 */
namespace MelveRel.Sync.View
{
    public interface IViewData
    {
        void Execute();
    }
}
