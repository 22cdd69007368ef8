namespace SpotLib
{
    /// <summary>
    /// The special RF regions that are supported by some versions of the spot. 
    /// Note that this call always succeeds, but selection of certain regions is ignored on spots
    /// that do not support the specific region.
    /// </summary>
    public enum RfidRegionType
    {
        /// <summary>
        /// Unknown is the default value, zero. A region unsupported by a spot is ignored without
        /// error.
        /// </summary>
        Unknown,
        Europe,
        USA,
        China1,
        China2,
        Korea,
        Japan,
    }
}
