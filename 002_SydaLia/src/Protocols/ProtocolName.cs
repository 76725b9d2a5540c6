/*
 * Gives each protocol name an explicit integer code, with UNKNOWN as the zero default.
 */
namespace SydaLia.Protocols
{
    public enum ProtocolName
    {
        UNKNOWN = 0,
        P3001 = 1,
        P3000 = 2,
        P2000 = 3,
        PLumens = 4,
        PLumensVP460 = 5,
        PLumens747 = 6,
        PLumens728 = 7,
        RFC = 8,
        MV5 = 9,
        P3K = 10
    }             
}
