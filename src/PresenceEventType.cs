/*
 * Lifecycle stages of a presence event: creation, update and deletion.
 */
namespace SpotLib
{
    public enum PresenceEventType
    {
        Create,
        Update,
        Delete
    };
}
