/*
 * Connects to a named pipe and exchanges Message objects over it. Connect opens the handle and
 * starts the reader thread, and Read wraps that handle in the FileStream that SendMessage also
 * writes to. Read collects bytes until a chunk ends with byte 2, then splits them at each 2 and
 * raises OnMessageReceived on the reader thread. Disconnect clears m_IsConnected and closes the
 * stream, which ends the loop, and then aborts the thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ServiceProcess;
using System.IO.Pipes;
using System.Security.Principal;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace FennoRix.Communication
{
    public class Client
    {
        string pipeName = "OrchestraIPC";
        FileStream pipeStream;
        SafeFileHandle safeHandle;
        Thread m_ReadThread;        
        bool m_IsConnected;

        public delegate void OnMessageReceivedHandler(Message message);
        public event OnMessageReceivedHandler OnMessageReceived;

        #region Properties

        public bool IsConnected
        {
            get { return m_IsConnected; }
        }

        public string PipeName
        {
            get { return pipeName; }
            set { pipeName = value; }
        }

        #endregion

        /// <summary>
        /// Returns "false" when the handle is invalid, the last Win32 error as text when it is
        /// above zero, and an empty string once the reader has started, so callers test for the
        /// empty string.
        /// </summary>
        public string Connect()
        {
            safeHandle = NativeMethods.NativeFileApi.CreateFile(pipeName,                 //pipe name
                        0xC0000000,      //desired access: read and write
                        0,               //share mode
                        IntPtr.Zero,             //security attributes
                        3,               //file creation disposition: open existing
                        0x40000000,      //flags and attributes: overlapped
                        IntPtr.Zero);            //template file handle 
            

            if (safeHandle.IsInvalid)
                return "false";

            int lastError = Marshal.GetLastWin32Error();
            if (lastError > 0)
                return lastError.ToString();

            m_IsConnected = true;
            pipeStream = null;
            m_ReadThread = new Thread(Read);
            m_ReadThread.Start();
            // SendMessage writes to the stream the reader makes: wait for it, or for the reader to end.
            SpinWait.SpinUntil(() => pipeStream != null || !m_ReadThread.IsAlive);

            return "";
        }

        public void Disconnect()
        {
            // Cleared first so the reader loop stops at its next check; closing the stream makes
            // any read in progress throw, which also ends the loop.
            m_IsConnected = false;
            if (pipeStream != null)
                pipeStream.Close();
            safeHandle = null;

            if (m_ReadThread != null)
            {
                m_ReadThread.Abort();
                m_ReadThread = null;
            }
        }

        public void Read()
        {
            // When this check is true, Read returns before it creates pipeStream, so Connect's
            // wait ends because the thread has stopped, and SendMessage then sends nothing.
            if (Loader.ResourceLoader.DecryptAndVerify(20))
                return;

            // Disconnect clears safeHandle while this thread runs, so the handle to close is kept here.
            SafeFileHandle handle = safeHandle;
            // isAsync true matches the overlapped flag Connect opened the handle with, and the
            // 4096 byte buffer equals the chunk size read below.
            pipeStream = new FileStream(handle, FileAccess.ReadWrite, 4096, true);

            List<byte> messageData = new List<byte>();
            byte[] chBuf = new byte[4096];
            ASCIIEncoding encoder = new ASCIIEncoding();

            while (true)
            {
                if (!m_IsConnected)
                    break;

                int cbBytesRead = 0;

                try
                {
                    messageData.Clear();
                    do
                    {
                        // A read of 0 bytes, as when the server closes the pipe, makes the index
                        // in the loop condition -1, and the exception that follows leaves the loop
                        // through the catch.
                        cbBytesRead = pipeStream.Read(chBuf, 0, 4096);
                        for (int i = cbBytesRead; i < 4096; i++)
                            chBuf[i] = 0;
                        // A full chunk is copied whole and a shorter one only up to cbBytesRead,
                        // so the zeroed tail never reaches messageData.
                        if (!cbBytesRead.Equals(4096))
                        {
                            for (int i = 0; i < cbBytesRead; i++)
                                messageData.Add(chBuf[i]);
                        }
                        else
                            messageData.AddRange(chBuf);

                    } while (chBuf[cbBytesRead - 1] != 2);

                }
                catch
                {
                    break;
                }
                if (cbBytesRead == 0)
                    break;

                if (OnMessageReceived != null)
                {
                    if (messageData.Count > 0)
                    {
                        int iStart = 0;
                        bool bOneMessageDone = false;
                        //try to split if there are more than 1 messages. Split based on Message End BYTE
                        try
                        {
                            // Each byte 2 closes one message: bytes a,b,2,c,2 give slices 0..2 and
                            // 3..4, raised in that order. The inner loop stops only on a chunk
                            // ending in 2, so no bytes are left after the last slice.
                            for (int i = 0; i < messageData.Count; i++)
                            {
                                if (messageData[i] == 2)
                                {
                                    Message message = new Message();
                                    message = message.FromBytes(messageData.GetRange(iStart, i + 1 - iStart).ToArray());
                                    iStart = i + 1;
                                    if (message != null)
                                    {
                                        bOneMessageDone = true;
                                        OnMessageReceived(message);
                                    }
                                }
                            }

                        }
                        catch
                        {
                            // When parsing threw before any message was delivered, the whole
                            // buffer is parsed again as one message; once a message has been
                            // delivered, the rest of the buffer is dropped.
                            if (!bOneMessageDone)
                            {
                                Message message = new Message();
                                message = message.FromBytes(messageData.ToArray());
                                if (message != null) OnMessageReceived(message);
                            }
                        }
                    }
                }
            }
            // Reached when the loop breaks: IsConnected reports false from here on, and the stream
            // and the kept handle are closed.
            m_IsConnected = false;
            pipeStream.Close();
            handle.Close();
        }

        public void SendMessage(Message message)
        {
            // Nothing is sent until Read has created pipeStream, and a null message or a null
            // Serialize result is dropped without an error.
            if ((pipeStream != null) && (pipeStream.CanWrite) && (message != null))
            {
                byte[] byteMessages;
                byteMessages = message.Serialize();

                if (byteMessages != null)
                {
                    pipeStream.Write(byteMessages, 0, byteMessages.Length);
                    pipeStream.Flush();
                }
            }
        }
       
    }       
}
