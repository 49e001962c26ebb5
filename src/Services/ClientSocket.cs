using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using Environmental_DustTrak_Checkout.Resources;

namespace Environmental_DustTrak_Checkout.Services
{
    public class ClientSocket
    {
        private const int ReadBufferSize = (1<<14);

        private Socket socket = null;

        public string LastError;

        public ClientSocket(string ipAddr, int port)
        {
            LastError = string.Empty;

            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPAddress ipAddress = IPAddress.Parse(ipAddr);

                IPEndPoint endPoint = new IPEndPoint(ipAddress, port);

                // Connects asynchronously so the wait can be bounded at 5000 ms; the Connected
                // check decides success, since WaitOne's result is ignored.
                IAsyncResult result = socket.BeginConnect(endPoint, null, null);
                result.AsyncWaitHandle.WaitOne(5000, true);
                if ( !socket.Connected)
                {
                    socket.Close();
                    string info = string.Format("{0}: {1}: {2}",
                    Strings.T_Unable_to_connect_to,
                    ipAddr,
                    Strings.T_No_response_from_instrument);

                    throw new ClientSocketException(info);
                }

                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }
            catch (SocketException e)
            {
                socket?.Close();
                throw new ClientSocketException(e.Message);
            }
            catch (Exception e)
            {
                socket?.Close();
                throw new ClientSocketException(e.Message);
            }
        }

        public bool IsOpen
        {
            get
            {
                // True whenever a socket object exists, even if the peer has gone; use IsConnected
                // for a live check.
                return socket != null;
            }
        }

        public bool IsConnected()
        {
            if (socket == null)
            {
                return false;
            }

            //if the socket is not connected then no point continuing
            if (!socket.Connected)
            {
                return false;
            }

            //saving the current blocking status so i can restore it all to normal at the end
            bool original = socket.Blocking;

            //our results - assume false at first
            bool results = false;
            try
            {
                //setup a one byte array to store our result from the send
                byte[] tmp = new byte[1];

                //set socket mode to non-blocking
                socket.Blocking = false;
                //send our zero byte message
                socket.Send(tmp, 0, SocketFlags.None);

                //no exception to our send so we have network communications so we must be connected still
                results = true;
            }
            catch (SocketException e)
            {
                //if we get this error then we are still connected, but the send would block (we set the socket mode to non-blocking which means we wont block and this is the error we get)
                if (e.NativeErrorCode.Equals((int)SocketError.WouldBlock))
                {
                    Trace.WriteLine("Still Connected, but the Send would block");
                    results = true;
                }
                else
                {
                    //any other socket exception we will report to the trace output, and set our results to false
                    Trace.WriteLine(string.Format("IsConnected(): e.NativeErrorCode: {0} {1}", e.NativeErrorCode, e.Message));
                    results = false;
                }
            }
            catch (Exception e)
            {
                //any other exception we will report to the trace output, and set our results to false
                Trace.WriteLine(string.Format("IsConnected(): Exception: {0}", e.Message));
                results = false;
            }
            finally
            {
                //restore the blocking status of the socket
                socket.Blocking = original;
            }
            //return the bool results of this function. If we had a socket exception it will be false
            return results;
        }

        public void Close()
        {
            if (socket != null)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                    // the peer has already dropped the link; Close below still releases the socket
                }
                socket.Close();

                socket = null;
            }
        }

        /// <summary>
        /// Returns the number of bytes read, 0 when nothing arrived within the timeout, or -1 on
        /// error with LastError set. A timeout of 0 or less skips the wait and reads only what is
        /// already buffered.
        /// </summary>
        public int Read(out string response, int msecTimeout)
        {
            int ndx = 0;
            response = string.Empty;

            LastError = string.Empty;

            try
            {
                Byte[] bytesReceived = new Byte[ReadBufferSize];

                //  test for data with specified timeout.
                if (msecTimeout > 0 && socket.Poll(msecTimeout * 1000, SelectMode.SelectRead) == false)
                {
                    return ndx;
                }

                int bytes = 0;

                // Drains only what has already arrived; a reply split across packets that lands
                // after this loop is left for the next Read.
                while (socket.Available > 0)
                {
                    if ((bytes = socket.Receive(bytesReceived)) > 0)
                    {
                        char[] chars = new char[bytes];
                        // A fresh decoder per chunk means a multibyte UTF-8 character split
                        // between two receives is not rejoined.
                        System.Text.Decoder d = System.Text.Encoding.UTF8.GetDecoder();
                        int count = d.GetChars(bytesReceived, 0, bytes, chars, 0);
                        response = response + new string(chars, 0, count);
                    }

                    ndx += bytes;
                }
            }
            catch (SocketException e)
            {
                LastError = e.Message;
                ndx = -1;
            }
            catch (Exception e)
            {
                LastError = e.Message;
                ndx = -1;
            }

            return ndx;
        }

        /// <summary>
        /// Returns bytes sent, or 0 on timeout or error; only errors set LastError. Text is sent as
        /// ASCII, so non-ASCII characters become '?'.
        /// </summary>
        public int Write(string buffer, int msecTimeout)
        {
            int bytes = 0;

            LastError = string.Empty;

            try
            {
                Byte[] bytesSent;

                bytesSent = Encoding.ASCII.GetBytes(buffer);

                //  test for write with specified timeout.
                if (msecTimeout > 0 && socket.Poll(msecTimeout * 1000, SelectMode.SelectWrite) == false)
                {
                    return bytes;
                }

                bytes = socket.Send(bytesSent);
            }
            catch (SocketException e)
            {
                LastError = e.Message;
            }
            catch (Exception e)
            {
                LastError = e.Message;
            }

            return bytes;
        }
    }

    public class ClientSocketException : Exception
    {
        public ClientSocketException(string msg) : base (msg) { }
    }
}
