/*
 * Multiplexer variants, with Unknown at zero and so the default value.
 */
namespace SpotLib
{
    public enum MuxType
    {
        Unknown,
        Multiplexer6,
        Multiplexer16,
        Multiplexer25,
    }
}
