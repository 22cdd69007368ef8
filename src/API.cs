using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SpotLib
{
    /// <summary>
    /// API is the single entry point. It owns the message queues, the background worker, one TCP
    /// transport and the Spot dictionary keyed by Spot ID. Every public getter and setter except
    /// IsInit throws InvalidOperationException until Init has run.
    /// </summary>
    public class API : IApiEventProducer
    {
        internal bool _runInServerMode = true;
        internal bool _isInit = false;
        internal int _port;
        internal string _serverAddress;
        internal SpotComTcpClient _spotComTcpClient;
        internal SpotComTcpServer _spotComTcpServer;
        internal ConcurrentQueue<SpotMessage> _receivedMessagesQueue;
        internal ConcurrentQueue<SpotMessage> _messagesQueue;
        internal ConcurrentDictionary<int, Spot> _spotDict;
        internal BackGroundWorkerThread _backgroundWorker;


        /// <summary>
        /// Constructor for the Api class. Spots will try to connect in server mode.
        /// This means the Api should be up and running before spots will try to connect.
        /// After spot has connected its config will be requested.
        /// </summary>
        /// <param name="listenerPort"> Listener port on which the spots should connect to. </param>
        public API(int listenerPort = 8080)
        {
            // The constructor only records settings; no thread or socket exists until Init. In
            // server mode, the port defaults to 8080.
            _isInit = false;
            _port = listenerPort;
            _runInServerMode = true;
        }

        /// <summary>
        /// Constructor for the Api class. Api will try to connect on a Spot that runs in server mode.
        /// After the connection has be set up the spots config will be requested.
        /// </summary>
        /// <param name="serverAddress"> ipv4 address in xxx.xxx.xxx.xxx format of the spot that works in server mode </param>
        /// <param name="serverPort"> port of the spot that works server mode. </param>
        public API(string serverAddress, int serverPort = 23)
        {
            // Client mode connects to a single address, with port 23 by default.
            _isInit = false;
            _port = serverPort;
            _serverAddress = serverAddress;
            _runInServerMode = false;
        }

        /// <summary>
        /// De-Constructor for the Api class. Stops background threads.
        /// </summary>
        ~API()
        {
            // The finalizer runs on the finalizer thread and reuses DeInit. If the API was never
            // initialized, it does nothing.
            DeInit();
        }

        /// <summary>
        /// Attach a handler to this event if you want to receive all Spot based events.
        /// </summary>
        public event EventHandler Spot;

        /// <summary>
        /// Attach a handler to this event if you want to receive all Presence based events.
        /// </summary>
        public event EventHandler Presence;

        /// <summary>
        /// Attach a handler to this event if you want to receive all Item based events.
        /// </summary>
        public event EventHandler Item;

        /// <summary>
        /// Attach a handler to this event if you want to receive Raw Hit responses
        /// </summary>
        public event EventHandler RawHit;

        /// <summary>
        /// This function should be called before working with this class. The function will
        /// initialize background threads responsible for communication etc.
        /// Throws an exception if called more than once.
        /// </summary>
        public void Init()
        {
            if (_isInit)
                throw new InvalidOperationException("API has already been initialized!");

            // The queues and the dictionary are created new on every Init, so a DeInit/Init cycle
            // starts with empty queues and no known Spots. They must exist before the worker and
            // transport are built, because both receive them by reference and share the same
            // instances.
            _receivedMessagesQueue = new ConcurrentQueue<SpotMessage>();
            _messagesQueue = new ConcurrentQueue<SpotMessage>();
            _spotDict = new ConcurrentDictionary<int, Spot>();
            // The worker gets this API as its IApiEventProducer, which is how Spot, Presence, Item
            // and RawHit events reach subscribers.
            _backgroundWorker = new BackGroundWorkerThread(this, ref _receivedMessagesQueue, ref _messagesQueue, ref _spotDict);
            // The worker is started before the transport, so a consumer is already running when
            // the first device connects and messages start arriving.
            _backgroundWorker.Start();

            // Server mode listens on _port for Spots that connect in. Client mode connects out to
            // _serverAddress:_port. The constructor that was used fixes which mode applies.
            try
            {
                if (_runInServerMode)
                {   
                    _spotComTcpServer = new SpotComTcpServer(ref _receivedMessagesQueue, ref _messagesQueue, _port);
                    _spotComTcpServer.Start();
                }
                else
                {
                    _spotComTcpClient = new SpotComTcpClient(ref _receivedMessagesQueue, ref _messagesQueue, _serverAddress, _port);
                    _spotComTcpClient.Start();
                }
            }
            catch
            {
                // The worker is stopped again, so a later Init does not leave it running beside
                // the next one.
                _backgroundWorker.RequestStop();
                throw;
            }

            // The flag is set only after everything has started. If any constructor or Start call
            // throws, the API stays uninitialized and every public method keeps throwing
            // InvalidOperationException.
            _isInit = true;
        }

        public void DeInit()
        {
            // Calling DeInit when the API is not initialized does nothing. This lets both the
            // finalizer and an explicit call run DeInit without failing the second time.
            if (_isInit)
            {
                // Stop threads gracefully with a timeout and then abort otherwise
                _backgroundWorker.RequestStop();
                // DeInit stops the worker that drains the queues before it stops the transport
                // that fills them. Each thread gets up to 1000 ms to finish on its own and is
                // aborted only if it is still alive after that, so a full DeInit can block the
                // caller for about three seconds at most.
                if (!_backgroundWorker.Join(1000))
                {
                     _backgroundWorker.Abort();
                }
                // Only one transport exists, chosen by the constructor, so the same flag that
                // picked it in Init picks which one to stop here. The other field stays null.
                if (_runInServerMode)
                {
                    _spotComTcpServer.RequestStop();
                    if (!_spotComTcpServer.Join(1000))
                    {
                        _spotComTcpServer.Abort();
                    }
                }
                else
                {
                    _spotComTcpClient.RequestStop();
                    if (!_spotComTcpClient.Join(1000))
                    {
                        _spotComTcpClient.Abort();
                    }
                }

                // Clearing the dictionary drops every tracked Spot and its cached settings.
                // _isInit is reset only after all threads are stopped, so a new Init cannot
                // overlap with threads that are still running.
                _spotDict.Clear();
                _isInit = false;
            }
        }

        /// <summary>
        /// Is the API already initialized and is it good to call other functions.
        /// </summary>
        /// <returns></returns>
        public bool IsInit
        {
            get { return _isInit; }
        }

        /// <summary>
        /// Number of Spots that are connected to the API.
        /// </summary>
        /// <returns> Number of connected Spots </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public int GetSpotCount()
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // This counts dictionary entries, online or not. Count() on ConcurrentDictionary works
            // on a snapshot and does not throw while other threads add or remove Spots.
            return _spotDict.Count();
        }

        /// <summary>
        /// List of all Spot IDs which are sorted ascending.
        /// </summary>
        /// <returns> List of Spot IDs </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public List<int> GetSpotIDs()
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The IDs are copied into a new list, so later changes to the dictionary do not affect
            // what the caller holds.
            var elementsOnlyKeys = new List<int>();
            // Enumerating a ConcurrentDictionary does not throw under concurrent modification, but
            // it may or may not include Spots that are added or removed during the loop.
            foreach (var element in _spotDict)
            {
                elementsOnlyKeys.Add(element.Key);
            }

            elementsOnlyKeys.Sort();
            return elementsOnlyKeys;
        }

        /// <summary>
        /// Check if a specific Spot is Connected to the Api.
        /// </summary>
        /// <param name="spotId"> ID of the Spot to check </param>
        /// <returns> True if Connected False if not </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool IsConnected(int spotId)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // A Spot can stay in the dictionary while offline, so this checks both that the entry
            // exists and that IsOnline is true. GetSpotCount and GetSpotIDs count offline entries
            // too.
            return _spotDict.ContainsKey(spotId) && _spotDict[spotId].IsOnline;
        }

        /// <summary>
        /// Enable or disable raw hit event publishing.
        /// </summary>
        /// <param name="spotId"> Spot ID of which the raw mode needs to be changed </param>
        /// <param name="newState"> Set to true to enable raw hit events, false to disable raw hit events </param>
        /// <returns> true if command was sent successfully, false otherwise.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRawHitEventsEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // Like the other setters, this returns true only after the value has been written
                // to the cached Spot object. An unknown spotId returns false without throwing.
                _spotDict[spotId].RawHitEventsEnabledState = newState;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the state of raw hit events. Are there published or not.
        /// </summary>
        /// <param name="spotId"> Spot ID of which the raw hit event publishing state should be checked </param>
        /// <param name="state"> True if raw hit events are published, false otherwise </param>
        /// <returns> true if raw mode retrieval was successful, false otherwise. </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRawHitEventsEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Every getter pre-sets its out value, so the out parameter is always assigned even
            // when the Spot is unknown and the method returns false.
            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].RawHitEventsEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get if the Spot is configured in DHCP mode.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which we need to know if the DHCP is enabled or not. </param>
        /// <param name="state"> True if DHCP is enabled. </param>
        /// <returns> True if DHCP Modes state is retrieved. False if no local data available. </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetDHCPEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // When the Spot is unknown, this getter reports true, while the other boolean getters
            // in this class report false. Callers should check the return value rather than the
            // out value.
            state = true;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].DhcpEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the currently used IP of the Spot. If DHCP is enabled then this local data will not be 
        /// updated from the actual Spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the IP Address needs to be retrieved from </param>
        /// <param name="ipAddress"> The currently configured IP address of the spot </param>
        /// <returns> True of IP Address could be retrieved, False otherwise. </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetIpAddress(int spotId, out string ipAddress)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // An unknown Spot yields an empty string together with false.
            ipAddress = "";
            if (_spotDict.ContainsKey(spotId))
            {
                ipAddress = _spotDict[spotId].IP;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the currently used Subnet of the Spot. If DHCP is enabled then this local data will not be 
        /// updated from the actual Spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Subnet address needs to be retrieved from </param>
        /// <param name="subnet"> The currently configured Subnet address of the spot </param>
        /// <returns> True of Subnet address could be retrieved, False otherwise. </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetIpSubnet(int spotId, out string subnet)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            subnet = "";
            if (_spotDict.ContainsKey(spotId))
            {
                subnet = _spotDict[spotId].IpSubnet;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the currently used Gateway of the Spot. If DHCP is enabled then this local data will not be 
        /// updated from the actual Spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Gateway needs to be retrieved from </param>
        /// <param name="gateway"> The currently configured Gateway address of the spot </param>
        /// <returns> True of Gateway address retrieved, False otherwise.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetGateway(int spotId, out string gateway)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            gateway = "";
            if (_spotDict.ContainsKey(spotId))
            {
                gateway = _spotDict[spotId].Gateway;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the currently used Primary DNS of the Spot. If DHCP is enabled then this local data will not be 
        /// updated from the actual Spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Primary DNS address needs to be retrieved from </param>
        /// <param name="dnsAddress"> The currently configured Primary DNS address of the spot </param>
        /// <returns> True of Primary DNS address retrieved, False otherwise.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetPrimaryDNS(int spotId, out string dnsAddress)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            dnsAddress = "";
            if (_spotDict.ContainsKey(spotId))
            {
                dnsAddress = _spotDict[spotId].DnsPrimary;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Get the currently used SecondaryDNS of the Spot. If DHCP is enabled then this local data will not be 
        /// updated from the actual Spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Secondary DNS address needs to be retrieved from </param>
        /// <param name="dnsAddress"> The currently configured Secondary DNS address of the spot </param>
        /// <returns> True of Secondary DNS address retrieved, False otherwise.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetSecondaryDNS(int spotId, out string dnsAddress)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            dnsAddress = "";
            if (_spotDict.ContainsKey(spotId))
            {
                dnsAddress = _spotDict[spotId].DnsSecondary;
                return true;
            }
            return false;
        }

        internal bool ValidateIPv4(string ipString)
        {
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            if (ipString.Length < 7)
            {
                return false;
            }

            string[] splitValues = ipString.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;
            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }

        /// <summary>
        /// Change the currently used IP Settings of the Spot. This change will result in the 
        /// Spot disconnecting from the server and reconnecting. It will take some time
        /// until the Spot reappears back online.
        /// </summary>
        /// <param name="spotId"> Spot ID on which the IP Settings need to be changed </param>
        /// <param name="useDHCP"> True or False depending if Spot needs to use DHCP or Static IP settings </param>
        /// <param name="ip"> IPv4 Address string in format xxx.xxx.xxx.xxx. Unused if DHCP is enabled.</param>
        /// <param name="subnet"> Subnet in decimal ipv4 format xxx.xxx.xxx.xxx. Unused if DHCP is enabled </param>
        /// <param name="gateway"> Gateway in decimal ipv4 format xxx.xxx.xxx.xxx. Unused if DHCP is enabled </param>
        /// <param name="dnsPrimary"> DNS server in decimal ipv4 format xxx.xxx.xxx.xxx. Unused if DHCP is enabled </param>
        /// <param name="dnsSecondary"> DNS server in decimal ipv4 format xxx.xxx.xxx.xxx. Unused if DHCP is enabled </param>
        /// <returns> True if IP Settings are changed. False if no local data available</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if any of the addresses are not propperly formatted or are unusable.
        /// </exception>
        public bool ChangeIpSettings(int spotId, bool useDHCP, string ip = "", string subnet = "", string gateway = "", string dnsPrimary = "", string dnsSecondary = "")
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Addresses are validated only for static configuration. With DHCP, the strings go to
            // the Spot unchecked, including the empty defaults.
            if (!useDHCP)
            {
                // All five addresses are validated before the Spot lookup. A malformed argument
                // throws ArgumentOutOfRangeException even when spotId is unknown, and it names the
                // first failing parameter.
                if (!ValidateIPv4(ip))
                {
                    throw new ArgumentOutOfRangeException("ip", String.Format("Incorrect ipv4 address, value={0}", ip));
                }
                if (!ValidateIPv4(subnet))
                {
                    throw new ArgumentOutOfRangeException("subnet", String.Format("Incorrect ipv4 address, value={0}", subnet));
                }
                if (!ValidateIPv4(gateway))
                {
                    throw new ArgumentOutOfRangeException("gateway", String.Format("Incorrect ipv4 address, value={0}", gateway));
                }
                if (!ValidateIPv4(dnsPrimary))
                {
                    throw new ArgumentOutOfRangeException("dnsPrimary", String.Format("Incorrect ipv4 address, value={0}", dnsPrimary));
                }
                if (!ValidateIPv4(dnsSecondary))
                {
                    throw new ArgumentOutOfRangeException("dnsSecondary", String.Format("Incorrect ipv4 address, value={0}", dnsSecondary));
                }
            }

            if (_spotDict.ContainsKey(spotId))
            {
                // For a known Spot, the return value comes from Spot.SetIpSettings rather than
                // being a fixed true.
                return _spotDict[spotId].SetIpSettings(useDHCP, ip, subnet, gateway, dnsPrimary, dnsSecondary);
            }
            return false;
        }

        /// <summary>
        /// Get the firmware version number currently installed on the particular Spot device.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot from which the firmware version should be retrieved from</param>
        /// <param name="version"> Version in String format of the particular Spot </param>
        /// <returns> True of firmware version retrieved, False otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetFirmwareVersion(int spotId, out string version)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            version = "";
            if (_spotDict.ContainsKey(spotId))
            {
                version = _spotDict[spotId].FirmwareVersion;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enable or disable firmware auto upgrade functionality. If set to enabled Spot will
        /// regularly check for firmware updates and automatically change the firmware to newer
        /// version if such are available. After firmware upgrade the Spot will disconnect from
        /// the server and reconnect again after reboot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the firmware upgrade function is controlled</param>
        /// <param name="newState"> True for automatic firmware updates </param>
        /// <param name="intervalSec"> Interval in seconds. Allowed range is 60 - 172800 </param>
        /// <returns> True of command called without errors. False otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when specified time interval is not allowed.
        /// </exception>
        public bool SetFirmwareUpdateEnabledState(int spotId, bool newState, uint intervalSec = 900)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The accepted range is 60 s to 172800 s, both inclusive; 172800 = 48 × 3600, which is
            // 48 hours. The default of 900 s is 15 minutes. The range check runs before the Spot
            // lookup.
            if (intervalSec < 60 || intervalSec > 172800)
            {
                throw new ArgumentOutOfRangeException("threshold", String.Format("Value {0} is out of range. Allowed: 60 sec >= time >= 48 hours", intervalSec));
            }

            if (_spotDict.ContainsKey(spotId))
            {
                // The enabled state and the interval are written as two separate property
                // assignments, state first and then interval.
                _spotDict[spotId].FirmwareUpdateEnabledState = newState;
                _spotDict[spotId].FirmwareUpdateInterval = intervalSec;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the firmware auto upgrade functionality state. Is it enabled or not.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the firmware upgrade function state should be checked</param>
        /// <param name="state"> True is enabled. False otherwise </param>
        /// <param name="intervalSec"> The interval in seconds from 60 to 172800 </param>
        /// <returns> True of command called without errors. False otherwise</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetFirmwareUpdateEnabledState(int spotId, out bool state, out uint intervalSec)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            // 900 matches the default interval of SetFirmwareUpdateEnabledState, so an unknown
            // Spot reports that default together with state false.
            intervalSec = 900;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].FirmwareUpdateEnabledState;
                intervalSec = _spotDict[spotId].FirmwareUpdateInterval;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enable or disable Bluetooth Activity Monitoring on the Spot device.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the bluetooth module should be enabled or disabled. </param>
        /// <param name="newState"> True if Enable </param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetBluetoothEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].BluetoothEnabledState = newState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Is Bluetooth module enabled for the spot or not.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the bluetooth module state to be checked </param>
        /// <param name="state"> True if Enabled False otherwise </param>
        /// <returns> True if local data is available to conclude on the state False otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetBluetoothEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].BluetoothEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the Bluetooth Activity Monitor threshold (in dBms) for the specified spot.
        /// Functionality will be effective after the command is called but will not update the real device if its not connected.
        /// The Bluetooth threshold defines the device significance in dBms so that API
        /// will report on Bluetooth devices only if the devices reach certain threshold on
        /// the Spot. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the BT Threshold needs to be set </param>
        /// <param name="threshold"> Activation threshold value in dBm </param>
        /// <returns> True of set completed, false otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the range  -900 - -300. 
        /// </exception>
        public bool SetBluetoothFilterThreshold(int spotId, int threshold)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The accepted range is -900..-300 inclusive, so -300 is the upper bound and -900 the
            // lower one. The check runs before the Spot lookup, so a bad value throws even for an
            // unknown spotId.
            if (threshold < -900 || threshold > -300)
            {
                throw new ArgumentOutOfRangeException("threshold", String.Format("Value {0} is out of range. Allowed: -300 >= threshold >= -900", threshold));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].BluetoothThreshold = threshold;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the Bluetooth Activity Monitor threshold (in dBms) for the specified spot.
        /// The Bluetooth threshold defines the device significance in dBms so that API
        /// will report on Bluetooth devices only if the devices reach certain threshold on
        /// the Spot. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the BT Threshold should be retrieved from </param>
        /// <param name="threshold"> Activation threshold value in dBm </param>
        /// <returns> True of local data has the value retrieved, false otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetBluetoothFilterThreshold(int spotId, out int threshold)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            threshold = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                threshold = _spotDict[spotId].BluetoothThreshold;
                return true;
            }
            return false;
        }

        /// <summary>
        /// This functions serves for raising the reliability of the physical RFID to BT presence calculation.
        /// Since activating Bluetooth support on the device can have negative reflections on the RFID Tag reliability 
        /// (it has been reported that in certain circumstances the Tag gets stuck buried under a big pile foils for extended period of time)
        /// it is possible to activate the RFID Inventory mode in this case which doesn't participate the Tag to enter sleep mode.
        /// So, it's highly possible that the Tag will be read because it is in full readable state.
        /// RFID Inventory Mode doesn't have significant impact power consumption wise on the devices.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID Inventory Enabled State needs to be set </param>
        /// <param name="newState"> True might improve the reliability of Presences being increased by the BT </param>
        /// <returns> True of local data is available. False if no suh local data available </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRfidEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidEnabledState = newState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if the RFID module is enabled on the device.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot </param>
        /// <param name="state"> True if the RFID is enabled False otherwise </param>
        /// <returns> True if local data is available. False if no suh local data available </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].RfidEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// This functions serves for raising the reliability of the physical RFID to BT presence calculation.
        /// Since activating Bluetooth support on the device can have negative reflections on the RFID Tag reliability 
        /// (it has been reported that in certain circumstances the Tag gets stuck buried under a big pile foils for extended period of time)
        /// it is possible to activate the RFID Inventory mode in this case which doesn't participate the Tag to enter sleep mode.
        /// So, it's highly possible that the Tag will be read because it is in full readable state.
        /// RFID Inventory Mode doesn't have significant impact power consumption wise on the devices.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID Inventory Enabled State needs to be set </param>
        /// <param name="newState"> True if one to enabled inventory mode </param>
        /// <returns> True if local data is available. False if no suh local data available </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRfidInventoryEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidInventoryEnabledState = newState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get if the inventory mode for reliability is enabled for RFID.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot </param>
        /// <param name="state"> True if the RFID is enabled False otherwise </param>
        /// <returns> True if local data is available. False if no suh local data available </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidInventoryEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].RfidInventoryEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the RFID Receiver Sensitivity threshold (in dBms) for the specified spot.
        /// Functionality will be effective after the command is called but will not update the real device 
        /// if its not connected. The RFID threshold defines the device significance in dBms so that 
        /// API will report on RFID Tags only if the devices reach certain threshold on the Spot. 
        /// If no Spot can be found, the function returns false.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the BT Threshold needs to be set </param>
        /// <param name="threshold"> Activation threshold value in dBm </param>
        /// <returns> True of set completed, false otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the range  -900 - -300. 
        /// </exception>
        public bool SetRfidFilterThreshold(int spotId, int threshold)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // This is the same -900..-300 inclusive range and check order as the Bluetooth
            // threshold.
            if (threshold < -900 || threshold > -300)
            {
                throw new ArgumentOutOfRangeException("threshold", String.Format("Value {0} is out of range. Allowed: -300 >= threshold >= -900", threshold));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidThreshold = threshold;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the RFID Receiver Sensitivity threshold (in dBms) for the specified spot.
        /// If no data is available the function returns false.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the BT Threshold needs to be set </param>
        /// <param name="threshold"> Activation threshold value in dBm </param>
        /// <returns> True of local data has the value retrieved, false otherwise </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidFilterThreshold(int spotId, out int threshold)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            threshold = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                threshold = _spotDict[spotId].RfidThreshold;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Enables and disables the period activity mode of RFID controller. The Period controls how frequently in ms RFID controller reads tags in the area.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID Period mode needs to be changed </param>
        /// <param name="newState"> True to enable continues scan mode. False to disable period mode. </param>
        /// <returns> True of local data available and the Spot object was properly found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRfidContinuesEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidContinuesEnabledState = newState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the state of RFID period mode.
        /// </summary>
        /// <param name="spotId">spotId Spot ID of the Spot of which the RFID Period state should be retrieved</param>
        /// <param name="state">True or False according to period mode state</param>
        /// <returns> True of local data available and the Spot object was properly found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidContinuesEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].RfidContinuesEnabledState;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the RFID control period value. Works in the range of 50-3000 ms.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID period settings needs to be changed </param>
        /// <param name="timeMs"> Milliseconds how ofter Spot will scan for RFID Tags. Testing resulted in a value of sweet spot telling that
        /// anything around 100 ms is the best value. YMMV depends on the use case.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the range  50 - 3000. 
        /// </exception>
        public bool SetRfidPeriodMs(int spotId, uint timeMs)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The period is in milliseconds, 50..3000 inclusive, so the slowest setting scans
            // every 3 seconds.
            if (timeMs < 50 || timeMs > 3000)
            {
                throw new ArgumentOutOfRangeException("TimeMs", String.Format("Value {0} is out of range. Allowed: 50-3000.", timeMs));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidPeriodMs = timeMs;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the RFID control period value. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID period value needs to be retrieved from</param>
        /// <param name="timeMs"> Returned Milliseconds how ofter Spot will scan for RFID Tags.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidPeriodMs(int spotId, out uint timeMs)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            timeMs = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                timeMs = _spotDict[spotId].RfidPeriodMs;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the RFID control power value. Works in the range of 5-30 dBm. 
        /// That does not mean that you should set it to 30 dBm, because it is useless
        /// and power consumption in this mode could be higher. The possible values depends
        /// if the Spot module has more powerful amplifiers (Spots version v2.3 and higher)
        /// compared to Spot versions (up to v2.2 included).
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID power settings needs to be changed </param>
        /// <param name="power"> The range should be in default power specification. </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the power value given is out of the valid range. 
        /// </exception>
        public bool SetRfidPower(int spotId, uint power)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Power must be 5..30 inclusive. The check runs before the Spot lookup.
            if (power < 5 || power > 30)
            {
                throw new ArgumentOutOfRangeException("Rfid Power", String.Format("Value {0} is out of range. Allowed: 5-30.", power));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidPower = power;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the RFID control power value.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID power value needs to be retrieved from</param>
        /// <param name="power"> Returned power</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidPower(int spotId, out uint power)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            power = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                power = _spotDict[spotId].RfidPower;
                return true;
            }
            return false;
        }
public bool SetRfidRegion(int spotId, RfidRegionType region)
{
    if (!_isInit) throw new InvalidOperationException("API should be initialized before using!");
    // The region is not validated here; any RfidRegionType value is handed to the Spot.
    if (_spotDict.ContainsKey(spotId))
    {
        _spotDict[spotId].RfidRegion = region;
        return true;
    }
    return false;
}
 
public bool GetRfidRegion(int spotId, out RfidRegionType region)
{
    if (!_isInit) throw new InvalidOperationException("API should be initialized before using!");
    // Unknown is what the caller gets for an unrecognized spotId; the return value tells the two
    // cases apart.
    region = RfidRegionType.Unknown;
    if (_spotDict.ContainsKey(spotId))
    {
        region = _spotDict[spotId].RfidRegion;
        return true;
    }
    return false;
}
        /// <summary>
        /// Sets the RFID minimal supported value for the inventory protocol value. This parameter works in range 0-13.
        /// 0 value means automatic processing.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the min Q value needs to be changed </param>
        /// <param name="qvalue"> Q protocol value to be set</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>

        public bool SetRfidMinQ(int spotId, uint qvalue)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The 0..13 range check runs before the Spot lookup, so an out-of-range value throws
            // even for an unknown spotId. The ordering check against MaxQ needs the Spot, so it
            // runs only for a known Spot.
            if (qvalue > 13)
            {
                throw new ArgumentOutOfRangeException("qvalue", String.Format("Value {0} is out of range. Allowed: 0-13.", qvalue));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                // MinQ may not exceed the MaxQ currently cached for the Spot. To move a range
                // upward, set the maximum first: going from 2..4 to 6..8 needs SetRfidMaxQ(8)
                // before SetRfidMinQ(6). Setting min to 6 first throws, because 6 is greater than
                // 4.
                if (_spotDict[spotId].RfidMaxQ < qvalue)
                {
                    throw new ArgumentOutOfRangeException("qvalue", String.Format("Value {0} is higher than RfidMaxQ", qvalue));
                }
                _spotDict[spotId].RfidMinQ = qvalue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the RFID minimal supported value for the inventory protocol value. This parameter works in range 0-13.
        /// 0 value means automatic processing.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the min Q value needs to be retrieved from </param>
        /// <param name="qvalue"> Q protocol value returned </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidMinQ(int spotId, out uint qvalue)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            qvalue = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                qvalue = _spotDict[spotId].RfidMinQ;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the RFID maximal supported value for the inventory protocol value. 
        /// This parameter works in range 0-13. 0 value means automatic processing.
        /// </summary>
        /// <param name="spotId">Spot ID of the Spot of which the Max Q value needs to be set</param>
        /// <param name="qvalue"> Q protocol value to be set</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetRfidMaxQ(int spotId, uint qvalue)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (qvalue > 13)
            {
                throw new ArgumentOutOfRangeException("qvalue", String.Format("Value {0} is out of range. Allowed: 0-13.", qvalue));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                // This mirrors the check in SetRfidMinQ: MaxQ may not drop below the cached MinQ.
                // To move a range downward, set the minimum first: going from 6..8 to 2..4 needs
                // SetRfidMinQ(2) before SetRfidMaxQ(4).
                if (_spotDict[spotId].RfidMinQ > qvalue)
                {
                    throw new ArgumentOutOfRangeException("qvalue", String.Format("Value {0} is lower than RfidMinQ", qvalue));
                }
                _spotDict[spotId].RfidMaxQ = qvalue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the RFID maximal supported value for the inventory protocol value. This parameter works in range 0-13.
        /// 0 value means automatic processing.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the max Q value needs to be retrieved from </param>
        /// <param name="qvalue"> Q protocol value returned </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidMaxQ(int spotId, out uint qvalue)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            qvalue = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                qvalue = _spotDict[spotId].RfidMaxQ;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Configure RFID to operate at a certain channel.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID channel needs to be set</param>
        /// <param name="channel"> Values 1-4 selects three RFID specific channels and 4 Means
        /// all channels will be scanned.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetRfidChannel(int spotId, uint channel)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Channel 0 is rejected, and 1..4 are accepted. Unsigned input means negative values
            // cannot arrive here.
            if (channel == 0 || channel > 4)
            {
                throw new ArgumentOutOfRangeException("channel", String.Format("Value {0} is out of range. Allowed: 1-4.", channel));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidChannel = channel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets configured RFID channel on which RFID is processing data.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID channel needs to be retrieved</param>
        /// <param name="channel"> Returned channel value 1-4. Value 1-3 indicate three RFID specific processing channels
        /// while value 4 indicates all channels: 1,2,3.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidChannel(int spotId, out uint channel)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            channel = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                channel = _spotDict[spotId].RfidChannel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Configures the size of the window in which the filtering algorithm buffers the measurements. 
        /// It operates over buffers with frequency 100ms and the typical values for the filters windows 
        /// are 1 - 10 (equivalently 0.1 sec - 1 sec).
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Filter window needs to be configured</param>
        /// <param name="type"> The type of the device for which the window parameter is configured.</param>
        /// <param name="windowSize"> The Filter window size value between 1 - 100</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetFilterWindowSize(int spotId, TechnologyType type, uint windowSize)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");
            // Window size is 1..100. At one buffer per 100 ms, per the summary above, 10 equals 1
            // s and 100 equals 10 s.
            if (windowSize == 0 || windowSize > 100)
            {
                throw new ArgumentOutOfRangeException("windowSize", String.Format("Value {0} is out of range. Allowed: 1-100.", windowSize));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                // The window size is stored per TechnologyType, so RFID and Bluetooth keep
                // independent values.
                _spotDict[spotId].SetFilterWindowSize(type, windowSize);
                return true;

            }
            return false;
        }
        /// <summary>
        /// Gets the configured size of the window in which the filtering algorithm buffers the measurements. 
        /// It operates over buffers with frequency 100ms and the typical values for the filters windows 
        /// are 1 - 10 (equivalently 0.1 sec - 1 sec).
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot for which the Filter window needs to be configured</param>
        /// <param name="type"> The type of the device for which the window parameter is configured.</param>
        /// <param name="windowSize"> The Filter window size value returned.</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetFilterWindowSize(int spotId, TechnologyType type, out uint windowSize)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            windowSize = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                // An unknown Spot leaves windowSize at 0, a value the setter never accepts. The
                // same applies to hysteresis and proximity, whose unknown-Spot defaults of 0 are
                // also outside or at the edge of their setter ranges.
                windowSize = _spotDict[spotId].GetFilterWindowSize(type);
                return true;

            }
            return false;
        }
        /// <summary>
        /// Configures hysteresis level of the filter designed for different types of devices. 
        /// The idea here is to prevent on/off status toggling of the device when it is near of the sensitivity threshold.
        /// The values are 0 for no hysteresis and 100 for maximal hysteresis level.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the hysteresis needs to be set</param>
        /// <param name="type"> The type of the device for which the hysteresis parameter is configured.</param>
        /// <param name="hysteresisdBm"> Level of the hysteresis 0-100 in dBm </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetFilterHysteresis(int spotId, TechnologyType type, uint hysteresisdBm)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Hysteresis is 0..100 inclusive. The unsigned type already rules out negatives, so
            // only the upper bound is checked.
            if (hysteresisdBm > 100)
            {
                throw new ArgumentOutOfRangeException("hysteresisdBm", String.Format("Value {0} is out of range. Allowed: 0-100.", hysteresisdBm));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].SetFilterHysteresis(type, hysteresisdBm);
                return true;

            }
            return false;
        }
        /// <summary>
        /// Gets configured hysteresis level of the filter designed for different types of devices. 
        /// The idea here is to prevent on/off status toggling of the device when it is near of the sensitivity threshold.
        /// The values are 0 for no hysteresis and 100 for maximal hysteresis level.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the hysteresis needs to be retrieved</param>
        /// <param name="type"> The type of the device for which the hysteresis parameter is configured.</param>
        /// <param name="hysteresisdBm"> Level of the hysteresis returned</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetFilterHysteresis(int spotId, TechnologyType type, out uint hysteresisdBm)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            hysteresisdBm = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                hysteresisdBm = _spotDict[spotId].GetFilterHysteresis(type);
                return true;

            }
            return false;
        }

        /// <summary>
        /// Configure the proximity levels on the device. The levels can be fully controlled and any number of levels can be defined. 
        /// The library will dynamically construct the proximity levels according to the configuration.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the proximity level needs to be set</param>
        /// <param name="ttype"> Technology type of the proximity sensor</param>
        /// <param name="ptype"> The proximity type specifies the type of the event - Immediate, Near, Far. 
        ///     This parameter is not used within the library, it becomes useful when the event messages 
        ///     are received by api client - spot server</param>
        /// <param name="leveldBm"> Value in dBm (from -300 to -800) of the proximity level specified in other arguments</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetProximityLevel(int spotId, TechnologyType ttype, ProximityType ptype, int leveldBm)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The proximity levels accept -800..-300 inclusive, which is narrower at the low end
            // than the -900 lower limit on the filter thresholds.
            if (leveldBm < -800 || leveldBm > -300)
            {
                throw new ArgumentOutOfRangeException("leveldBm", String.Format("Value {0} is out of range. Allowed: (-300) - (-800).", leveldBm));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                // ptype is passed through to Spot as given; this method does not interpret it.
                _spotDict[spotId].SetProximityLevel(ttype, ptype, leveldBm);
                return true;

            }
            return false;
        }

        /// <summary>
        /// Gets the RFID code mode and data of the RFID Tag. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the RFID code mode needs to be retrieved </param>
        /// <param name="mode"> Select out Mode </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidCodeMode(int spotId, out RfidCodeMode mode)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // CodeIsEPC is only the out value reported for an unknown Spot; it does not change any
            // Spot's mode.
            mode = RfidCodeMode.CodeIsEPC;
            if (_spotDict.ContainsKey(spotId))
            {
                mode = _spotDict[spotId].RfidCodeMode;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Sets the RFID code mode and data of the RFID Tag. 
        /// As of version v1.4.0 of the Library some members of the Presence class diverges in their meaning based on the Set code mode.
        /// The general idea is that the Presence member name corresponds the value it holds, so that in different RFID modes properties like
        /// Code,Vendor, Model, Serial and UPC hold different information. See the comment in the Presence class for details. Note that
        /// variations most probable still exist in the different Item tags types.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot for which the code mode will be set</param>
        /// <param name="mode">
        /// Select out Mode including: CodeIsGtinQrc, CodeIsSerialQrc, CodeIsEPC, CodeIsEM
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRfidCodeMode(int spotId, RfidCodeMode mode)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // Changing the code mode changes what the Code, Vendor, Model, Serial and UPC
                // members of later Presences hold, per the summary above.
                _spotDict[spotId].RfidCodeMode = mode;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Gets the configured proximity level for the given technology and proximity type.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the proximity level needs to be retrieved</param>
        /// <param name="ttype"> Technology type of the proximity sensor</param>
        /// <param name="ptype">
        /// The proximity type specifies the type of the event - Immediate, Near, Far. 
        ///     This parameter is not used within the library, it becomes useful when the event messages 
        ///     are received by api client - spot server
        /// </param>
        /// <param name="leveldBm"> Value in dBm (from -300 to -800) of the proximity level specified in other arguments</param>
        /// <returns>  True of the local data is available and object was found . Otherwise returns False.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetProximityLevel(int spotId, TechnologyType ttype, ProximityType ptype, out int leveldBm)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            leveldBm = 0;
            if (_spotDict.ContainsKey(spotId))
            {
                leveldBm = _spotDict[spotId].GetProximityLevel(ttype, ptype);
                return true;

            }
            return false;
        }
        /// <summary>
        /// Specifies the time that a Presence object is kept within the library before being removed. 
        /// The presence objects are removed when their hold timer falls to zero and no updates on the corresponding tag are received. 
        /// In the timeout state some events might be produced depending on the settings. 
        /// AutoHoldTimeEnabled property will automatically set the hold time of the presence objects 
        /// to suit best the proximity calculation by empirically using the known data.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the hold time needs to be set</param>
        /// <param name="timeSec"> Time in seconds as unsigned integer</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetHoldTime(int spotId, uint timeSec)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Hold time must be 1..3600 s inclusive; 3600 s is one hour. Zero is rejected.
            if (timeSec == 0 || timeSec > 3600)
            {
                throw new ArgumentOutOfRangeException("TimeSec", String.Format("Value {0} is out of range. Allowed: 1-3600.", timeSec));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].HoldTime = timeSec;
                return true;

            }
            return false;
        }
        /// <summary>
        /// AutoHoldTimeEnabled property will automatically set the hold time of the presence objects 
        /// to suit best the proximity calculation by empirically using the known data.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Auto hold time enables</param>
        /// <param name="newState"
        /// > True if the system should automatically adjust the hold time</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetHoldTimeAutomaticEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // The automatic flag and the HoldTime value are stored separately. GetHoldTime
                // returns both together.
                _spotDict[spotId].AutoHoldTimeEnabledState = newState;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Specifies the time that a Presence object is kept within the library before being removed. 
        /// The presence objects are removed when their hold timer falls to zero and no updates on the corresponding tag are received. 
        /// In the timeout state some events might be produced depending on the settings. 
        /// AutoHoldTimeEnabled property will automatically set the hold time of the presence objects 
        /// to suit best the proximity calculation by empirically using the known data.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the hold time needs to be set</param>
        /// <param name="timeSec">Time in seconds as unsigned integer</param>
        /// <param name="autoEnabledState"> True if the system should automatically adjust the hold time </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetHoldTime(int spotId, out uint timeSec, out bool autoEnabledState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            timeSec = 0;
            autoEnabledState = false;
            if (_spotDict.ContainsKey(spotId))
            {
                timeSec = _spotDict[spotId].HoldTime;
                autoEnabledState = _spotDict[spotId].AutoHoldTimeEnabledState;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Configure the maximal allowed antenna "SWR". 
        /// This property sets threshold value over which the RFID algorithm will assume antenna is invalid which will result in RFID 
        /// controller going into error which will cause it to reset after 60sec. 
        /// The threshold value is integer number and its value is 10 times higher than the real value (i.e.e 
        /// if you set it to 100 the corresponding antenna measure "SWR" is 10).
        /// When not connected, spot try to automatically detects the Maximal SWR.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Max SWR to be set</param>
        /// <param name="maxSwr"> Value as integer. </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetAntennaMaxSWR(int spotId, uint maxSwr)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // The value is ten times the SWR it represents, per the summary above: 4000 stands for
            // an SWR of 400 and 100 for 10. Zero is accepted.
            if (maxSwr > 4000)
            {
                throw new ArgumentOutOfRangeException("MaxSwr", String.Format("Value {0} is out of range. Allowed: 0-4000.", maxSwr));
            }
            if (_spotDict.ContainsKey(spotId))
            {
                _spotDict[spotId].RfidMaxAntennaSWR = maxSwr;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Get the configured Max Swr value set for the spot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the Max SWR needs to be retreivede</param>
        /// <param name="maxSwr"> Value as integer.</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetAntennaMaxSWR(int spotId, out uint maxSwr)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // An unknown Spot reports 65535 here, not 0, so callers must check the return value
            // before using maxSwr.
            maxSwr = 65535;
            if (_spotDict.ContainsKey(spotId))
            {
                maxSwr = _spotDict[spotId].RfidMaxAntennaSWR;
                return true;

            }
            return false;
        }

        /// <summary>
        /// Get the list of the supported antennas by the device and their parameters. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the list of Antennas to be retrieved</param>
        /// <param name="antennas"> List of antennas</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidAntennaList(int spotId, out List<Antenna> antennas)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // antennas is null, not an empty list, when the Spot is unknown.
            antennas = null;
            if (_spotDict.ContainsKey(spotId))
            {
                antennas = _spotDict[spotId].GetRfidAntennaList();
                return true;

            }
            return false;
        }

        /// <summary>
        /// Enable state for the antenna presences. By default the value is disabled. When set to true, 
        /// the library will publish the antennas presences. The antenna presences have constant "code" = 0.
        /// If this property is enabled is strongly recommended to increase the MaxPresencesPerSpot.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which the antenna presence state needs to be </param>
        /// <param name="newState"> True to enable  </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetAntennaPresencesEnabledState(int spotId, bool newState)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // Antenna presences use code 0, per the summary above, so they share one code
                // value across antennas.
                _spotDict[spotId].AntennaPresenceEnabledState = newState;
                return true;

            }
            return false;
        }
        /// <summary>
        /// Returns true of the antenna presence is enabled. The default value is that it is off.
        /// </summary>
        /// <param name="spotId">Spot ID of the Spot of which the antenna presence state needs to be retrieved</param>
        /// <param name="state"> True of Enable State of the AEL initiated Presences was enabled. False otherwise</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetAntennaPresencesEnabledState(int spotId, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                state = _spotDict[spotId].AntennaPresenceEnabledState;
                return true;

            }
            return false;
        }

        /// <summary>
        /// Enable or disable the specific RFID antenna number on the device. 
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which to modify the antenna's state</param>
        /// <param name="number"> The antenna number to modify. Should be in the range [1..25] </param>
        /// <param name="newState"> A value specifying if the antenna has to be enabled/disabled </param>
        /// <param name="changeDynamically">
        /// A boolean value specifying how to changed the antenna. 
        /// If true the antenna enable/disable state is written only in the RAM memory of the device and when the device is restarted 
        /// the values stored in the flash memory will be restored. 
        /// If false the antenna disabled state is written also in the flash memory.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the value given is out of the valid range.
        /// </exception>
        public bool SetRfidAntennaEnabledState(int spotId, uint number, bool newState, bool changeDynamically = false)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // Antenna numbers are 1..25 inclusive. An out-of-range number throws regardless of the
            // spotId. An in-range number for an unknown Spot returns false.
            if (number > 0 && number < 26)
            {
                if (_spotDict.ContainsKey(spotId))
                {
                    // For a known Spot, the result comes from Spot.SetRfidAntennaEnabledState and
                    // can itself be false.
                    return _spotDict[spotId].SetRfidAntennaEnabledState(number, newState, changeDynamically);
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("number", String.Format("Value {0} is out of range. Allowed: 1-25", number));
            }
            return false;
        }

        /// <summary>
        /// Get if the specified antenna is configured as enabled. If the antenna was disabled with API SetRfidAntennaEnabled property 
        /// the state will not take effect until device is rebooted.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which to extract the antenna's state</param>
        /// <param name="number"> The antenna number to modify. Should be in the range [1..25] </param>
        /// <param name="state"> A value specifying if the last configuration of the antenna is enabled/disabled</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidAntennaEnabledState(int spotId, uint number, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                // The state is reported only when exactly one antenna in the Spot's list has this
                // number. No match, or more than one, returns false with state false. No 1..25
                // range check is made here, so any other number simply finds no match.
                var antennas = _spotDict[spotId].GetRfidAntennaList().Where(a => a.Number == number);
                if (antennas.Count() == 1)
                {
                    state = antennas.ElementAt(0).IsEnabled;
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Enable or disable any of the antennas in the bitmask, by default all antenna are enabled.
        /// This method is for advanced purposes and is recommended only for experiencing or testing the device. 
        /// Most of the devices don't have all antennas connected and doing this way the library stops unconnected antennas from reading. 
        /// It is recommended to use the methods SetRfidAntennaEnabled if these corresponding antennas are not used with the Tag objects in the algorithm.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which to set the antenna disable mask</param>
        /// <param name="mask"> The bitmask for the antenna enable state setting.
        /// Antenna 1 is bit positioned as value 1 in the bitmask and the last antenna is bit positioned as value 2^24.
        /// If bit is low the antenna will be disabled from scanning for tags.
        /// </param>
        /// <param name="changeDynamically">
        /// A boolean value specifying how to changed the antenna. 
        /// If true the antenna enable/disable state is written only in the RAM memory of the device and when the device is restarted 
        /// the values stored in the flash memory will be restored. 
        /// If false the antenna disabled state is written also in the flash memory.
        /// </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool SetRfidAntennaDisableMask(int spotId, uint mask, bool changeDynamically = false)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // Bit n-1 controls antenna n, so antenna 1 is 0x1 and antenna 25 is 1 << 24 =
                // 16777216. The mask is passed on unchecked; bits above bit 24 are not filtered
                // here.
                return _spotDict[spotId].SetRfidAntennaDisableMask(mask, changeDynamically);
            }
            return false;
        }

        /// <summary>
        /// Get the bit positioned in a bitmask telling which antenna is enabled/disabled. 
        /// Antenna 1 is bit positioned as value 1 in the bitmask and the last antenna is bit positioned as value 2^24.
        /// If bit is low the antenna will be disabled from scanning for tags.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which to retrieve the antenna disable mask</param>
        /// <param name="mask"> Returned value of the antenna disable mask</param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidAntennaDisableMask(int spotId, out uint mask)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            mask = 0;
            // mask is pre-set to 0 for the unknown-Spot case. For a known Spot, both the value and
            // the success flag come from Spot.GetRfidAntennaDisableMask.
            return _spotDict.ContainsKey(spotId) ? _spotDict[spotId].GetRfidAntennaDisableMask(out mask) : false;
        }

        /// <summary>
        /// Get the connection state of the particular antenna. If the antenna is connected the communication status is 
        /// updated by SW StatusUpdate messages sent by the device. This flag is correct only if the device 
        /// is connected otherwise the information returned is invalid.
        /// </summary>
        /// <param name="spotId">Spot ID of the Spot of which the antenna state needs to be retrieved</param>
        /// <param name="number"> The antenna number to modify. Should be in the range [1..25] </param>
        /// <param name="state">The flag for the antenna connection </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetRfidAntennaConnectedState(int spotId, uint number, out bool state)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            state = false;
            if (_spotDict.ContainsKey(spotId))
            {
                // The same exactly-one-match rule as GetRfidAntennaEnabledState applies. The
                // result reflects the antenna list as last known to the Spot object.
                var antennas = _spotDict[spotId].GetRfidAntennaList().Where(a => a.Number == number);
                if (antennas.Count() == 1)
                {
                    state = antennas.ElementAt(0).IsConnected;
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Get a copy of the current presences on the Spot.
        ///	The method creates copies of all the presences allocated within the library and 
        ///	puts their references in a dictionary. The presences copies contain deep copises of the corresponding tags and items. 
        ///	The returned presences exists independently from the library and won’t be changed by the library.
        /// </summary>
        /// <param name="spotId">Spot ID of the Spot of which the presences needs to be retrieved</param>
        /// <param name="presences"> Returned dictionary of presences </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool GetPresences(int spotId, out Dictionary<int, Presence> presences)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            // presences is null for an unknown Spot. For a known Spot, the summary above describes
            // the dictionary as copies that the library will not change later.
            presences = null;
            if (_spotDict.ContainsKey(spotId))
            {
                presences = _spotDict[spotId].GetPresences();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clear the current presences on the library. If the hold timer is enabled the presences will be deleted for some amount of 
        /// time (5-8 seconds) and brought back immediately after AEL start. 
        /// Otherwise the presences will be deleted and brought back when a new BT or RFID tags are received within the sensitivity period.
        /// </summary>
        /// <param name="spotId"> Spot ID of the Spot of which presences needs to be cleared </param>
        /// <returns> True of the local data is available and object was found . Otherwise returns False</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when the Spot API has not been initialized.
        /// </exception>
        public bool ClearPresences(int spotId)
        {
            if (!_isInit)
                throw new InvalidOperationException("API should be initialized before using!");

            if (_spotDict.ContainsKey(spotId))
            {
                // Only the presences of this one Spot are cleared. The Spot itself stays in the
                // dictionary.
                _spotDict[spotId].ClearPresences();
                return true;
            }
            return false;
        }


        /// <summary>
        /// The event raisers are explicit interface implementations, so only code holding the API
        /// as an IApiEventProducer, such as the worker built in Init, can raise events. Handlers
        /// run synchronously on whichever thread makes the call.
        /// </summary>
        void IApiEventProducer.OnSpot(SpotEvent e)
        {
            // The null check skips raising when there are no subscribers. Without it, invoking an
            // event with no handlers would throw NullReferenceException.
            if (Spot != null)
            {
                Spot(this, e);
            }
        }

        void IApiEventProducer.OnPresence(PresenceEvent e)
        {
            if (Presence != null)
            {
                Presence(this, e);
            }
        }

        void IApiEventProducer.OnItem(ItemEvent e)
        {
            if (Item != null)
            {
                Item(this, e);
            }
        }

        void IApiEventProducer.OnRawHit(RawHitEvent e)
        {
            // Raw hits arrive only for Spots whose RawHitEventsEnabledState has been switched on
            // through SetRawHitEventsEnabledState.
            if (RawHit != null)
                RawHit(this, e);
        }
    }
}
