using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using FennoRix.Configuration;

namespace FennoRix.Player
{
    /// <summary>
    /// Carries the socket and payload through the connect callback. StartClient replaces buffer
    /// with the argument bytes, so its length need not be BufferSize.
    /// </summary>
    public class StateObject
    {
        // Client socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
    }

    public class AsynchronousClient
    {

        /// <summary>
        /// Used when the configured value is empty, and also passed as the default to GetValue.
        /// </summary>
        static int port = 8061;
        private string _strHost;

        #region Private Static Methods

        private static string strResponseReceived = string.Empty;
        /// <summary>
        /// Milliseconds since system start as a 32-bit count, which wraps after about 49.7 days.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 GetTickCount();

        #endregion

        /// <summary>
        /// Client that tries to connect to the Player server (if it is stared)
        /// </summary>        
        /// <param name="args">Commands to be executed at the player. Can be empty.</param>
        public static void StartClient(string args)
        {
            // Returns without connecting when DecryptAndVerify(24) returns true.
            if (Loader.ResourceLoader.DecryptAndVerify(24))
                return;

            // Establish the remote endpoint for the socket.
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            try
            {

                // The endpoint is the first address of the local host name, so the Player is
                // looked for on this machine.
                IPHostEntry _ipHostInfo = Dns.Resolve(Dns.GetHostName());
                IPAddress _ipAddress = _ipHostInfo.AddressList[0];
                IPEndPoint ipLocalEndPoint;
                
                string sPort = AAConfiguration.GetValue(AAComponents.Player, Constants.PORT, Constants.MAX_PORT_RETRY, port.ToString());
                // An empty value falls back to the default port. A non-numeric value makes
                // Convert.ToInt32 throw, and the catch logs it and closes the socket.
                if (sPort.Equals(String.Empty))
                    ipLocalEndPoint = new IPEndPoint(_ipAddress, port);
                else
                    ipLocalEndPoint = new IPEndPoint(_ipAddress, Convert.ToInt32(sPort));

                bool connected = false;
                // Unsigned, so the difference stays right when the tick count wraps.
                uint t1 = GetTickCount();
                // Each probe opens and closes its own TcpClient, and a failed probe sleeps 100 ms.
                // Probing stops once 3000 ms have passed, and the method then returns without
                // sending anything.
                while (!connected)
                {                    
                    connected = CheckConnection(ipLocalEndPoint);
                    uint t2 = GetTickCount();
                    if ((t2 - t1) >= 3000)
                    {
                        client.Close();
                        return;
                    }
                }

                StateObject state = new StateObject();
                state.workSocket = client;
                // An empty args sends zero bytes. A null args makes GetBytes throw, which is
                // logged.
                state.buffer = Encoding.UTF8.GetBytes(args);

                // Returns at once. Connect, send and receive then run in callbacks in that order,
                // each logging its own exceptions.
                client.BeginConnect(ipLocalEndPoint, new AsyncCallback(ConnectedCallback), state);
            }
            catch (Exception e)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new StackFrame(0).GetMethod().Name, string.Empty, e);
                client.Close();
            }

        }

        /// <summary>
        /// Check TCP Connection
        /// </summary>
        /// <param name="ipEndPoint">IPEndPoint</param>
        /// <returns></returns>
        private static bool CheckConnection(IPEndPoint ipEndPoint)
        {
            bool retVal = false;

            // A failed Connect is followed by a 100 ms sleep, which paces the retry loop in
            // StartClient.
            TcpClient tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(ipEndPoint);
                if (tcpClient.Connected)
                {
                    retVal = true;
                    tcpClient.Close();
                }
            }
            catch
            {
                tcpClient.Close();
                tcpClient = null;
                GC.Collect();
                Thread.Sleep(100);
                
            }

            return retVal;
        }



        private static void ConnectedCallback(IAsyncResult ar)
        {
            try
            {

                StateObject state = (StateObject) ar.AsyncState;
                Socket client = state.workSocket;
                client.EndConnect(ar);
                SendMessage(client, state.buffer);
            }
            catch (Exception e)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new StackFrame(0).GetMethod().Name, string.Empty, e);
            }
        }

        private static void Receive(Socket client)
        {
            try
            {
                // Create the state object.
                ClientStateObject state = new ClientStateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, ClientStateObject.BufferSize, System.Net.Sockets.SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception e)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new StackFrame(0).GetMethod().Name, string.Empty, e);
            }
        }

        private static void ReceiveCallback(IAsyncResult ar)
        {
            // Here the early return is taken when DecryptAndVerify(28) returns false, the opposite
            // sense to the checks in StartClient and Client.Read.
            if (!Loader.ResourceLoader.DecryptAndVerify(28))
                return;

            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                ClientStateObject state = (ClientStateObject)ar.AsyncState;
                Socket client = state.workSocket;
                

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);
                // A zero-byte read means the remote side closed. Text is kept only if it has more
                // than one character, so a one-character response is dropped.
                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, bytesRead));

                    // Get the rest of the data.
                    client.BeginReceive(state.buffer, 0, ClientStateObject.BufferSize, System.Net.Sockets.SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                }
                else if (state.sb.Length > 1)
                {
                    // All the data has arrived; put it in response.
                    strResponseReceived = state.sb.ToString();

                    // Signal that all bytes have been received.
                    client.Shutdown(SocketShutdown.Both);
                    client.Close();
                }
                else
                    client.Close();
                
            }
            catch (Exception e)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new StackFrame(0).GetMethod().Name, string.Empty, e);
            }

        }

        private static void SendMessage(Socket client, byte[] byteMessages)
        {
            // Begin sending the data to the remote device.
            client.BeginSend(byteMessages, 0, byteMessages.Length, 0, new AsyncCallback(SendCallback), client);
        }

        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                client.EndSend(ar);

                //Listen for response
                Receive(client);
            }
            catch (Exception e)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new StackFrame(0).GetMethod().Name, string.Empty, e);
            }
        }
    }
}
