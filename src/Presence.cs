using System;
using Newtonsoft.Json.Linq;

namespace SpotLib
{
  /// <summary>
  /// Presence reported by Spot.
  /// </summary>
  public class Presence
  {  
    /// <summary>
    /// Create Presence instance.
    /// </summary>
    public Presence()
    {
      Type = PresenceType.Spot;
      AntennaNumber = 0;
      Proximity = ProximityType.Far;
      HoldDelayS = 0;
      Item = new Item();
    }

    /// <summary>
    /// Copy constructor for Presence instance.
    /// </summary>
    /// <param name="p">Source Presence reference.</param>
    public Presence(Presence p)
    {
      Type = p.Type;
      AntennaNumber = p.AntennaNumber;
      // Shares the Item instance with the source presence.
      Item = p.Item;
      Proximity = p.Proximity;
      HoldDelayS = p.HoldDelayS;
      TimeLast = p.TimeLast;
      TimeStarted = p.TimeStarted;
    }
    /// <summary>
    /// Type of presence data.
    /// </summary>
    /// <value>Type <see cref="SpotLib.PresenceType"/></value>
    public PresenceType Type { get; internal set; }

    /// <summary>
    /// Antenna Number if presence is available in discrete antenna input mode.
    /// </summary>
    /// <value>Antenna number in antenna mode presence record, 0 in other modes.</value>
    public UInt32 AntennaNumber { get; internal set; }

    /// <summary>
    /// Item object related with the presence.
    /// </summary>
    /// <value><c>Item</c> object.</value>
    public Item Item { get; internal set; }

    /// <summary>
    /// Timestamp when presence of associated item has been detected.
    /// </summary>
    /// <value><c>New</c> presence timestamp.</value>
    public DateTime TimeStarted { get; internal set; }

    /// <summary>
    /// Timestamp of last update of presence.
    /// </summary>
    /// <value><c>Last</c> or latest update presence timestamp.</value>
    public DateTime TimeLast { get; internal set; }

    /// <summary>
    /// Proximity of associated item.
    /// </summary>
    /// <value>Far, near, immediate.</value>
    public ProximityType Proximity { get; internal set; }

    /// <summary>
    /// End of presence timeout.
    /// </summary>
    /// <value>When presence ends after.</value>
    public UInt32 HoldDelayS { get; internal set; }

    /// <summary>
    /// Identity is item, presence type and antenna number, so the same item on two antennas counts
    /// as two presences; proximity and times are ignored.
    /// </summary>
    public bool Equals(Presence x)
    {
      return x != null && Item.Equals(x.Item) && x.Type == Type && x.AntennaNumber == AntennaNumber;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Presence);
    }

    public override int GetHashCode()
    {
      int hash = 13;
      hash = (hash * 7) + Item.GetHashCode();
      hash = (hash * 17) + Type.GetHashCode();
      hash = (hash * 17) + AntennaNumber.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Copy Presence instance.
    /// </summary>
    /// <returns>copied <see cref="SpotLib.Presence"/>.</returns>
    public Presence Copy()
    {
      return new Presence(this);
    }

    /// <summary>
    /// Unrecognized or missing proximity falls back to Far, which is also the default.
    /// </summary>
    internal void SetProximityFromString(String proximity)
    {
      if (proximity == "immediate")
      {
        Proximity = ProximityType.Immediate;
      }
      else if (proximity == "near")
      {
        Proximity = ProximityType.Near;
      }
      else if (proximity == "far")
      {
        Proximity = ProximityType.Far;
      }
      else
      {
        Proximity = ProximityType.Far;
      }
    }

    internal enum InitType
    {
      Create,
      Update,
      Delete
    }

    internal void Init(InitType type, bool antennaPresence, JToken payload)
    {
      if (payload == null)
        return;

      // Antenna presences have one "time" field used for start and last update, and take item type
      // from "item_technology"; spot presences have separate time_started and time_last.
      if (antennaPresence)
      {
        if (payload["technology"] != null)
        {
          Item.Code = (string)payload["code"];
          Item.SetCodeTypeFromString((string)payload["type"]);
          Item.SetCodeProtocolFromString((string)payload["protocol"]);
          Item.SetCodeTechnologyFromString((string)payload["technology"]);
        }
        else
        {
          Item.Code = (string)payload["item_code"];
          Item.SetCodeTypeFromString((string)payload["item_technology"]);
        }

        // Start time is set only on Create, so updates keep the original start.
        if (type == InitType.Create)
          TimeStarted = (DateTime)payload["time"];
        TimeLast = (DateTime)payload["time"];
        AntennaNumber = (UInt32)payload["antenna"];
        Type = PresenceType.Antenna;
      }
      else
      {
        Item.Init(payload);

        if (type == InitType.Create)
        {
          TimeStarted = (DateTime)payload["time_started"];
          // Hold delay comes only with create messages; later updates keep it.
          HoldDelayS = (UInt32)payload["hold_delay_s"];
        }
        TimeLast = (DateTime)payload["time_last"];
        Type = PresenceType.Spot;
      }
      // Delete payloads do not set proximity, so the last known value stays.
      if (type != InitType.Delete)
      {
        SetProximityFromString((string)payload["proximity"]);
      }
    }
  }
}
