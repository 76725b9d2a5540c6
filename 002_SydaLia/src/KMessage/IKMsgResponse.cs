/*
 * Defines the contract for response messages, and lists the message kinds.
 */
namespace SydaLia.KMessage
{
    public interface IKMsgResponse : IKMsg
    {
        void ParseResponseMsg(string msg);
        string MsgResponse { get; set; }
        string ErrorCode { get; set; }
    }

    public enum KMsgType
    {
        GEDID = 0,
        /// <summary>
        /// Implicitly 1, and GEDID_EXT is 2.
        /// </summary>
        GEDID_RESPONSE,
        GEDID_EXT
    }
}
