/*
 * Represents a tag or device as identified by its code, and fills itself from JSON payloads that
 * come in two shapes. A payload that has a "technology" key carries separate type, protocol and
 * technology strings. Any other payload carries only item_code and item_codetype. Equality and
 * hashing use just the code and the three classification enums, so two items that differ only in
 * ExtendedData compare equal.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SpotLib
{
  /// <summary>
  /// Item as representent by received code of the tag.
  /// </summary>
  public class Item
  {
    /// <summary>
    /// Create Item instance
    /// </summary>
    public Item()
    {
      // Defaults are the code "0" with every classification Unknown, which is what an Item holds
      // until Init runs.
      Code = "0";
      CodeType = ItemCodeType.Unknown;
      CodeProtocol = ItemCodeProtocol.Unknown;
      CodeTechnology = ItemCodeTechnology.Unknown;
      ExtendedData = new Dictionary<string, JToken>();
    }
    /// <summary>
    /// Code of item as received in hexadecimal format.
    /// </summary>
    /// <value>
    /// The code.
    /// </value>
    public string Code { get;  internal set; }
    /// <summary>
    /// Type of code.
    /// </summary>
    public ItemCodeType CodeType { get; internal set; }

    /// <summary>
    /// Protocol of received code.
    /// </summary>
    public ItemCodeProtocol CodeProtocol { get; internal set; }

    /// <summary>
    /// Technology over which the code has been received.
    /// </summary>
    public ItemCodeTechnology CodeTechnology { get; internal set; }

    /// <summary>
    /// Dictionary of additional data received in code.
    /// </summary>
    /// <returns>Dictionary of additional data.</returns>
    public IDictionary<string, JToken> ExtendedData { get; set; }

    /// <summary>
    /// ExtendedData is left out of the comparison.
    /// </summary>
    public bool Equals(Item x)
    {
      return x != null && x.Code == Code && x.CodeType == CodeType && x.CodeProtocol == CodeProtocol && x.CodeTechnology == CodeTechnology;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Item);
    }

    /// <summary>
    /// The hash mixes the same four fields that Equals compares, so equal items always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 13;
      hash = (hash * 7) + Code.GetHashCode();
      hash = (hash * 17) + CodeType.GetHashCode();
      hash = (hash * 17) + CodeProtocol.GetHashCode();
      hash = (hash * 17) + CodeTechnology.GetHashCode();

      return hash;
    }

    /// <summary>
    /// Only the presence of the key matters here, not its value.
    /// </summary>
    internal void Init(JToken payload)
    {
      if (payload["technology"] != null)
      {
        Code = (string)payload["code"];
        // Type is set before protocol and technology. Those two setters then overwrite whatever
        // the type string implied: "EPC Gen2" followed by protocol "ibeacon" ends as IBeacon.
        SetCodeTypeFromString((string)payload["type"]);
        SetCodeProtocolFromString((string)payload["protocol"]);
        SetCodeTechnologyFromString((string)payload["technology"]);
      }
      else
      {
        Code = (string)payload["item_code"];
        // This branch sets only the type. Protocol and technology keep their previous values
        // unless the type string is one of the two combined forms.
        SetCodeTypeFromString((string)payload["item_codetype"]);
      }
    }

    /// <summary>
    /// Two strings set all three classifications at once. The rest set only CodeType, and any
    /// unmatched string, including null, gives Unknown.
    /// </summary>
    internal void SetCodeTypeFromString(string type)
    {
      // For example "EPC Gen2" yields Tag, EPCGen2 and RFID together.
      if (type == "EPC Gen2")
      {
        CodeType = ItemCodeType.Tag;
        CodeProtocol = ItemCodeProtocol.EPCGen2;
        CodeTechnology = ItemCodeTechnology.RFID;
      }
      else if (type == "Bluetooth LE")
      {
        CodeType = ItemCodeType.Tag;
        CodeProtocol = ItemCodeProtocol.IBeacon;
        CodeTechnology = ItemCodeTechnology.Bluetooth;
      }
      else if (type == "tag") 
      {
        CodeType = ItemCodeType.Tag;
      }
      else if (type == "smarttag") 
      {
        CodeType = ItemCodeType.Smarttag;
      }
      else if (type == "relay") 
      {
        CodeType = ItemCodeType.Relay;
      }
      else if (type == "smartspot") 
      {
        CodeType = ItemCodeType.Smartspot;
      }
      else if (type == "microspot") 
      {
        CodeType = ItemCodeType.Microspot;
      }
      else 
      {
        CodeType = ItemCodeType.Unknown;
      }
    }

    /// <summary>
    /// Only the lowercase strings match. Any other value, including null, resets the field to
    /// Unknown.
    /// </summary>
    internal void SetCodeTechnologyFromString(string technology)
    {
      if (technology == "rfid") 
      {
        CodeTechnology = ItemCodeTechnology.RFID;
      }
      else if (technology == "bluetooth") 
      {
        CodeTechnology = ItemCodeTechnology.Bluetooth;
      }
      else
      {
        CodeTechnology = ItemCodeTechnology.Unknown;
      }
    }

    /// <summary>
    /// Same matching rule as the technology setter: exact lowercase strings only, and anything else
    /// becomes Unknown.
    /// </summary>
    internal void SetCodeProtocolFromString(string protocol)
    {
      if (protocol == "epcgen2") 
      {
        CodeProtocol = ItemCodeProtocol.EPCGen2;
      }
      else if (protocol == "ibeacon") 
      {
        CodeProtocol = ItemCodeProtocol.IBeacon;
      }
      else if (protocol == "eddystone") 
      {
        CodeProtocol = ItemCodeProtocol.Eddystone;
      }
      else if (protocol == "altbeacon") 
      {
        CodeProtocol = ItemCodeProtocol.AltBeacon;
      }
      else if (protocol == "uniwear") 
      {
        CodeProtocol = ItemCodeProtocol.UniWear;
      }
      else if (protocol == "nanoble") 
      {
        CodeProtocol = ItemCodeProtocol.NanoBle;
      }
      else
      {
        CodeProtocol = ItemCodeProtocol.Unknown;
      }
    }
  }
}
