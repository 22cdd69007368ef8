/*
 * Event argument classes that pair a spot ID with the hit, item, presence or connection state
 * being reported. The public classes have internal setters, so code outside the library can read
 * the values but not change them. SpotChangedEventArgs is internal and is consumed by the
 * background worker's ConfigChanged handler.
 */
using System;

namespace SpotLib
{
  public class RawHitEvent : EventArgs
  {
    public RawHitEvent(int id, Hit hit)
    {
      SpotId = id;
      Hit = hit;
    }

    public int SpotId { get; internal set; }
    public Hit Hit { get; internal set; }
  }

  public class ItemEvent : EventArgs
  {
    public ItemEvent(int id, ItemEventType type, Item item, UInt32 cnt)
    {
      SpotId = id;
      Type = type;
      Item = item;
      PresencesCount = cnt;
    }

    public int SpotId { get; internal set; }
    public ItemEventType Type { get; internal set; }
    public Item Item { get; internal set; }
    /// <summary>
    /// Unsigned, so a negative count cannot be stored.
    /// </summary>
    public UInt32 PresencesCount { get; internal set; }
  }

  public class PresenceEvent : EventArgs
  {
    public PresenceEvent(int id, PresenceEventType type, Presence presence)
    {
      SpotId = id;
      Type = type;
      Presence = presence;
    }

    public int SpotId { get; internal set; }
    public PresenceEventType Type { get; internal set; }
    public Presence Presence { get; internal set; }
  }

  public class SpotEvent : EventArgs
  {
    public SpotEvent(int id, bool isConnected)
    {
      SpotId = id;
      IsConnected = isConnected;
    }

    public int SpotId { get; internal set; }
    public bool IsConnected { get; internal set; }
  }

  internal class SpotChangedEventArgs : EventArgs
  {
    public enum Type
    {
      Config,
      Senses
    }

    public SpotChangedEventArgs()
    {
    }

    public int SpotId { get; set; }
    public Type type { get; set; }
    /// <summary>
    /// Dynamic because the worker serializes it with JToken.FromObject whatever its runtime type.
    /// </summary>
    public dynamic Config { get; set; }
  }
}
