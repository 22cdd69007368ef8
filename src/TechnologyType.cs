/*
 * Two radio technologies, with Rfid at zero and so the default.
 */
namespace SpotLib
{
    public enum TechnologyType
    {
        Rfid, 
        Bluetooth
    }
}
