/*
 * Two presence kinds: one for a spot, one for an antenna.
 */
namespace SpotLib
{
    public enum PresenceType
    {
        Spot,
        Antenna,
    }
    
}
