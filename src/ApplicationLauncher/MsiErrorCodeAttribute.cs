using System;
using Nokia.CareSuite.Framework.Model;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Attibute for Msi error codes.
    /// </summary>
    internal class MsiErrorCodeAttribute : Attribute, IAttributeEntry
    {
        public object Key { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// Denifes the key and text to the attribute.
        /// </summary>
        /// <param name="code">Key for the error (exception code).</param>
        /// <param name="message">Text for the error.</param>
        public MsiErrorCodeAttribute(int code, string message)
        {
            // Key is typed as object, so the int code is stored boxed. Lookups must compare by
            // value, not by reference.
            Key = code;
            Text = message;
        }
    }
}
