using System;
using Newtonsoft.Json.Linq;

namespace SpotLib
{
  /// <summary>
  /// Hit reported by Spot.
  /// </summary>
  public class Hit
  {
    /// <summary>
    /// Create Hit instance
    /// </summary>
    public Hit()
    {
      Item = new Item();
      AntennaNumber = 0;
      RSSI = 0;
    }

    /// <summary>
    /// Copy constructor of Hit instance.
    /// </summary>
    /// <param name="h">source Hit reference</param>
    public Hit(Hit h)
    {
      // The Item reference is shared, not cloned, so a copy and its source point at the same Item.
      Item = h.Item;
      AntennaNumber = h.AntennaNumber;
      RSSI = h.RSSI;
      TimeEvent = h.TimeEvent;
    }

    /// <summary>
    /// Item which is associated with the hit.
    /// </summary>
    /// <value><c>Item</c> object.</value>
    public Item Item { get; internal set; }

    /// <summary>
    /// Number of Spot's antenna which has detected the hit. 
    /// </summary>
    /// <value>Positive number of antenna.</value>
    public UInt32 AntennaNumber { get; internal set; }

    /// <summary>
    /// Strength of received signal.
    /// </summary>
    /// <value>Negative value of DC level. 0 is max strenth which may be approached when significant tag proximity.</value>
    public Int32 RSSI { get; internal set; }

    /// <summary>
    /// Timestamp when hit has been detected.
    /// </summary>
    /// <value>Time stamp object</value>
    public DateTime TimeEvent { get; internal set; }

    /// <summary>
    /// Copy Hit instance.
    /// </summary>
    /// <returns>copied <see cref="SpotLib.Hit"/>.</returns>
    public Hit Copy()
    {
      return new Hit(this);
    }

    internal void Init(JToken payload)
    {
      if (payload == null)
        return;
      Item.Init(payload);
      // These explicit casts throw if the key is missing or null, leaving the hit partly filled.
      AntennaNumber = (UInt32)payload["antenna"];
      RSSI = (Int32)payload["signal_strength"];
      TimeEvent = (DateTime)payload["time"];
    }
  }
}
