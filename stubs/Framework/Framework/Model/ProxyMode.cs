// Replacement for the launcher framework's proxy modes.
namespace Nokia.CareSuite.Framework.Model
{
    /// <summary>
    /// How network access goes through a proxy.
    /// </summary>
    public enum ProxyMode
    {
        None,
        InternetSettings,
        Manual
    }
}
