namespace SpotLib
{
    /// <summary>
    /// The kind of device a code belongs to. Unknown is the default value, zero.
    /// </summary>
    public enum ItemCodeType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown,
        /// <summary>
        /// Tag - typically a passive rfid tag
        /// </summary>
        Tag,
        /// <summary>
        /// Smart Tag - typically a battery powered bluetooth tag
        /// </summary>
        Smarttag,
        /// <summary>
        /// Relay - typically a tag that bridges back to wifi or some other network - Bluetooth / RFID
        /// </summary>
        Relay,
        /// <summary>
        /// A Smart Spot that has sensors and is battery powered - bluetooth
        /// </summary>
        Smartspot,
        /// <summary>
        /// A Microspot adapter for the smart spot. Typically powered by usb
        /// </summary>
        Microspot,
    }
}
