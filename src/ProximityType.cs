namespace SpotLib
{
    /// <summary>
    /// Indicates the proximity of a beacon transmitter in relation
    /// to the receiver.
    /// </summary>
    public enum ProximityType
    {
        /// <summary>
        /// Nothing in between
        /// </summary>
        Immediate = 0,
        /// <summary>
        /// One object in between
        /// </summary>
        Near,
        /// <summary>
        /// Two or more objects in between
        /// </summary>
        Far,
    }
}
