#region Imports

using System.Collections.ObjectModel;

using Nokia.CareSuite.Framework.Services;

#endregion

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Keyed by ApplicationId. Adding a second item with an id already present throws
    /// ArgumentException.
    /// </summary>
    internal class ApplicationInfoDictionary : KeyedCollection<string, ApplicationInfo>
    {
        /// <summary>
        /// Retrieve the key from the item object.
        /// </summary>
        /// <param name="item">Item in the list.</param>
        /// <returns>The item's Id.</returns>
        protected override string GetKeyForItem(ApplicationInfo item)
        {
            // An item's ApplicationId must not change while it is in the collection, or lookups by
            // id will miss it.
            return item.ApplicationId;
        }
    }
}
