// Stand-in for Entitas (not served here): Systems runs its execute systems in the order they were added.
using System.Collections.Generic;

namespace Entitas
{
    public class Systems : IExecuteSystem
    {
        protected readonly List<IExecuteSystem> _executeSystems = new List<IExecuteSystem>();

        public virtual Systems Add(ISystem system)
        {
            if (system is IExecuteSystem executeSystem)
            {
                _executeSystems.Add(executeSystem);
            }

            return this;
        }

        /// <summary>
        /// Does nothing here; Entitas calls Initialize on each added initialize system.
        /// </summary>
        public virtual void Initialize()
        {
        }

        public virtual void Execute()
        {
            foreach (var system in _executeSystems)
            {
                system.Execute();
            }
        }

        public virtual void Cleanup()
        {
        }
    }

    public class Feature : Systems
    {
        public Feature()
        {
        }

        public Feature(string name)
        {
        }
    }
}
