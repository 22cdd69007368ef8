namespace SpotLib
{
    /// <summary>
    /// The radio technology a code was detected by. Unknown is the default value.
    /// </summary>
    public enum ItemCodeTechnology
    {
        /// <summary>
        /// Unknown Technology
        /// </summary>
        Unknown,
        /// <summary>
        /// RFID Tech 860-960 MHz
        /// </summary>
        RFID,
        /// <summary>
        /// Bluetooth Technology
        /// </summary>
        Bluetooth
    }
}
