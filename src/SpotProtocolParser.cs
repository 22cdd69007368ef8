using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace SpotLib
{
  /// <summary>
  ///  Protocol list:
  /// 
  /// MESSAGES RECEIVED FROM SPOT:
  ///
  ///["response", "", null] # ENCODED AS "". USED AS KEEP-ALIVE MESSAGE!!!
  ///
  ///["spot", "update", {"antenna_presence_feat_supported":true}]
  ///
  ///["config", "update", {"spot":{"rfid":{"hold_delay_s":4}}}]
  ///
  ///["presence", "create", {"item_code":"000010a0","item_codetype":"smarttag","time_started":1,"time_last":2,"proximity":"near","hold_delay_s":3}]
  ///
  ///["presence", "update", {"item_code":"000010a0","item_codetype":"smarttag","time_started":1,"time_last":2,"proximity":"near"}]
  ///
  ///["presence", "delete", {"item_code":"000010a0","item_codetype":"smarttag","time_started":1,"time_last":2,"proximity":"near"}]
  ///
  ///["antenna_presence", "created", {"antenna":1,"item_code":"000010a0","item_technology":"smarttag","time":1,"proximity":"near"}]
  ///
  ///["antenna_presence", "changed-proximity", {"antenna":1,"item_code":"000010a0","item_technology":"smarttag","time":1,"proximity":"near"}]
  ///
  ///["antenna_presence", "reported", {"antenna":1,"item_code":"000010a0","item_technology":"smarttag","time":1,"proximity":"near"}]
  ///
  ///["antenna_presence", "deleted", {"antenna":1,"item_code":"000010a0","item_technology":"smarttag","time":1,"proximity":"near"}]
  ///
  ///["item", "updated", {"item_code":"000010a0","item_codetype":"smarttag","uwb_devices":{"dev_id_1":{"distance":{"value":123,"units":"cm"}}}}]
  ///
  ///["hit", "create", {"item_code":"000010a0","timezone":"Europe/Bratislava","type":"tag","technology":"rfid","protocol":"epcgen2","antenna":1,"signal_strength":-150,"uwb_candidates":{"dev_id_1":{"distance":{"value":123,"units":"cm"}}},"time":1}]
  ///
  ///["spot", "create", {"spot_id":296928,"mac":"00-00-5e-00-53-01"}]
  ///
  ///["spot", "update", {"time_utc":1501758888,"ip":"192.168.0.11","gateway":"192.168.0.1","mask":"255.255.255.0","mac":"00-00-5e-00-53-01","antenna_inputs":[1,2,3,4],"antenna_fw":0,"antenna_sn":0}]
  ///
  ///["spot", "update", {"reader_status":"ok","battery_voltage":"3.93","charger_voltage":"0.00","battery_charge_status":0,"encoder_status":6}]
  /// 
  ///
  /// ----------------
  /// 
  /// MESSAGES SENT TO SPOT:
  ///
  ///["response", "", null] # ENCODED AS "". USED AS KEEP-ALIVE MESSAGE!!!
  ///
  ///["spot", "keep_alive", null]
  ///
  ///["spot", "get", null]
  ///
  ///["config", "get", null]
  ///
  ///["ping" "abcd-efgh", null]
  ///
  ///["get" "all", null]
  ///
  /// </summary>
  internal class SpotProtocolParser
  {
    public SpotProtocolParser(ref ConcurrentQueue<SpotMessage> receivedMessageQueue)
    {
      _receivedMessageQueue = receivedMessageQueue;
    }

    /// <summary>
    /// Frames end with a blank line ("\n\n"), the same separator Decode splits on. A null payload
    /// serializes as JSON null.
    /// </summary>
    public bool Encode(SpotMessage msg, out string output)
    {
      bool ret = false;

      if (msg != null)
      {
        output = string.Format(CultureInfo.InvariantCulture, "[\"{0}\", \"{1}\", {2}]\n\n", msg.Resource, msg.Action, JsonConvert.SerializeObject(msg.Payload));
        ret = true;
      }
      else
        output = "";

      return ret;
    }

    /// <summary>
    /// Returns false on the first part that is not a three-element array with string resource and
    /// action, or is a spot create without spot_id. Parts before it are already queued, and the
    /// rest are skipped.
    /// </summary>
    public bool Decode(int spotID, string data, out int correctedSpotID)
    {
      bool ret = true;
      correctedSpotID = spotID;

      // Trailing "\n\n" leaves an empty last part, which is treated as a keep-alive too.
      var dataSplit = data.Split(new string[] { "\n\n" }, StringSplitOptions.None);// Split by empty line

      foreach (string dataPart in dataSplit)
      {
        if (ret == false)
          break;

        // An empty part is queued as a "spot"/"update" with a null payload, so the Spot sees every
        // keep-alive.
        if (dataPart.Length == 0)
        {
          // SPOT is sending empty string as a keep-alive or ping response.
          SpotMessage spotMessage = new SpotMessage(spotID, "spot", "update", null);
          _receivedMessageQueue.Enqueue(spotMessage);
        }
        else
        {
          // Malformed JSON, like any other part that is not a message, stops here and returns false.
          // A number, string or null comes back as no JToken, and is not a message either.
          JToken decoded;
          try
          {
            decoded = JsonConvert.DeserializeObject(dataPart) as JToken;
          }
          catch (JsonException)
          {
            ret = false;
            break;
          }

          if (decoded != null && decoded.Type == JTokenType.Array)
          {
            // Array structure should be: [resource, action, payload];
            if (decoded.Count() == 3)
            {
              var res = decoded[0];
              var act = decoded[1];
              var pay = decoded[2];

              if (res.Type == JTokenType.String && act.Type == JTokenType.String)
              {
                // A device can report an ID that differs from the one the connection assumed; it
                // replaces spotID for this and all later parts, and the caller gets it through
                // correctedSpotID.
                if (res.ToString() == "spot" && act.ToString() == "create")
                {
                  // Change the spotID according to spot_id value in payload!!! A spot create
                  // without one is not a message either.
                  int? id = pay.Type == JTokenType.Object ? (int?)pay["spot_id"] : null;
                  if (id == null)
                  {
                    ret = false;
                    break;
                  }

                  if (spotID != id)
                  {
                    spotID = (int)id;
                    correctedSpotID = (int)id;
                  }
                }
                SpotMessage spotMessage = new SpotMessage(spotID, res.ToObject<string>(), act.ToObject<string>(), pay);
                _receivedMessageQueue.Enqueue(spotMessage);
              }
              else
              {
                ret = false;
              }
            }
            else
            {
              ret = false;
            }
          }
          else
          {
            ret = false;
          }
        }
      }
      return ret;
    }

    private ConcurrentQueue<SpotMessage> _receivedMessageQueue;
  }
}
