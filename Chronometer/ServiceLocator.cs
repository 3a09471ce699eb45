/*
 * Lazily created registry that maps keys to implementations. Resolve<T> looks up typeof(T), so
 * Register must pass the Type object as its key.
 */
using System;
using System.Collections.Generic;

namespace Chronometer
{
    public class ServiceLocator
    {
        private Dictionary<object, object> _services;

        private static ServiceLocator _instance;

        ServiceLocator()
        {
            _services = new Dictionary<object, object>();
        }

        static public ServiceLocator Instance
        {
            get { return _instance ?? (_instance = new ServiceLocator()); }
        }

        public void Register(object type, object implementation)
        {
            // Dictionary.Add throws on a duplicate key, so each key can be registered only once.
            _services?.Add(type, implementation);
        }

        public T Resolve<T>()
        {
            try
            {
                // Returns default(T) when nothing is registered. A failed cast is rethrown as an
                // exception naming the type.
                return _services.ContainsKey(typeof(T)) ? (T)_services[typeof(T)] : default(T);

            }
            catch
            {
                throw new Exception("Failed to resolve type: " + typeof(T).FullName);
            }
        }
    }
}
