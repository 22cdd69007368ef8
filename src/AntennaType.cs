namespace SpotLib
{
    /// <summary>
    /// Which interface of a spot or multiplexer an antenna is attached to.
    /// </summary>
    public enum AntennaType
    {
        /// <summary>
        /// Antenna is connected to Bluetooth interface on spot / mux.
        /// </summary>
        Bluetooth,
        /// <summary>
        /// Antenna is connected to RFID interface on spot / mux. 
        /// </summary>
        RFID,
    }
    
}
