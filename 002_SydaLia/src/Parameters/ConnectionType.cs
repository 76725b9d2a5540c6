/*
 * Lists the transport kinds for a connection, with UDP as zero.
 */
namespace SydaLia.Parameters
{
    public enum CONNECTION_TYPE
    {
        UDP = 0,
        TCP,
        USB,
        SERIAL
    }
}
