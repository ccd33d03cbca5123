// Replacement for the launcher framework's service manager.
using System.Collections.Generic;

namespace Nokia.CareSuite.Framework.Service.ServiceManagement
{
    /// <summary>
    /// Keeps one service of each type.
    /// </summary>
    public class ServiceManager
    {
        private readonly Dictionary<System.Type, object> m_Services = new Dictionary<System.Type, object>();

        /// <summary>
        /// Adds the service, replacing one of the same type.
        /// </summary>
        public void AddService<T>(T service)
        {
            lock (m_Services)
            {
                m_Services[typeof(T)] = service;
            }
            var serviceBase = service as ServiceBase;
            if (serviceBase != null)
            {
                serviceBase.ServiceManager = this;
            }
        }

        /// <summary>
        /// Gets the service of the type, or null.
        /// </summary>
        public T GetService<T>()
        {
            lock (m_Services)
            {
                object service;
                return m_Services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
            }
        }

        /// <summary>
        /// Stops the started services.
        /// </summary>
        internal void StopServices()
        {
            List<object> services;
            lock (m_Services)
            {
                services = new List<object>(m_Services.Values);
            }
            foreach (var service in services)
            {
                var serviceBase = service as ServiceBase;
                if (serviceBase != null && serviceBase.ServiceState == ServiceState.Started)
                {
                    serviceBase.StopService();
                }
            }
        }
    }
}
