using System;

namespace Environmental_DustTrak_Checkout.Services
{
    public class DeviceCommunication
    {
        private const String InvalidIPAddress = "0.0.0.0";

        private const int readTimeout = 2000;
        private const int writeTimeout = 1000;

        #region fields

        private ClientSocket clientSocket;

        #endregion fields

        #region properties

        public string IpAddress { get; set; }

        public Int32 Port { get; set; }

        public string LastError { get; set; }

        #endregion properties

        /// <summary>
        /// This constructor does not set the IP address and port number. 
        /// Consequently, most of the method will not work.
        /// </summary>
        public DeviceCommunication( ) { }

        /// <summary>
        /// This constructor set the IP address and port number. 
        /// </summary>
        public DeviceCommunication(string addr, int portNumber)
        {
            this.IpAddress = addr;
            this.Port = portNumber;
        }

        /// <summary>
        /// Closes any existing connection and creates a new connection
        /// </summary>
        public bool Connect( )
        {
            // Dropping the old socket first means each call rebuilds the connection from the
            // current IpAddress and Port. Without it, OpenConnection would reuse a socket that is
            // still live to an earlier address.
            Disconnect( );

            LastError = String.Empty;

            if ( String.IsNullOrEmpty( IpAddress ) || IpAddress.CompareTo( InvalidIPAddress ) == 0 )
            {
                // Look for the connected device
                IpAddress = FindDevice( CommunicationDefaults.USBAddrPrefix );
            }

            // If the device is not found, use the loopback IP address
            if ( String.IsNullOrEmpty( IpAddress ) )
            {
                // The loopback fallback always gives OpenConnection an address it will accept. The
                // connection attempt itself can still fail.
                IpAddress = "127.0.0.1";
            }

            if ( Port <= 0 )
            {
                // Zero or a negative port means unset and is replaced with 3602. This is the same
                // port the data source constructor passes.
                Port = CommunicationDefaults.Port3602;
            }

            // Always ensure that the connection is closed before opening a connection.
            return OpenConnection( IpAddress, Port );
        }

        /// <summary>
        /// Closes any existing connection.
        /// </summary>
        public void Disconnect( )
        {
            CloseConnection( );

            clientSocket = null;
        }

        /// <summary>
        /// Sends the specified command to the device.
        /// </summary>
        /// <param name="command"> string to send</param>
        /// <param name="response"> any string retrieved from device </param>
        public bool SendAndReceive( string command, out string response, int msTimeout = readTimeout )
        {
            response = String.Empty;

            LastError = String.Empty;

            // We only open a new connection if we don't already have one.
            if ( !OpenConnection( IpAddress, Port ) )
            {
                return false;
            }

            System.Diagnostics.Trace.Write( "Sending command " + command );

            // A write that returns 0 counts as failed. The socket is closed but left non-null so
            // the next call to OpenConnection can replace it.
            if ( clientSocket.Write( command, DeviceCommunication.writeTimeout ) == 0 )
            {
                LastError = clientSocket.LastError;

                // If we can't write to the socket then it is probably closed so
                // we need to make sure we close the current connection and allow
                // it to be reopened on the next call.
                CloseConnection( );

                return false;
            }

            int rxResult = 0;

            // Only -1 is treated as a hard read failure. A return of 0, meaning nothing was read,
            // keeps the connection but still makes this method return false below.
            if ( ( rxResult = clientSocket.Read( out response, msTimeout ) ) == -1 )
            {
                System.Diagnostics.Trace.WriteLine( "SendAndReceive(): clientSocket read failed, closing connection." );

                LastError = clientSocket.LastError;

                // If we can't read the socket then it is probably closed so
                // we need to make sure we close the current connection and allow
                // it to be reopened on the next call.
                CloseConnection( );

                return false;
            }

            System.Diagnostics.Trace.Write( "rxResult = " + rxResult + " Response = " + response );

            // A response only counts as success when at least one byte arrived. Whether the
            // response contains ERR is checked by the caller.
            return ( rxResult > 0 );
        }

        /// <summary>
        /// This is a write-only path for commands the device may not answer, such as shutdown. It
        /// follows the same close-on-failure rule as SendAndReceive.
        /// </summary>
        public bool Send( string command )
        {
            // We only open a new connection if we don't already have one.
            if ( !OpenConnection( IpAddress, Port ) )
            {
                return false;
            }

            System.Diagnostics.Trace.Write( "Sending command " + command );

            if ( clientSocket.Write( command, DeviceCommunication.writeTimeout ) == 0 )
            {
                LastError = clientSocket.LastError;

                // If we can't write to the socket then it is probably closed so
                // we need to make sure we close the current connection and allow
                // it to be reopened on the next call.
                CloseConnection( );

                return false;
            }

            return true;
        }

        /// <summary>
        /// Receive does not open a connection and assumes Send has already created clientSocket. If
        /// Connect was never called, clientSocket is null here.
        /// </summary>
        public int Receive( out string response, int msTimeout = readTimeout )
        {
            int rxResult = 0;
            response = String.Empty;
                
            rxResult = clientSocket.Read( out response, msTimeout );
            System.Diagnostics.Trace.Write( "ReceiveResponse " + response );

            return rxResult;
        }

        /// <summary>
        /// Encapsulates the closing of the connection.
        /// </summary>
        private void CloseConnection( )
        {
            // The socket is closed but the reference is kept. Disconnect is the method that also
            // clears it.
            if ( clientSocket != null )
            {
                clientSocket.Close( );
            }
        }

        /// <summary>
        /// Encapsulates the actual creation of the connection which is
        /// something that can take time so we only do it when absolutely
        /// necessary.
        /// </summary>
        private bool OpenConnection( string addr, int port )
        {
            LastError = String.Empty;

            // This is the same "unset address" rule as in Connect. It is repeated because
            // SendAndReceive and Send reach this method without going through Connect.
            if ( String.IsNullOrEmpty( addr ) || addr.CompareTo( InvalidIPAddress ) == 0 )
            {
                LastError = Environmental_DustTrak_Checkout.Resources.Strings.T_Unknown_address;

                return false;
            }

            // If we already have a connection we do not want to create a new one.
            if ( ( clientSocket != null ) && ( clientSocket.IsConnected( ) ) )
            {
                return true;
            }

            // There may be a weird corner case here where the connection has no timeout
            // and thus we could build up any number of connections to a single device. However,
            // Since every new connection followed by a send/receive pair will result in
            // the close and removal of any pending connections, this should not be an issue.
            // Still, if we can get a handle on the device connection count, we should call
            // the close before creating a new connection.
            if ( clientSocket != null )
            {
                // A socket that exists but is no longer connected is closed before it is replaced,
                // so the old handle is not left open.
                clientSocket.Close( );
            }

            try
            {

                // Constructing ClientSocket is what opens the connection. It reports a failure by
                // throwing ClientSocketException, which is caught below.
                clientSocket = new ClientSocket( addr, port );
            }

            // If the specified address is invalid then we need to display an error.
            catch ( ClientSocketException ex )
            {
                LastError = ex.Message;

                // We must close any connection in case the caller uses this as a quick way
                // to check if a device is there.
                // Ignore any errors here
                if ( clientSocket != null )
                {
                    clientSocket.Close( );
                }

                clientSocket = null;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Look for gateway on the 169.254.asd.fgh network to 
        /// find connected device.
        /// </summary>
        /// <param name="addrGrp"> network to look into </param>
        /// <returns> gateway address string on successful connect. empty string other wise </returns>
        private string FindDevice( string addrGrp )
        {
            String gatewayAddress = String.Empty;
            bool foundGateway = false;

            foreach ( var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces( ) )
            {
                if ( !foundGateway )
                {
                    foreach ( var gateway in nic.GetIPProperties( ).GatewayAddresses )
                    {

                        if ( gateway.Address.ToString( ).StartsWith( addrGrp ) )
                        {
                            gatewayAddress = gateway.Address.ToString( );
                            foundGateway = true;
                            break;
                        }
                    }
                }
            }

            return gatewayAddress;
        }
    }
}
