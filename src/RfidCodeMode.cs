namespace SpotLib
{
    /// <summary>
    /// The Mode defines the source of the codes reported and the data.
    /// 
    /// The default method is CodeIsEPC - the raw EPC is reported as the code.
    /// In this mode, the module can be configured to read additional fields.
    /// 
    /// If CodeIsTID is used, only the TID part of the tag memory is reported and 
    /// used as the code.
    /// 
    /// The read write access flag determines if embedded tags can be read/written
    /// with the data defined in the spot library.
    /// 
    /// </summary>
    public enum RfidCodeMode
    {
        /// <summary>
        /// The EPC membank is the code. It is read and reported for all tags. 
        /// You can also reading additional banks optionally for each read as indicated by the ReadMemory property.
        /// </summary>
        CodeIsEPC = 0,
        /// <summary>
        /// The EPC membank is the code, but it will also read the TID memory bank for each tag
        /// </summary>
        CodeIsEPC_ReadTID = 1,
        /// <summary>
        /// Only the tag identifier membank is reported and used to encode the data. This is typically a 
        /// fairly small range, so typically have to use extended range or extended encoding to write data.
        /// In this mode it will attempt to lock the EPC by default if it is not written before writing it.
        /// </summary>
        CodeIsTID = 2,
    }
}
