/*
 * Callback contract receiving spot, presence, item and raw hit events, one method per kind.
 */
using Newtonsoft.Json.Linq;

namespace SpotLib
{
    interface IApiEventProducer
    {
        void OnSpot(SpotEvent e);
        void OnPresence(PresenceEvent e);
        void OnItem(ItemEvent e);
        void OnRawHit(RawHitEvent e);
    }
}
