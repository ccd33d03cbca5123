// Replacement for the enterprise library's version comparison result.
namespace Nokia.Enterprise
{
    /// <summary>
    /// The result of comparing an installed version A with a packet's version B.
    /// </summary>
    public enum VersionComparisonResult
    {
        Equal,
        VersionAisGreaterThanB,
        VersionBisGreaterThanA
    }
}
