using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace SpotLib
{
    /// <summary>
    /// Used by SpotApi class to manage spot specific things
    /// </summary>
    internal class Spot
    {
        private IApiEventProducer _apiEvent;
        private int _id;
        private bool _isOnline;
        private string _firmwareVersion;
        private DateTime _timeStarted;
        private DateTime _timeUpdated;
        private SpotConfig _config;
        private System.Timers.Timer _aliveTimer;
        private Dictionary<int, Presence> _presenceDict;
        private List<Antenna> _rfidAntennaList;
        private bool _configHasChanged;
        private bool _brainSenseChanged;
        private List<BrainSense> _brainSenseList;
        private bool _rfidInventoryDisabledState;
        private bool _presencesLocked;
        private DateTime _presencesLockTime;

        /// <summary> Constructor without multi-spot support </summary>
        public Spot(int id, IApiEventProducer apiEvent)
        {
            _id = id;
            _apiEvent = apiEvent;
            _isOnline = false;
            _firmwareVersion = "";
            _rfidAntennaList = new List<Antenna>();
            _config = new SpotConfig();
            _aliveTimer = new System.Timers.Timer();
            // One second between checks; the offline timeout itself is the 8 seconds tested in the
            // elapsed handler.
            _aliveTimer.Interval = 1000;
            // The timer is one-shot and is restarted manually at the end of the elapsed handler,
            // so a slow handler never overlaps with the next tick.
            _aliveTimer.AutoReset = false;
            _aliveTimer.Elapsed += _aliveTimer_Elapsed;
            _presenceDict = new Dictionary<int, Presence>();
            _configHasChanged = false;
            _brainSenseChanged = false;
            _brainSenseList = new List<BrainSense>();
            _rfidInventoryDisabledState = false;
            _presencesLocked = false;
            _presencesLockTime = System.DateTime.Now;

            // The list was created just above, so this is always true here; five senses with keys
            // numbered 1 to 5 are created.
            if(_brainSenseList.Count == 0)
            {
                for(int i=0; i<5; i++)
                {
                    BrainSense bs = new BrainSense((uint)i+1);
                    _brainSenseList.Add(bs); // inits brain sense 1-5 (all available)
                }
            }
        }

        /// <summary>Stops the alive timer and clears all collections</summary>
        ~Spot()
        {
            _aliveTimer.Stop();
            _presenceDict.Clear();
            _rfidAntennaList.Clear();
            _brainSenseList.Clear();
        }

        /// <summary>Fired when the spot config or brain senses have changed</summary>
        public event EventHandler ConfigChanged;

        /// <summary>0-N, each spot has an individual ID</summary>
        public int Id
        {
            get { return _id; }
            private set { _id = value; }
        }

        /// <summary>True if Spot is currently online, otherwise false</summary>
        public bool IsOnline
        {
            get { return this.Online; }
            private set { this.Online = value; }
        }

        /// <summary>True if Spot is currently online, otherwise false</summary>
        public bool Online
        {
            get { return _isOnline; }
            set
            {
                // Events and timer changes only happen on a real transition, so setting the same
                // value twice raises no second SpotEvent.
                if (_isOnline != value)
                {   // _isOnline has changed
                    _isOnline = value;
                    _apiEvent.OnSpot(new SpotEvent(_id, value));
                    if (value == true)
                    {   // Spot has just come online
                        // The alive timestamp is refreshed before the timer starts so the first
                        // tick does not see a stale time and immediately time the spot out again.
                        _timeUpdated = DateTime.Now;
                        _aliveTimer.Enabled = true;
                        _aliveTimer.Start();
                    }
                    else
                    {   // Spot has just gone offline
                        _isOnline = false;
                        _aliveTimer.Enabled = false;
                        _aliveTimer.Stop();
                        // Going offline drops all known presences without raising Delete events
                        // for them; the SpotEvent above is the only notice.
                        lock (_presenceDict)
                        {   // Clear all presences this spot previously found
                            _presenceDict.Clear();
                        }
                    }
                }
            }
        }

        /// <summary>Firmware version of the spot</summary>
        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            private set { _firmwareVersion = value; }
        }

        /// <summary>
        /// Filter parameter for RFID hit RSSI readings. Default setting is usually fine.
        /// </summary>
        public uint RfidMinQ
        {
            get { return _config.rfid_min_q; }
            set { if (_config.rfid_min_q != value) { _config.rfid_min_q = value; _configHasChanged = true;} }
        }

        /// <summary>
        /// Filter parameter for RFID hit RSSI readings. Default setting is usually fine.
        /// </summary>
        public uint RfidMaxQ
        {
            get { return _config.rfid_max_q; }
            set { if (_config.rfid_max_q != value) { _config.rfid_max_q = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Channel on which spot will make RFID inventories. 
        /// Use Spot.Status.Config to determine current channel for spot.
        /// </summary>
        public uint RfidChannel
        {
            get { return _config.rfid_channel; }
            set { if (_config.rfid_channel != value) { _config.rfid_channel = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Hit RSSI readings are average before reporting if window size is larger than 1.
        /// There is a larger average filter window than this one used for signature strength estimation.
        /// </summary>
        public void SetFilterWindowSize(TechnologyType type, uint windowSize)
        {
            switch (type)
            {
                case TechnologyType.Rfid: if (_config.rfid_max_window_size != windowSize) { _config.rfid_max_window_size = windowSize; _configHasChanged = true; }
                    break;

                case TechnologyType.Bluetooth: if (_config.bt_max_window_size != windowSize) { _config.bt_max_window_size = windowSize; _configHasChanged = true; }
                    break;
            }
        }

        /// <summary>
        /// Gets the filter window size for RSSI until reported. The larger the number is, the more data is used for the average.
        /// </summary>
        public uint GetFilterWindowSize(TechnologyType type)
        {
            switch (type)
            {
                case TechnologyType.Rfid: return _config.rfid_max_window_size;
                case TechnologyType.Bluetooth: return _config.bt_max_window_size;
                default: return 0;
            }
        }

        /// <summary>Level of hysteresis for the RSSI when determining perceived tag proximity.</summary>
        /// <remarks>RSSI lower than Immediate_ProximityLevel + hysteresis counts as near being perceived.</remarks>
        public void SetFilterHysteresis(TechnologyType type, uint hysteresisdBm)
        {
            switch (type)
            {
                case TechnologyType.Rfid: if (_config.rfid_hysteresis != hysteresisdBm) { _config.rfid_hysteresis = hysteresisdBm; _configHasChanged = true; }
                    break;

                case TechnologyType.Bluetooth: if (_config.bt_hysteresis != hysteresisdBm) { _config.bt_hysteresis = hysteresisdBm; _configHasChanged = true; }
                    break;
            }
        }

        /// <summary>
        /// Gets the hysteresis of RSSI level when determining tag proximity.
        /// </summary>
        public uint GetFilterHysteresis(TechnologyType type)
        {
            switch (type)
            {
                case TechnologyType.Rfid: return _config.rfid_hysteresis;
                case TechnologyType.Bluetooth: return _config.bt_hysteresis;
                default: return 0;
            }
        }

        /// <summary>Level of RSSI to cross for tag or beacon to count as near</summary>
        /// <remarks>Base value that will be adjusted by RFIDLibraryConfig.HysteresisdBm during operation</remarks>
        public void SetProximityLevel(TechnologyType ttype, ProximityType ptype, int leveldBm)
        {
            switch (ttype)
            {
                case TechnologyType.Rfid:
                    switch (ptype)
                    {
                        case ProximityType.Immediate: if (_config.rfid_immediate != leveldBm) { _config.rfid_immediate = leveldBm; _configHasChanged = true; }
                            break;
                        case ProximityType.Near: if (_config.rfid_near != leveldBm) { _config.rfid_near = leveldBm; _configHasChanged = true; }
                            break;
                    }
                    break;

                case TechnologyType.Bluetooth:
                    switch (ptype)
                    {
                        case ProximityType.Immediate: if (_config.bt_immediate != leveldBm) { _config.bt_immediate = leveldBm; _configHasChanged = true; }
                            break;
                        case ProximityType.Near: if (_config.bt_near != leveldBm) { _config.bt_near = leveldBm; _configHasChanged = true; }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the RSSI level at which tag or beacon is perceived to be near the antenna.
        /// </summary>
        public int GetProximityLevel(TechnologyType ttype, ProximityType ptype)
        {
            switch (ttype)
            {
                case TechnologyType.Rfid:
                    switch (ptype)
                    {
                        case ProximityType.Immediate: return _config.rfid_immediate;
                        case ProximityType.Near: return _config.rfid_near;
                        default: return 0;
                    }

                case TechnologyType.Bluetooth:
                    switch (ptype)
                    {
                        case ProximityType.Immediate: return _config.bt_immediate;
                        case ProximityType.Near: return _config.bt_near;
                        default: return 0;
                    }
                default: return 0;
            }
        }

        /// <summary>
        /// Spot will itself calculate how long a tag should remain in the list of perceived tags.
        /// Warning: Setting this false could cause a lot of hit events from the API.
        /// Remarks: API Sense&Control brain sense 1 available
        /// </summary>
        public bool AutoHoldTimeEnabledState
        {
            get { return _config.auto_hold_delay; }
            set { if (_config.auto_hold_delay != value) { _config.auto_hold_delay = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// When enabled via SetDevMode(). The API will fire events as they are delivered by the spot over its websocket.
        /// These hits (the individual RF message received) can be pretty spammy.
        /// </summary>
        public bool RawHitEventsEnabledState
        {
            get { return _config.send_hits; }
            set { if (_config.send_hits != value) { _config.send_hits = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Spot has DHCP enabled or not.
        /// </summary>
        public bool DhcpEnabledState
        {
            get { return _config.use_dhcp; }
        }

        /// <summary>
        /// The reported spot IP address.
        /// </summary>
        public string IP
        {
            get { return _config.ip; }
        }

        /// <summary>
        /// The reported spot IP address' subnet.
        /// </summary>
        public string IpSubnet
        {
            get { return _config.subnet; }
        }

        /// <summary>
        /// The reported spot IP address' gateway.
        /// </summary>
        public string Gateway
        {
            get { return _config.gateway; }
        }

        /// <summary>
        /// The reported spot IP address' first DNS server.
        /// </summary>
        public string DnsPrimary
        {
            get { return _config.dns_primary; }
        }

        /// <summary>
        /// The reported spot IP address' secondary DNS server.
        /// </summary>
        public string DnsSecondary
        {
            get { return _config.dns_secondary; }
        }

        /// <summary>
        /// Sets the spot's IP settings. With DHCP enabled the other parameters are ignored. Always returns true.
        /// </summary>
        public bool SetIpSettings(bool useDHCP, string ip="", string subnet="", string gateway="", string dns_primary="", string dns_secondary="")
        {
            // With DHCP the static address fields are left as they were and only the DHCP flag is
            // changed; without DHCP all fields are overwritten and a change is always flagged,
            // even if the values are the same.
            if (useDHCP)
            {
                if(_config.use_dhcp != useDHCP)
                {
                    _config.use_dhcp = useDHCP;
                    _configHasChanged = true;
                }
                return true;
            }

            _config.use_dhcp = useDHCP;
            _config.ip = ip;
            _config.subnet = subnet;
            _config.gateway = gateway;
            _config.dns_primary = dns_primary;
            _config.dns_secondary = dns_secondary;
            _configHasChanged = true;

            return true;
        }

        /// <summary>Spot will check in with the firmware dashboard server (ManagementAPI) and ask if it should update or not</summary>
        /// <remarks>Spot will not reconnect to the servers immediately if updating - you might need to do this manually</remarks>
        public bool FirmwareUpdateEnabledState
        {
            get { return _config.dashboard_reconnect; }
            set { if (_config.dashboard_reconnect != value) { _config.dashboard_reconnect = value; _configHasChanged = true; } }
        }

        /// <summary>Spot will check in with the dashboard server (ManagementAPI) and ask if it should update or not at this interval</summary>
        public uint FirmwareUpdateInterval
        {
            get { return _config.dashboard_period_s; }
            set { if (_config.dashboard_period_s != value) { _config.dashboard_period_s = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Use the Spot's Bluetooth (smart) functionality
        /// </summary>
        public bool BluetoothEnabledState
        {
            get { return _config.bt_beacon_recv; }
            set { if (value != _config.bt_beacon_recv) { _config.bt_beacon_recv = value;  _configHasChanged = true; } }
        }

        /// <summary>
        /// Bluetooth hit threshold/sensitivity. Default is -50. Remarks: API Sense&Control brain sense 2 available
        /// </summary>
        public int BluetoothThreshold
        {
            get { return _config.bt_threshold; }
            set { if (value != _config.bt_threshold) { _config.bt_threshold = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Use the Spot's RFID functionality
        /// </summary>
        public bool RfidEnabledState
        {
            get { return _config.rfid_enable; }
            set { if (value != _config.rfid_enable) { _config.rfid_enable = value;  _configHasChanged = true; } }
        }

        /// <summary>
        /// If RFID is enabled, but inventory is disabled this will ONLY listen for tags with battery (Defunct).
        /// Remarks: API Sense&Control brain sense 3 available
        /// </summary>
        public bool RfidInventoryEnabledState
        {
            get { return !_rfidInventoryDisabledState; }
            // The stored flag is the inverse of the property, so a change happens exactly when the
            // new value equals the stored disabled flag. This goes to the spot as brain sense "rd"
            // (1 = disabled) and does not set the config changed flag.
            set { if (value == _rfidInventoryDisabledState) { _rfidInventoryDisabledState = !value; UpdateOrCreateBrainSense("rd", Convert.ToUInt32(_rfidInventoryDisabledState)); } }
        }

        /// <summary>
        /// RSSI for RFID hits needs to exceed this absolute value to count as low. Default is -65. Remarks: API Sense&Control brain sense 4 available
        /// </summary>
        public int RfidThreshold
        {
            get { return _config.rfid_threshold; }
            set { if (value != _config.rfid_threshold) { _config.rfid_threshold = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// SPOT will perform inventory back to back after each other without pauses in between
        /// </summary>
        public bool RfidContinuesEnabledState
        {
            get { return _config.rfid_continues; }
            set { if (value != _config.rfid_continues) { _config.rfid_continues = value;  _configHasChanged = true; } }
        }

        /// <summary>
        /// SPOT will pause between inventories for this time length in milliseconds. A longer duration will require less processor power.
        /// </summary>
        public uint RfidPeriodMs
        {
            get { return _config.rfid_period_ms; }
            set { if (value != _config.rfid_period_ms) { _config.rfid_period_ms = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Which RFID tag code type to search for. 
        /// </summary>
        public RfidCodeMode RfidCodeMode
        {
            get { return (RfidCodeMode)_config.rfid_code_mode; }
            set { if ((uint)value != _config.rfid_code_mode) { _config.rfid_code_mode = (uint)value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Time in seconds the spot should report a valid hit (inventories will still run). Higher number will reduce load on the server. Remarks: API Sense&Control brain sense 5 available
        /// </summary>
        public uint HoldTime
        {
            get { return _config.fixed_hold_delay_s; }
            set { if (_config.fixed_hold_delay_s != value) { _config.fixed_hold_delay_s = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// The transmit power to be used by the spot when performing inventories in dBm.
        /// </summary>
        public uint RfidPower
        {
            get { return _config.rfid_power_dbm; }
            set { if (value != _config.rfid_power_dbm) { _config.rfid_power_dbm = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// If the antenna disconnects, then the module might detect abnormal to many reports.
        /// This value defines the max counter before it is considered as disconnected.
        /// </summary>
        public uint RfidMaxAntennaSWR
        {
            get { return _config.max_antenna_swr; }
            set { if (_config.max_antenna_swr != value) { _config.max_antenna_swr = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// The region (equivalent to channel sets/groups) this spot is tuned to
        /// </summary>
        public RfidRegionType RfidRegion
        {
            get { return (RfidRegionType)_config.rfid_region; }
            set { if ((uint)value != _config.rfid_region) { _config.rfid_region = (uint)value; _configHasChanged = true; } }
        }

        /// <summary>Copy of the currently known antennas on spot from last online</summary>
        public List<Antenna> GetRfidAntennaList()
        {
            List<Antenna> newList;
            lock (_rfidAntennaList)
            {
                newList = new List<Antenna>(_rfidAntennaList);
            }
            return newList;
        }

        /// <summary>
        /// If Antennas on spot are detected they will report tags they see as RFID presences.
        /// </summary>
        public bool AntennaPresenceEnabledState
        {
            get { return _config.ant_presence; }
            set { if (value != _config.ant_presence) { _config.ant_presence = value; _configHasChanged = true; } }
        }

        /// <summary>
        /// Sets RFID antenna, which is Dynamically Disconnected, to enabled or off.
        /// Tag reports will ignore the antenna specified while disconnected.
        /// </summary>
        /// <returns>False if it cannot find an antenna with number:number</returns>
        public bool SetRfidAntennaEnabledState(uint number, bool newState, bool changeDynamically = false)
        {
            // Only antenna numbers 1 to 32 fit into the 32 bit disable mask; 0 and larger numbers
            // are rejected.
            if (number <= 0 || number > 32) return false;

            IEnumerable<Antenna> query;
            bool updatedEnabledState = false;
            lock (_rfidAntennaList)
            {
                // Only an antenna whose state differs is matched, so asking for the state it
                // already has returns false rather than true.
                query = _rfidAntennaList.Where(a => a.Number == number && a.IsEnabled != newState);
                if (query.Count() == 1) // update state
                {
                    query.ElementAt(0).IsEnabled = newState; // updates the disabled antenna mask
                    updatedEnabledState = true;
                }
            }

            if (updatedEnabledState == true)
            {
                uint antenna_disable_mask = _config.antenna_disable_mask;
                uint bitmask = 0x1;
                // Antenna 1 maps to bit 0; for example antenna 3 gives the mask 0x4.
                bitmask <<= ((int)number - 1); // antenna indexing starts from 1, so subtract it
                bool calculatedNewMask = false;

                // update antenna disable mask
                if (newState == true)
                {
                    if ((antenna_disable_mask & bitmask) == bitmask) // antenna disable mask for specified antenna was already set, unset it.
                    {
                        calculatedNewMask = true;
                        // Inverting the single bit gives a mask with every bit set except this
                        // antenna's, so the AND below clears only that bit.
                        bitmask = ~bitmask;
                        antenna_disable_mask &= bitmask;
                    }
                }
                else
                {
                    if ((antenna_disable_mask & bitmask) == 0) // antenna disable mask for specified antenna was not already set, set it.
                    {
                        antenna_disable_mask |= bitmask; // disables antenna in mask
                        calculatedNewMask = true;
                    }
                }

                if (calculatedNewMask)
                {
                    _config.antenna_disable_mask = antenna_disable_mask;
                    // Recomputing from the mask keeps every antenna's enabled state consistent
                    // with the mask that will be sent.
                    UpdateAntennaState(); // To disable the enabled state also in _rfidAntennaList ones it should not be enabled

                    // Dynamic changes go to the spot through the "rmm" brain sense instead of a
                    // full config update.
                    if (changeDynamically) { UpdateOrCreateBrainSense("rmm", antenna_disable_mask); }
                    else { _configHasChanged = true; }
                }
            }
            else { return false; }

            return true;
        }

        /// <summary>
        /// Set RFID antenna bit mask. 1 = disable, 0 = enable.
        /// Remark: Spot has a maximum of 25 antennas. Set unused bits to 0 in mask
        /// </summary>
        public bool SetRfidAntennaDisableMask(uint mask, bool changeDynamically = false)
        {
            // Bits above 25 are cleared, for example 0xFFFFFFFF is stored as 0x01FFFFFF.
            _config.antenna_disable_mask = mask & 0x01FFFFFF; // only 25 antennas, set everything above 25 to 0
            UpdateAntennaState(); // To disable the enabled state also in _rfidAntennaList ones it should not be enabled (during configuration state)

            // The unmasked value is sent to the brain sense, while the stored config holds only
            // the lower 25 bits.
            if (changeDynamically) { UpdateOrCreateBrainSense("rmm", mask); }
            else { _configHasChanged = true; }
            
            return true;
        }

        /// <summary>
        /// Gets RFID antenna bit mask. 1 = disable, 0 = enable.
        /// </summary>
        public bool GetRfidAntennaDisableMask(out uint mask)
        {
            mask = _config.antenna_disable_mask & 0x01FFFFFF; // only 25 antennas, set everything above 25 to 0
            return true;
        }
        
        /// <summary>Returns the number of connected antennas</summary>
        public uint GetRfidAntennaCount()
        {
            uint count = 0;
            lock (_rfidAntennaList)
            {
                count = (uint)_rfidAntennaList.Count;
            }
            return count;
        }

        /// <summary>
        /// Copy of current presences. Lower timeout vals in RFIDLibraryConfig results in faster deletion upon tag absence.
        /// Remarks: API Sense&Control brain sense 1-4 available. 
        /// </summary>
        public Dictionary<int, Presence> GetPresences()
        {
            Dictionary<int, Presence> copyOfDict;
            lock (_presenceDict)
            {
                copyOfDict = new Dictionary<int, Presence>(_presenceDict);
            }
            return copyOfDict;
        }

        /// <summary>This method will wipe out the list of perceived tags and briefly ignore newly created presences</summary>
        /// <remarks>Remarks: API Sense&Control brain sense 6 available</remarks>
        public void ClearPresences()
        {
            // Only the millisecond part of the current time (0 to 999) is sent; it serves as a
            // changing value so the spot sees a new write each call.
            UpdateOrCreateBrainSense("pc", (uint)DateTime.Now.Millisecond/*save when it happenned*/);

            _presencesLockTime = DateTime.Now;
            // For the next 250 ms new presences are dropped in OnPresenceCreate, so reports
            // already in flight do not refill the list that was just cleared.
            _presencesLocked = true;
            lock (_presenceDict)
            {
                _presenceDict.Clear();
            }
        }

        /// <summary>Protected implementation of OnSpotConfigChanged.</summary>
        protected virtual void OnSpotConfigChanged(EventArgs e)
        {
            EventHandler handler = ConfigChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Will fire an event to the API that a raw hit has been received from the spot
        /// This will NOT update the internal presence list
        /// </summary>
        public void OnHitCreate(JToken payload)
        {
            if (payload != null && payload.Type == JTokenType.Object)
            {   // Payload from spot is valid
                Hit hit = new Hit();
                try { hit.Init(payload); } catch (ArgumentException) { return; }
                _apiEvent.OnRawHit(new RawHitEvent(_id, hit.Copy()));
            }
        }

        /// <summary>
        /// Will fire an event to the API that an item has been updated by the spot, with the count
        /// of presences that go with the item
        /// </summary>
        public void OnItemUpdate(JToken payload)
        {
            if (payload != null && payload.Type == JTokenType.Object)
            {   // Payload from spot is valid
                Item item = new Item();
                try { item.Init(payload); } catch (ArgumentException) { return; }

                // Every property that does not name the item, such as "uwb_devices", is extended data
                string[] itemFields = { "code", "type", "protocol", "technology", "item_code", "item_codetype" };
                foreach (JProperty property in ((JObject)payload).Properties().Where(p => !itemFields.Contains(p.Name)))
                {
                    item.ExtendedData[property.Name] = property.Value;
                }

                uint count;
                lock (_presenceDict)
                {
                    count = (uint)_presenceDict.Values.Count(p => p.Item.Equals(item));
                }
                _apiEvent.OnItem(new ItemEvent(_id, ItemEventType.Update, item, count));
            }
        }

        /// <summary>
        /// Fires an event to the API that a tag has come into presence of the spot
        /// </summary>
        public void OnPresenceCreate(JToken payload, bool antennaPresence = false)
        {
            if (payload != null && payload.Type == JTokenType.Object)
            {   // Payload from spot is valid
                _timeUpdated = DateTime.Now;

                // Protect from processing presenceevents that are created after ClearPresences()
                if (_presencesLocked)
                {
                    // The lock is released by the first create message arriving after 250 ms;
                    // until one arrives the flag stays set.
                    if(System.DateTime.Now - _presencesLockTime > TimeSpan.FromMilliseconds(250))
                    {
                        _presencesLocked = false;
                    } else
                    {
                        return;
                    }
                }

                // While antenna presence is enabled in the config, only antenna presence messages
                // are kept and ordinary presences are ignored.
                if(antennaPresence == false) // message is not ant_presence
                {
                    if (_config.ant_presence == true)
                    { // ant_presence is wished for, ignore other presences
                        return;
                    }
                }

                Presence presence = new Presence();
                // A payload whose fields cannot be read is skipped silently, with no event raised.
                try { presence.Init(Presence.InitType.Create, antennaPresence, payload); } catch (ArgumentException) { return; }

                // Presences are keyed by their hash, so a repeated create for the same tag
                // replaces the entry and raises another Create event.
                int presenceHash = presence.GetHashCode();
                lock (_presenceDict)
                {
                    _presenceDict[presenceHash] = presence;
                }

                _apiEvent.OnPresence(new PresenceEvent(_id, PresenceEventType.Create, presence.Copy()));
            }
        }

        /// <summary>
        /// Updates the time for when the presence (from presencelist) was last seen
        /// </summary>
        public void OnPresenceUpdate(JToken payload, bool antennaPresence = false)
        {
            if(payload != null && payload.Type == JTokenType.Object)
            {   // Payload from spot is valid
                _timeUpdated = DateTime.Now;

                bool existingPresenceFound = false;

                if (antennaPresence == false) // message is not ant_presence
                {
                    if (_config.ant_presence == true)
                    { // ant_presence is wished for, ignore other presences
                        return;
                    }
                }

                Presence presence = new Presence();
                try { presence.Init(Presence.InitType.Update, antennaPresence, payload); } catch (ArgumentException) { return; }

                int presenceHash = presence.GetHashCode();
                lock (_presenceDict)
                {
                    if (_presenceDict.ContainsKey(presenceHash))
                    {   // Existing presence found, modifies the found presence
                        existingPresenceFound = true;
                        Presence existingPresence = _presenceDict[presenceHash];
                        existingPresence.Proximity = presence.Proximity;
                        existingPresence.TimeLast = presence.TimeLast;

                        if (antennaPresence == false)
                        {
                            // Ordinary presences carry the last seen time under "time_last",
                            // antenna presences under "time"; this overrides the time copied just
                            // above.
                            existingPresence.TimeLast = (DateTime)payload["time_last"];
                        }
                        else
                        {
                            existingPresence.TimeLast = (DateTime)payload["time"];
                        }

                        _apiEvent.OnPresence(new PresenceEvent(_id, PresenceEventType.Update, existingPresence.Copy()));
                    }
                }

                if (existingPresenceFound == false)
                {   // If existing presence was not found, create it
                    // An update for a tag not in the list is treated as a create, so the API still
                    // receives the presence; this runs outside the lock because the create takes
                    // the same lock.
                    OnPresenceCreate(payload, antennaPresence);
                }
            }
        }

        /// <summary>
        /// Fires an event to the API that a tag is no longer in the presence of the spot
        /// </summary>
        public void OnPresenceDelete(JToken payload, bool antennaPresence = false)
        {
            if(payload != null && payload.Type == JTokenType.Object)
            {   // Payload from spot is valid
                _timeUpdated = DateTime.Now;
                
                if (antennaPresence == false) // message is not ant_presence
                {
                    if (_config.ant_presence == true)
                    { // ant_presence is wished for, ignore other presences
                        return;
                    }
                }

                Presence presence = new Presence();
                try { presence.Init(Presence.InitType.Delete, antennaPresence, payload); } catch (ArgumentException) { return; }

                int presenceHash = presence.GetHashCode();
                lock (_presenceDict)
                {
                    if (_presenceDict.ContainsKey(presenceHash))
                    {
                        // The event carries a copy of the stored presence, taken before it is
                        // removed; deleting an unknown tag does nothing.
                        _apiEvent.OnPresence(new PresenceEvent(_id, PresenceEventType.Delete, _presenceDict[presenceHash].Copy()));
                        _presenceDict.Remove(presenceHash);
                    }
                }
            }
        }

        /// <summary>
        /// Payload from the Mothership when Status has been created
        /// </summary>
        public void OnCreate(JToken status)
        {
            if (status == null || status.Type != JTokenType.Object) return;

            try
            {
                _timeUpdated = DateTime.Now;
                _firmwareVersion = (string)status["version"];
                _timeStarted = (DateTime)status["time_started"];

                JToken rfid_swr = status["rfid_swr"];
                // Each array element is the SWR of one antenna; antenna numbers are assigned by
                // position starting at 1.
                if (rfid_swr.Count() > 0)
                {   // Extracts values in an array and fills them into 'value' including the index in 'index'
                    uint antennaNo = 1; // start count at 1

                    lock (_rfidAntennaList)
                    {
                        // The first status fills the list; later statuses only update SWR values
                        // by antenna number or add missing antennas.
                        if (_rfidAntennaList.Count == 0)
                        {   // create new Antenna objects for spot
                            foreach (JToken value in rfid_swr)
                            {
                                uint swr = (uint)value;
                                _rfidAntennaList.Add(new RfidAntenna(antennaNo, swr));
                                antennaNo++;
                            }
                        }
                        else
                        {   // check for updates in new report rfid_swr, update Antenna objects
                            foreach (JToken value in rfid_swr)
                            {
                                uint swr = (uint)value;
                                IEnumerable<Antenna> query = _rfidAntennaList.Where(a => a.Number == antennaNo);
                                if (query.Count() == 1)
                                {   // Antenna with number = antennaNo is present in list, update the RFID specific value
                                    Antenna antenna = query.ElementAt(0);
                                    if (antenna.Type == AntennaType.RFID)
                                    {
                                        var rfidAntenna = (RfidAntenna)antenna;
                                        if (rfidAntenna.Swr != swr) rfidAntenna.Swr = swr;
                                    }
                                }
                                else if (query.Count() == 0)
                                {   // this should never happen since all spots will report all their antennastates the first time they become online
                                    if (antennaNo > 0)
                                    {
                                        _rfidAntennaList.Add(new RfidAntenna(antennaNo, swr));
                                    }
                                }
                                else
                                {   // this could potentially happen if the same antenna number is used by RFID, PMDA and 3GAN
                                    // This exception is not an ArgumentException, so it is not
                                    // caught below and leaves this method.
                                    throw new Exception(String.Format("Error: Multiple antennas sharing the same number: {0}.", antennaNo));
                                }

                                antennaNo++;
                            }
                        }
                    } // end lock
                }
            }
            catch (ArgumentException) { return; }
        }

        /// <summary>
        /// Payload from the Mothership when Status has been updated
        /// </summary>
        public void OnUpdate(JToken status)
        {
            if(status != null && status.Type == JTokenType.Object)
            {
                // A status with online false or missing does not refresh the timestamp, so the spot
                // will time out after 8 seconds.
                if ((bool?)status["online"] == true)
                {
                    _timeUpdated = DateTime.Now;
                }
            }
            else
            { // If online is interpreted as an empty string "", then it just means spot is online
                _timeUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// Payload from the Mothership when Config has been created/changed
        /// </summary>
        public void OnConfigCreate(JToken config)
        {
            if (config == null || config.Type != JTokenType.Object) return;

            try
            {
                _config.rfid_region = (uint)config["rfid_region"];
                _config.rfid_channel = (uint)config["rfid_channel"];

                _config.rfid_power_dbm = (uint)config["rfid_power_dbm"];
                _config.rfid_period_ms = (uint)config["rfid_period_ms"];
                _config.rfid_continues = (bool)config["rfid_continues"];

                // Q parameter
                _config.rfid_min_q = (uint)config["rfid_min_q"];
                _config.rfid_max_q = (uint)config["rfid_max_q"];
                // The key is optional; when missing, the previous code mode is kept.
                if (config["rfid_code_mode"] != null) { _config.rfid_code_mode = (uint)config["rfid_code_mode"]; } // no longer exists if using SenseControl unit

                // 3 level filter
                _config.rfid_hysteresis = (uint)config["rfid_hysteresis"];
                _config.rfid_near = (int)config["rfid_near"];
                _config.rfid_immediate = (int)config["rfid_immediate"];
                _config.rfid_max_window_size = (uint)config["rfid_max_window_size"];

                // 3 level filter
                _config.bt_hysteresis = (uint)config["bt_hysteresis"];
                _config.bt_near = (int)config["bt_near"];
                _config.bt_immediate = (int)config["bt_immediate"];
                _config.bt_max_window_size = (uint)config["bt_max_window_size"];

                _config.auto_hold_delay = (bool)config["auto_hold_delay"];
                _config.fixed_hold_delay_s = (uint)config["fixed_hold_delay_s"];
                _config.max_antenna_swr = (uint)config["max_antenna_swr"];

                _config.ant_presence = (bool)config["ant_presence"];
                _config.ant_report_ds = (uint)config["ant_report_ds"];
                _config.antenna_disable_mask = (uint)config["antenna_disable_mask"];
                _config.control_schema = config["control_schema"];
            }
            catch (ArgumentException) { }

            // Runs even if reading the config stopped partway, so antenna states follow whatever
            // mask and SWR limit were read.
            UpdateAntennaState();

            // Set initial Brain Sense states
            if (_config.control_schema != null)
            {
                SetBrainSensesInitialState();
            }

            // Any nonzero antenna report interval is forced back to 0 and sent back to the spot on
            // the next tick.
            if (_config.ant_report_ds > 0) { _config.ant_report_ds = 0; _configHasChanged = true; }
            // Receiving a config is what marks the spot as online and starts the alive timer.
            this.Online = true;
        }

        /// <summary>
        /// Handles when spot has not been updated via _aliveTimerInterval.
        /// </summary>
        private void _aliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer fires one second after each start and is restarted at the end of this
            // handler, so this check runs about once a second; a spot silent for more than 8
            // seconds is set offline, which also stops the timer and clears its presences, so the
            // early return must skip the restart.
            if (DateTime.Now - _timeUpdated > TimeSpan.FromSeconds(8))
            {   // Spot has not updated in a while (timed out)
                this.Online = false;
                return;
            }

            // Config changes made through the setters are batched here and reported at most once
            // per tick, so several setter calls within one second produce a single ConfigChanged
            // event carrying the whole config.
            if (_configHasChanged == true)
            {   // Spot config has changed by user
                // The flag is cleared before the event is raised so that a setter called from a
                // handler marks a new change for the next tick rather than being lost.
                _configHasChanged = false;
                SpotChangedEventArgs args = new SpotChangedEventArgs();
                args.SpotId = _id;
                args.type = SpotChangedEventArgs.Type.Config;
                args.Config = _config;
                OnSpotConfigChanged(args);
            }

            if (_brainSenseChanged == true)
            {   // Dynamic Spot config has changed by API
                _brainSenseChanged = false;

                SpotChangedEventArgs args = new SpotChangedEventArgs();
                args.SpotId = _id;
                args.type = SpotChangedEventArgs.Type.Senses;

                var senses = new Dictionary<string, int>();
                // Only senses flagged as changed are sent, and each flag is cleared as it is read,
                // so a sense value is reported once per change; if none remain, no event is
                // raised.
                foreach(var bs in _brainSenseList.Where(a => a.HasChanged == true))
                {
                    senses[bs.Key] = bs.Value;
                    bs.HasChanged = false;
                }

                if(senses.Count > 0) {
                    args.Config = senses;
                    OnSpotConfigChanged(args);
                }
            }

            // AutoReset is false, so the timer only runs again because of this call; returning
            // before it (as on timeout) leaves the timer stopped until the spot comes back online.
            _aliveTimer.Start();
        }

        /// <summary>
        /// To determine if an RFID antenna is connected or not.
        /// </summary>
        private void UpdateAntennaState()
        {
            lock (_rfidAntennaList)
            {
                // Handle Antenna inputs/outputs
                foreach (var antenna in _rfidAntennaList)
                {
                    if (antenna.Type == AntennaType.RFID)
                    {
                        // An antenna counts as connected while its SWR is at or below the
                        // configured maximum.
                        if (((RfidAntenna)antenna).Swr <= _config.max_antenna_swr)
                        {   // Antenna is considered connected
                            antenna.IsConnected = true;
                        }
                        else
                        {
                            antenna.IsConnected = false; // Antenna is considered disconnected
                        }
                    }
                }

                // Update antenna disable mask
                uint bitmask = 0x1;
                // The mask bit only advances for RFID antennas, so mask bits follow the order of
                // RFID antennas in the list, not their numbers.
                for (var i = 0; i < _rfidAntennaList.Count; i++)
                {
                    if (_rfidAntennaList.ElementAt(i).Type == AntennaType.RFID)
                    { // checks bit for antenna and sets disabled state to either true/false
                        if ((bitmask & _config.antenna_disable_mask) == bitmask)
                        { // antenna is disabled
                            _rfidAntennaList.ElementAt(i).IsEnabled = false;
                        }
                        else
                        { // antenna should be enabled
                            _rfidAntennaList.ElementAt(i).IsEnabled = true;
                        }
                        bitmask <<= 1;
                    }
                }
            }
        }

        /// <summary>
        /// Find BrainSense in config.control_schema, change value to number provided
        /// </summary>
        private void UpdateOrCreateBrainSense(string link, uint value)
        {
            var query = _brainSenseList.Where(a => a.Link == link);
            // An existing link has its value updated and is sent on the next tick as a sense
            // change.
            if( query.Count() == 1) // update existing value
            {
                query.ElementAt(0).Value = (int)value;
                _brainSenseChanged = true;
            } 
            else if(query.Count() == 0) // no similar value in Link
            { // uses a free brain sense slot to set your value on
                // A new link takes the first free sense and records it in the control schema,
                // which is sent as a config change; the value is then sent as a sense change.
                var query2 = _brainSenseList.Where(a => a.Link == string.Empty);
                if (query2.Count() > 0) // free found
                {
                    BrainSense freeBrainSense = query2.ElementAt(0);
                    freeBrainSense.Link = link; // mark it as used by this input, if ever not needed again, clear it

                    _config.control_schema.links[link]=freeBrainSense.Key; // save the best "match" from the control_schema combination input/output
                    _configHasChanged = true;
                    freeBrainSense.Value = (int)value;
                    _brainSenseChanged = true;
                } 
                else
                {
                    // Raised when all five senses are already linked to other inputs.
                    throw new Exception("All Sense&Control brain senses (1-5) are used. Update Sense&Control scheme manually or stop using argument: changeDynamically=true");
                }
            }
        }

        /// <summary>
        /// Iterates through config.control_schema and maps Links and BrainSenses from the API. Updates initial state in _brainSenseList
        /// </summary>
        private void SetBrainSensesInitialState()
        {
            // Generic approach, match each control scheme input/output combination to a Brain Sense API Value
            if (_config.control_schema.links == null)
            { // no links = original schema, return as there is no mapping to perform
                return;
            }

            // reset all mapping first
            var apiValues = ((IEnumerable<KeyValuePair<string, JToken>>)_config.control_schema.links).ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
            foreach (var brainSense in _brainSenseList.Where(a => a.Link != string.Empty))
            {
                brainSense.Link = "";
            }

            // map values
            foreach (var val in apiValues)
            {
                // Only values of the form "bs" plus one character are mapped, so "bs1" to "bs5"
                // match the five senses; other links are left unmapped.
                if (val.Value.StartsWith("bs") && val.Value.Length == 3)
                { // "bs1" max length 3 chars
                    String Link = val.Key;
                    String Key = val.Value;

                    var query = _brainSenseList.Where(a => a.Key == Key);
                    if (query.Count() == 1) // brain sense 'key' exists in control_scheme and api as well
                    {
                        var brainSense = query.ElementAt(0);
                        if (brainSense.Link != Link) // do not allow dupes into links list in control_scheme, link is already set
                        {
                            brainSense.Link = Link;
                        }
                    }
                    else if (query.Count() > 1)
                    {
                        throw new Exception(String.Format("Failed initializing brain senses: Sense&Control input Keys '{0}' cannot be linked to multiple instances. Only one is allowed.", Key));
                    }
                    else
                    {
                        // A key such as "bs7" matches no sense and stops the whole mapping with an
                        // exception.
                        throw new Exception(String.Format("Failed initializing brain senses: Match using Key '{0}' had no results", Key));
                    }
                }
            }
        }
    }
}
