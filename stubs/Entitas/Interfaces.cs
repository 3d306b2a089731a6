// Stand-in for Entitas (not served here): the interfaces and small types the project names.
namespace Entitas
{
    public interface IComponent
    {
    }

    public interface IEntity
    {
    }

    public interface IContext
    {
    }

    public interface IContexts
    {
        IContext[] allContexts { get; }
    }

    public interface ISystem
    {
    }

    public interface IExecuteSystem : ISystem
    {
        void Execute();
    }

    /// <summary>Automatic entity reference counting, which a context may be given.</summary>
    public interface IAERC
    {
    }

    public interface IMatcher<TEntity> where TEntity : class, IEntity
    {
    }

    public enum GroupEvent : byte
    {
        Added,
        Removed,
        AddedOrRemoved
    }

    public class ContextInfo
    {
        public readonly string name;
        public readonly string[] componentNames;
        public readonly global::System.Type[] componentTypes;

        public ContextInfo(string name, string[] componentNames, global::System.Type[] componentTypes)
        {
            this.name = name;
            this.componentNames = componentNames;
            this.componentTypes = componentTypes;
        }
    }
}
