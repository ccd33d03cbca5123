// Replacement for the launcher framework's service base class.
using System;
using Nokia.CareSuite.Framework.Service.ServiceManagement;

namespace Nokia.CareSuite.Framework.Service
{
    /// <summary>
    /// The states of a service.
    /// </summary>
    public enum ServiceState
    {
        Stopped,
        Started,
        Malfunctioned
    }

    /// <summary>
    /// Base class of the services kept by a <see cref="ServiceManager"/>.
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// Gets the state of the service.
        /// </summary>
        public ServiceState ServiceState { get; protected set; }

        /// <summary>
        /// Gets the service manager the service was added to.
        /// </summary>
        public ServiceManager ServiceManager { get; internal set; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public virtual void StartService()
        {
            ServiceState = ServiceState.Started;
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public virtual void StopService()
        {
            ServiceState = ServiceState.Stopped;
        }

        /// <summary>
        /// Throws when the service is not started.
        /// </summary>
        protected void ThrowExceptionIfServiceIsNotUsable()
        {
            if (ServiceState != ServiceState.Started)
            {
                throw new InvalidOperationException(GetType().Name + " is not usable, its state is " + ServiceState + ".");
            }
        }
    }

    /// <summary>
    /// Thrown when a started service is started again.
    /// </summary>
    public class ServiceAlreadyStartedException : Exception
    {
        public ServiceAlreadyStartedException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown when a service fails.
    /// </summary>
    public class ServiceMalfunctionedException : Exception
    {
        public ServiceMalfunctionedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
