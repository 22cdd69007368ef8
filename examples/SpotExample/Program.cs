/*
 * Runs a Spot API in server or client mode and prints each Spot, presence, item and raw-hit event
 * it raises. The command-line arguments choose the mode. The handlers are attached before Init
 * starts the API, and raw hits are turned on for each Spot as it connects. Main then blocks on
 * standard input. Afterwards it lists every known Spot with its connection state and presence item
 * codes, and calls DeInit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpotLib;

namespace SpotExample
{
    /// <summary>
    /// SpotExample PORT: Spots post to this program (server mode).
    /// SpotExample ADDRESS PORT: this program connects to a Spot (client mode).
    /// It prints the events until its standard input ends, then the Spots it knows.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            // The port is always the last argument, so both "SpotExample 8080" and "SpotExample
            // host 8080" parse 8080. The length checks run first, so the index is never out of
            // range.
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[args.Length - 1], out port))
            {
                Console.Error.WriteLine("usage: SpotExample PORT | SpotExample ADDRESS PORT");
                // Exit code 2 marks a usage error and 0 a normal run.
                return 2;
            }
            // One argument makes the API listen for Spots; two make it connect to a Spot at the
            // given address.
            API api = args.Length == 1 ? new API(port) : new API(args[0], port);

            api.Spot += (sender, e) =>
            {
                var spot = (SpotEvent)e;
                Console.WriteLine("Spot {0}: {1}", spot.SpotId, spot.IsConnected ? "connected" : "disconnected");
                // Raw hits are enabled for each Spot as it comes online; a disconnect event only
                // prints.
                if (spot.IsConnected)
                    api.SetRawHitEventsEnabledState(spot.SpotId, true);
            };
            api.Presence += (sender, e) =>
            {
                var presence = (PresenceEvent)e;
                Console.WriteLine("Spot {0}: presence {1} {2} {3} antenna {4}", presence.SpotId, presence.Type,
                    presence.Presence.Item.Code, presence.Presence.Proximity, presence.Presence.AntennaNumber);
            };
            api.Item += (sender, e) =>
            {
                var item = (ItemEvent)e;
                Console.WriteLine("Spot {0}: item {1}, {2} presences, data: {3}", item.SpotId, item.Item.Code,
                    item.PresencesCount, string.Join(", ", item.Item.ExtendedData.Keys));
            };
            api.RawHit += (sender, e) =>
            {
                var hit = (RawHitEvent)e;
                Console.WriteLine("Spot {0}: hit {1} antenna {2} RSSI {3}", hit.SpotId, hit.Hit.Item.Code,
                    hit.Hit.AntennaNumber, hit.Hit.RSSI);
            };

            api.Init();
            // Returns on the first line typed or at the end of standard input, and the handlers
            // keep printing until then.
            Console.ReadLine();

            // Only after input stops are the known Spots listed, each with the item codes of its
            // presences.
            foreach (int id in api.GetSpotIDs())
            {
                Dictionary<int, Presence> presences;
                api.GetPresences(id, out presences);
                Console.WriteLine("Spot {0}: {1}, presences: {2}", id, api.IsConnected(id) ? "connected" : "disconnected",
                    string.Join(", ", presences.Values.Select(p => p.Item.Code)));
            }
            api.DeInit();
            return 0;
        }
    }
}
