using System.Collections.Generic;

namespace Encore.DI
{
    /// <summary>
    /// The objects the host registers by name at start-up, handed out to the business objects.
    /// </summary>
    public static class DIContext
    {
        private static readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// Registers an object under a name, in place of any registered before.
        /// </summary>
        public static void RegisterObject(string name, object instance)
        {
            lock (objects)
            {
                objects[name] = instance;
            }
        }

        /// <summary>
        /// Returns the object registered under the name.
        /// </summary>
        /// <exception cref="Encore.Exception.ArgumentException">Nothing is registered under the name.</exception>
        public static object GetObject(string name)
        {
            lock (objects)
            {
                object instance;
                if (!objects.TryGetValue(name, out instance))
                {
                    throw new Encore.Exception.ArgumentException("No object is registered as " + name, "name");
                }
                return instance;
            }
        }
    }
}
