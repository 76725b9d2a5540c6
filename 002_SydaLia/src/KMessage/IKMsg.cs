/*
 * Message contracts: each carries an id and type, and requests also build their full text and an
 * optional response line count.
 */
using SydaLia.Connections;
using System;

namespace SydaLia.KMessage
{
    public interface IKMsg
    {
        Int32 Kid { get; set; }
        KMsgType MsgType { get; set; }
    }

    public interface IKMsgRequest : IKMsg
    {
        string GetCompleteMsg();
        void InitExample();
        Int32? NbLineInResponse { get; set; }
    }
}
