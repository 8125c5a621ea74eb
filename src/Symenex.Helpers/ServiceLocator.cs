/*
 * Keeps a process-wide registry of service instances by type, filled through Register and read
 * through Current, which exposes the same registry as a CommonServiceLocator IServiceLocator.
 * Every instance registered for a type is kept in order. Writes and reads take a lock, so
 * registering and resolving may happen on different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Symenex.Helpers
{
    /// <summary>
    /// CLASS: ServiceLocator
    /// USAGE: The add-in's service locator. The start registers the services (Register); the code
    /// resolves them through Current, an IServiceLocator.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly RegistryServiceLocator _registry = new RegistryServiceLocator();

        public static IServiceLocator Current
        {
            get { return _registry; }
        }

        /// <summary>
        /// FUNCTION: Register
        /// USAGE: Adds an instance for its service type; GetInstance gives the last one added, GetAllInstances all of them.
        /// </summary>
        public static void Register<TService>(TService instance)
        {
            _registry.Add(typeof(TService), instance);
        }

        private class RegistryServiceLocator : ServiceLocatorImplBase
        {
            private readonly Dictionary<Type, List<object>> _dictionaryInstances = new Dictionary<Type, List<object>>();

            public void Add(Type serviceType, object instance)
            {
                lock (_dictionaryInstances)
                {
                    List<object> listInstances;
                    if (!_dictionaryInstances.TryGetValue(serviceType, out listInstances))
                    {
                        listInstances = new List<object>();
                        _dictionaryInstances.Add(serviceType, listInstances);
                    }
                    listInstances.Add(instance);
                }
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // The key is ignored, and with several registrations the last one added wins:
                // registering A and then B for a service resolves B.
                object instance = DoGetAllInstances(serviceType).LastOrDefault();
                // A null registered as the last instance counts as none, so it throws too.
                if (instance == null)
                {
                    throw new InvalidOperationException(string.Format("No instance of {0} is registered.", serviceType.FullName));
                }
                return instance;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                lock (_dictionaryInstances)
                {
                    List<object> listInstances;
                    // Returns a copy, so callers can enumerate it while others register; an
                    // unknown type gives an empty list rather than an error.
                    return _dictionaryInstances.TryGetValue(serviceType, out listInstances) ? listInstances.ToList() : new List<object>();
                }
            }
        }
    }
}
