namespace SpotLib
{
    /// <summary>
    /// The protocol a detected code was read with. The first five entries each map to one
    /// technology.
    /// </summary>
    public enum ItemCodeProtocol
    {
        /// <summary>
        /// Unknown Code Protocol
        /// </summary>
        Unknown,
        /// <summary>
        /// Standardized rfid code
        /// </summary>
        EPCGen2,
        /// <summary>
        /// iBeacon Protocol from Apple - Bluetooth
        /// </summary>
        IBeacon,
        /// <summary>
        /// Eddystone Protocol from Google - Bluetooth
        /// </summary>
        Eddystone,
        /// <summary>
        /// Alternate Beacon Protocol from Radius Networks
        /// </summary>
        AltBeacon,
        /// <summary>
        /// UniWear (UW1) Protocol
        /// </summary>
        UniWear,
        /// <summary>
        /// Nano BLE Protocol
        /// </summary>
        NanoBle,
        /// <summary>
        /// NFC Protocol
        /// </summary>
        NFC,
    }
}
