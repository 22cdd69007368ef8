/*
 * Holds one spot's configuration as public fields grouped by RFID, Bluetooth, network, dashboard,
 * hold delay and antenna settings. The constructor sets defaults for every field except the five
 * network address strings. The class has no behavior beyond those defaults.
 */
using System;

using Newtonsoft.Json.Linq;

namespace SpotLib
{
  internal class SpotConfig
  {
    public bool rfid_enable;
    public UInt32 rfid_region;
    public UInt32 rfid_channel;
    public UInt32 rfid_power_dbm;
    public UInt32 rfid_period_ms;
    public bool rfid_continues;
    public UInt32 rfid_min_q;
    public UInt32 rfid_max_q;
    public UInt32 rfid_code_mode;
    public UInt32 rfid_hysteresis;
    public Int32 rfid_threshold;
    public Int32 rfid_near;
    public Int32 rfid_immediate;
    public UInt32 rfid_max_window_size;
    public bool bt_beacon_recv;
    public bool bt_beacon_emit;
    public UInt32 bt_hysteresis;
    public Int32 bt_threshold;
    public Int32 bt_near;
    public Int32 bt_immediate;
    public UInt32 bt_max_window_size;
    /// <summary>
    /// The five address strings get no default here and so start as null.
    /// </summary>
    public string ip;
    public string subnet;
    public string gateway;
    public string dns_primary;
    public string dns_secondary;
    public bool use_dhcp;
    public bool send_hits;
    public bool dashboard_reconnect;
    public UInt32 dashboard_period_s;
    public bool auto_hold_delay;
    public UInt32 fixed_hold_delay_s;
    public UInt32 antenna_disable_mask;
    public UInt32 max_antenna_swr;
    public bool ant_presence;
    public UInt32 ant_report_ds;
    public UInt32 mux_type;
    /// <summary>
    /// Dynamic, and null by default.
    /// </summary>
    public dynamic control_schema;

    public SpotConfig()
    {
      // Set defaults ...
      rfid_enable = true; 
      rfid_region = 0; 
      rfid_channel = 0; 
      rfid_power_dbm = 0; 
      rfid_period_ms = 0; 
      rfid_continues = false; 
      rfid_min_q = 0; 
      rfid_max_q = 13; 
      rfid_code_mode = 0; 
      rfid_hysteresis = 0;
      // Both receive thresholds default to -900; rfid_threshold here and bt_threshold further down
      // use the same value.
      rfid_threshold = -900; 
      rfid_near = 0; 
      rfid_immediate = 0; 
      rfid_max_window_size = 0; 
      bt_beacon_emit = false; 
      bt_beacon_recv = true; 
      bt_hysteresis = 0;      
      bt_threshold = -900; 
      bt_near = 0; 
      bt_immediate = 0; 
      bt_max_window_size = 0; 
      use_dhcp = true; 
      send_hits = false; 
      dashboard_reconnect = true; 
      dashboard_period_s = 900; 
      auto_hold_delay = false;
      fixed_hold_delay_s = 0; 
      // All 32 bits are set by default.
      antenna_disable_mask = 0xFFFFFFFF;
      max_antenna_swr = 0; 
      ant_presence = false; 
      ant_report_ds = 0; 

      // Zero by default, like most of the numeric fields.
      mux_type = 0;      
      control_schema = null;
    }
  }
}
