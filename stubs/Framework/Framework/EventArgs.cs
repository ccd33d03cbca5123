// Replacement for the launcher framework's generic event arguments.
using System;

namespace Nokia.CareSuite.Framework
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public T Value { get; private set; }
    }
}
