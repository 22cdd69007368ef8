using System;

namespace SpotLib
{
  /// <summary>
  /// Antenna class representing all common antenna features.
  /// </summary>
  public class Antenna
  {
    /// <summary>
    /// Create Antenna object.
    /// </summary>
    /// <param name="number">Number (index) of the antenna. Number continues to successive antena types.</param>
    /// <param name="type">The type of the antenna.</param>
    public Antenna(UInt32 number, AntennaType type)
    {
      Number = number;
      Type = type;
      IsConnected = false;
      IsEnabled = false;
    }
    /// <summary>
    /// Number (index) of the antenna. Number continues across successive antena types.
    /// </summary>
    /// <value>The number.</value>
    public UInt32 Number { get; internal set; }
    /// <summary>
    /// Type of the antenna representing its features, technology and use.
    /// </summary>
    /// <value>The type.</value>
    public AntennaType Type { get; internal set; }

    /// <summary>
    /// If antenna is physically connected to Spot.
    /// </summary>
    public bool IsConnected { get; internal set; }

    /// <summary>
    /// True if software logic on Spot has enabled the antenna.
    /// The reason the antenna may be disabled is when it is not 
    /// designated for particular technology or when SWR is invalid.
    /// </summary>
    public bool IsEnabled { get; internal set; }
  }

  /// <summary>
  /// Bluetooth antenna.
  /// </summary>
  public class BluetoothAntenna : Antenna
  {
    /// <summary>
    /// Create bluetooth antenna object.
    /// </summary>
    /// <param name="number"></param>
    public BluetoothAntenna(UInt32 number) : base(number, AntennaType.Bluetooth)
    {
    }
  }

  /// <summary>
  /// RFID antenna class.
  /// </summary>
  public class RfidAntenna : Antenna
  {
    /// <summary>
    /// Create RFID antenna object.
    /// </summary>
    /// <param name="number"></param>
    /// <param name="swr"></param>
    public RfidAntenna(UInt32 number, UInt32 swr) : base(number, AntennaType.RFID)
    {
      Swr = swr;
    }

    /// <summary>
    /// Gets the antenna swr.
    /// </summary>
    /// <value>The swr.</value>
    public UInt32 Swr { get; internal set; }
  }

  /// <summary>
  /// Brain sense port value.
  /// </summary>
  internal class BrainSense
  {
    public BrainSense(UInt32 number)
    {
      // Key is "bs" plus the port number, e.g. 3 gives "bs3".
      Key = "bs" + number;
      Link = "";
      _value = 0;
      HasChanged = false;
    }

    public string Key { get; private set; }

    public string Link { get; set; }

    public Int32 Value
    {
      get { return _value; }
      // Every set marks the value changed, even when it is the same; the flag is cleared by
      // whoever reads it.
      set
      {
        _value = value;
        HasChanged = true;
      }
    }

    public bool HasChanged { get; set; }

    private Int32 _value;
  }
}
