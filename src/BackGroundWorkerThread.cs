/*
 * Keeps a per-ID table of Spot objects up to date from messages decoded off the wire, and queues
 * replies for sending. Each doWorkLoop call takes at most one message from the received queue,
 * creates and subscribes a Spot the first time its ID appears, and then routes the message by
 * resource and action to a Spot handler. Outgoing messages go to the second queue from two places:
 * the config request after a spot create, and config or sense updates raised by a Spot's
 * ConfigChanged event. Both queues and the dictionary are the caller's instances, shared by
 * reference.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;

namespace SpotLib
{
  internal class BackGroundWorkerThread : ThreadBase
  {
    /// <summary>
    /// The fields hold the same queue and dictionary objects as the caller, so messages enqueued
    /// here and spots added here are visible to every other holder of those instances.
    /// </summary>
    public BackGroundWorkerThread(IApiEventProducer apiEvent, ref ConcurrentQueue<SpotMessage> receivedMessagesQueue, ref ConcurrentQueue<SpotMessage> messagesQueue, ref ConcurrentDictionary<int, Spot> spots)
      : base("BackgroundWorker")
    {
      _apiEvent = apiEvent;
      _receivedMessagesQueue = receivedMessagesQueue;
      _messagesQueue = messagesQueue;
      _spots = spots;
    }

    /// <summary>
    /// Clearing empties the shared dictionary for every holder, not just this worker.
    /// </summary>
    ~BackGroundWorkerThread()
    {
      _spots.Clear();
    }

    /// <summary>
    /// Subscribed to each Spot when it is created. A Senses change becomes resource "sense" and
    /// anything else becomes "config". Either way it is queued as an "update" whose payload is the
    /// config object converted with JToken.FromObject.
    /// </summary>
    protected void SpotConfigChangedEventHandler(object sender, EventArgs e)
    {
      SpotChangedEventArgs ee = e as SpotChangedEventArgs;
      String type = "config";

      if (ee.type == SpotChangedEventArgs.Type.Senses)
        type = "sense";

      var spotMessage = new SpotMessage(ee.SpotId, type, "update", JToken.FromObject(ee.Config));
      _messagesQueue.Enqueue(spotMessage);
    }

    protected override void exitHandler()
    {
    }

    protected override void doWorkLoop()
    {
      SpotMessage received;

      // When the queue is empty the call sleeps 100 ms instead of returning at once.
      if (_receivedMessagesQueue.TryDequeue (out received))
      {
        // ignore SpotMessage with ZERO ID
        if (received.SpotID == 0)
          return;

        // spot must exist here, so create it if it does not exist
        if (!_spots.ContainsKey(received.SpotID))
        {
          // Creation and subscription happen together, so each new Spot gets exactly one
          // ConfigChanged handler.
          _spots[received.SpotID] = new Spot(received.SpotID, _apiEvent);
          _spots[received.SpotID].ConfigChanged += new EventHandler(SpotConfigChangedEventHandler);
        }

        if (_spots.ContainsKey(received.SpotID))
        {
          Spot spot = _spots[received.SpotID];

          switch (received.Resource)
          {
          case "hit":
            processSpotHitEvent(spot, received);
            break;
          case "spot":
            processSpotEvent(spot, received);
            break;
          case "config":
            processSpotConfigEvent(spot, received);
            break;
          case "presence":
            processPresenceEvent(spot, received);
            break;
          case "antenna_presence":
            processAntennaPresenceEvent(spot, received);
            break;
          case "item":
            processItemEvent(spot, received);
            break;
          // Unknown resources are dropped, but a Spot for the ID has already been created above.
          default:
            break;  
          }
        }
      }
      else
      {
        System.Threading.Thread.Sleep(100);
      }
    }

    private void processSpotHitEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      case "create":
        spot.OnHitCreate(msg.Payload);
        break;
      default:
        break;
      }
    }

    private void processSpotEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      case "create":
        spot.OnCreate(msg.Payload);
        // Every spot create is answered with a config request that has a null payload.
        _messagesQueue.Enqueue(new SpotMessage(spot.Id, "config", "get", null));
        break;
      case "update":
        spot.OnUpdate(msg.Payload);
        break;
      default:
        break;
      }
    }

    private void processSpotConfigEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      case "create":
        spot.OnConfigCreate(msg.Payload);
        break;
      default:
        break;
      }
    }

    private void processPresenceEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      case "create":
        spot.OnPresenceCreate(msg.Payload, false);
        break;
      case "update":
        spot.OnPresenceUpdate(msg.Payload, false);
        break;
      case "delete":
        spot.OnPresenceDelete(msg.Payload, false);
        break;
      default:
        break;
      }
    }

    private void processAntennaPresenceEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      // Antenna presence uses past-tense action names. Passing true tells the Spot the data comes
      // from antenna mode.
      case "created":
        spot.OnPresenceCreate(msg.Payload, true);
        break;
      case "changed-proximity":
        spot.OnPresenceUpdate(msg.Payload, true);
        break;
      case "deleted":
        spot.OnPresenceDelete(msg.Payload, true);
        break;
      // A "reported" action falls through to default and is ignored.
      case "reported":
      default:
        break;
      }
    }

    private void processItemEvent(Spot spot, SpotMessage msg)
    {
      switch (msg.Action)
      {
      // "updated" is the only item action handled.
      case "updated":
        spot.OnItemUpdate(msg.Payload);
        break;
      default:
        break;
      }
    }

    private IApiEventProducer _apiEvent;
    private ConcurrentQueue<SpotMessage> _receivedMessagesQueue;
    private ConcurrentQueue<SpotMessage> _messagesQueue;
    private ConcurrentDictionary<int, Spot> _spots;
  }
}
