/*
 * Kinds of item event; only an update kind is defined here.
 */
namespace SpotLib
{
    public enum ItemEventType
    {
        Update,
    }
}
