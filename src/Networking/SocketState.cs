using System.Net.Sockets;

namespace Networking
{
    #region Class SocketState
    //class for holding a socket and its receive buffer
    internal class SocketState
    {
        public Socket ClientSocket;
        public byte[] ReceiveBuffer;
        public SocketState()
        {
            // Fixed 1024-byte buffer; a longer message arrives over several receives.
            ReceiveBuffer = new byte[1024];
        }
    }
    #endregion
}
