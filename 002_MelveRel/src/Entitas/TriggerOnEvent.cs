/*
 * Immutable pair of an entity matcher and a group event, both fixed by the constructor and
 * read-only afterwards.
 */
using Entitas;

// ReSharper disable once CheckNamespace
namespace Entitas
{
    public struct TriggerOnEvent<TEntity> where TEntity : class, IEntity
    {
        public readonly IMatcher<TEntity> matcher;
        public readonly GroupEvent        groupEvent;

        public TriggerOnEvent(IMatcher<TEntity> matcher, GroupEvent groupEvent)
        {
            this.matcher    = matcher;
            this.groupEvent = groupEvent;
        }
    }
}
