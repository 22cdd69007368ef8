using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    /// <summary>
    /// Plays a Spot that posts to an API in server mode on 127.0.0.1, and records the API's events.
    /// Messages are written with ' for " to keep them short.
    /// </summary>
    class Device : IDisposable
    {
        public const string SpotCreate = "['spot','create',{'spot_id':23,'version':'1.2.3','time_started':'2017-08-03T10:00:00Z','rfid_swr':[10,50,20]}]";
        public const string Config = "{'rfid_region':1,'rfid_channel':1,'rfid_power_dbm':20,'rfid_period_ms':100,'rfid_continues':false,'rfid_min_q':0,'rfid_max_q':13," +
            "'rfid_hysteresis':5,'rfid_near':-500,'rfid_immediate':-400,'rfid_max_window_size':10,'bt_hysteresis':5,'bt_near':-500,'bt_immediate':-400," +
            "'bt_max_window_size':10,'auto_hold_delay':true,'fixed_hold_delay_s':4,'max_antenna_swr':30,'ant_presence':false,'ant_report_ds':0," +
            "'antenna_disable_mask':4,'control_schema':{'links':{'rd':'bs1'}}}";
        public const string PresenceCreate = "['presence','create',{'item_code':'000010a0','item_codetype':'smarttag','time_started':'2017-08-03T10:00:00Z','time_last':'2017-08-03T10:00:01Z','proximity':'far','hold_delay_s':3}]";

        public readonly API Api;
        public readonly BlockingCollection<EventArgs> Events = new BlockingCollection<EventArgs>();
        readonly int _port;
        readonly int _id;

        public Device(int port, int id = 23)
        {
            _port = port;
            _id = id;
            Api = new API(port);
            Api.Spot += (s, e) => Events.Add(e);
            Api.Presence += (s, e) => Events.Add(e);
            Api.Item += (s, e) => Events.Add(e);
            Api.RawHit += (s, e) => Events.Add(e);
            Api.Init();
            Answers(port);
        }

        /// <summary>The listener starts on its own thread: waits until it answers.</summary>
        public static bool Answers(int port)
        {
            return Until(() => { try { new WebClient().DownloadString("http://127.0.0.1:" + port + "/api/spots/"); return true; } catch (WebException) { return false; } });
        }

        public static string Json(string message)
        {
            return message.Replace('\'', '"');
        }

        /// <summary>Posts the messages in one body, each followed by a blank line; returns the reply.</summary>
        public string Post(params string[] messages)
        {
            return PostAs(_id, messages);
        }

        public string PostAs(int id, params string[] messages)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/x-dalreren-events";
                return client.UploadString("http://127.0.0.1:" + _port + "/api/spots/" + id, messages.Length == 0 ? "" : Json(string.Join("\n\n", messages) + "\n\n"));
            }
        }

        /// <summary>Waits up to five seconds for the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(5))
                System.Threading.Thread.Sleep(20);
            return condition();
        }

        /// <summary>Keeps posting keep-alives until a reply holds what is wanted.</summary>
        public string Receive(string wanted)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(5))
            {
                string reply = Post();
                if (reply.Contains(Json(wanted)))
                    return reply;
                System.Threading.Thread.Sleep(50);
            }
            throw new Xunit.Sdk.XunitException("The Spot did not receive " + wanted);
        }

        /// <summary>The next event of type T, skipping others.</summary>
        public T Next<T>(int seconds = 5) where T : EventArgs
        {
            var until = DateTime.Now.AddSeconds(seconds);
            EventArgs e;
            while (Events.TryTake(out e, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
            {
                if (e is T)
                    return (T)e;
            }
            throw new Xunit.Sdk.XunitException("No " + typeof(T).Name);
        }

        /// <summary>Spot create, the config request, config create: the Spot is online.</summary>
        public void Connect(string config = Config)
        {
            Post(SpotCreate);
            Receive("['config', 'get', null]");
            Post("['config','create'," + config + "]");
            Assert.True(Next<SpotEvent>().IsConnected);
        }

        public void Dispose()
        {
            Api.DeInit();
        }
    }
}
