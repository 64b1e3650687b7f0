/*
 * Runs a TCP server for device control. Start binds a listening socket and begins an asynchronous
 * accept, and each accept callback re-arms the next one. An accepted socket is wrapped in a
 * ConnectionState with its own clone of the prototype TcpServiceProvider, added to the shared
 * connection list, and handed to the thread pool, where the provider's OnAcceptConnection runs.
 * After that, zero-byte receives act as notices that data is waiting, and the provider reads the
 * data itself in OnDataAvailable, with ConnectionState's Read and Write as helpers. The list is
 * guarded by locking on the server instance, and DropConnection and Stop remove entries and close
 * sockets.
 */
using System.Text;
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Threading;
using System.IO;

namespace VMRHub.CustomTools
{
    /// <summary>
    /// Reached through GetInstace; it owns the listening socket and the connection list, and locks
    /// on itself to guard both.
    /// </summary>
    class DeviceControlServer
    {
        #region runtime variables
        /// <summary>
        /// Listening port of the server
        /// </summary>
        public int listeningPort = 5916;

        /// <summary>
        /// Gets the maximum number of connections the server will accept before refusing further connection requests.
        /// </summary>
        public int MaxConnections { get; } = 100;
        #endregion

        #region private variables
        /// <summary>
        /// Socket of the server
        /// </summary>
        private Socket listener;

        /// <summary>
        /// The TCP service provider
        /// </summary>
        public TcpServiceProvider provider;

        /// <summary>
        /// An ArrayList that contains all connections to the server
        /// </summary>
        private readonly ArrayList connections;

        /// <summary>
        /// AsyncCallback delegates for BeginAccept, BeginReceive
        /// </summary>
        private readonly AsyncCallback ConnectionReady;
        /// <summary>
        /// Built once in the constructor and reused for every BeginAccept, queued work item and
        /// BeginReceive; this one feeds ThreadPool.QueueUserWorkItem.
        /// </summary>
        private readonly WaitCallback AcceptConnection;
        private readonly AsyncCallback ReceivedDataReady;

        /// <summary>
        /// The singleton instance of the current class
        /// </summary>
        private static DeviceControlServer instance;
        #endregion

        #region constructors
        /// <summary>
        /// Gets the singleton instance of the current class
        /// </summary>
        public static DeviceControlServer GetInstace
        {
            get
            {
                // Created on first read; every later read returns the same object.
                return instance == null ? instance = new DeviceControlServer() : instance;
            }
        }

        /// <summary>
        /// Private constructor
        /// </summary>
        private DeviceControlServer()
        {
            // Reuses the discovery server's port when it equals the configured TCP port; otherwise
            // GetAvailablePort scans from the configured port up to 50 above it for one with no
            // listener, for example 5917 when 5916 is taken, and falls back to the configured port
            // if all are taken. int.Parse throws on a non-numeric setting.
            listeningPort = (DeviceDiscoveryServer.GetInstace.listeningPort == int.Parse(Properties.Settings.Default.serverTCPPort)) ? DeviceDiscoveryServer.GetInstace.listeningPort : Utilities.GetInstace.GetAvailablePort(int.Parse(Properties.Settings.Default.serverTCPPort));
            // Prototype only: each connection gets its own Clone, so DeviceControlServiceProvider
            // must override Clone.
            provider = new DeviceControlServiceProvider();
            connections = new ArrayList();
            ConnectionReady = new AsyncCallback(ConnectionReady_Handler);
            AcceptConnection = new WaitCallback(AcceptConnection_Handler);
            ReceivedDataReady = new AsyncCallback(this.ReceivedDataReady_Handler);
        }
        #endregion

        #region methods
        /// <summary>
        /// Starts the server
        /// </summary>
        /// <returns>
        /// </returns>
        public bool Start()
        {
            try
            {
                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Binds on every IPv4 interface.
                listener.Bind(new IPEndPoint(IPAddress.Any, listeningPort));
                // The backlog of pending, not yet accepted, connections is capped at 100.
                listener.Listen(MaxConnections);
                // Only the first accept is started here; ConnectionReady_Handler starts each one
                // after it.
                listener.BeginAccept(ConnectionReady, null);
                return true;
            }
            catch
            {
                // A failed bind or listen, for example a port already in use, closes the socket
                // and reports false instead of throwing.
                listener?.Close();
                return false;
            }
        }

        /// <summary>
        /// This method is called when there is an connection pending.
        /// </summary>
        /// <param name="ar">
        /// </param>
        private void ConnectionReady_Handler(IAsyncResult ar)
        {
            // Same lock as Stop, DropConnection and CurrentConnections, so the list and listener
            // are never changed at the same time.
            lock (this)
            {
                // Stop nulls the listener under this lock, so a callback completed by closing the
                // socket returns here without re-arming.
                if (listener == null)
                    return;

                try
                {
                    Socket socket = listener.EndAccept(ar);

                    // At 100 tracked clients a new client is told "Server busy" and closed;
                    // GetBytes adds no byte-order mark, so only those 11 bytes are sent.
                    if (connections.Count >= MaxConnections)
                    {
                        byte[] msg = new UTF8Encoding(true).GetBytes("Server busy");
                        socket.Send(msg, 0, msg.Length, SocketFlags.None);
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                    }
                    else
                    {
                        ConnectionState state = new ConnectionState();
                        state.connection = socket;
                        state.server = this;
                        state.provider = (TcpServiceProvider)provider.Clone();
                        // The receives below ask for zero bytes, so this buffer is never filled by
                        // them.
                        state.buffer = new byte[4];
                        connections.Add(state);

                        // The provider's accept work runs on a pool thread, so this callback,
                        // which holds the lock, returns quickly.
                        ThreadPool.QueueUserWorkItem(AcceptConnection, state);
                    }
                }
                catch { }

                // Re-arms accept after each connection, whether it was accepted, refused or failed;
                // without it only one client would ever be accepted.
                listener.BeginAccept(ConnectionReady, null);
            }
        }

        /// <summary>
        /// The method that handles the new connections in a thread pool thread
        /// </summary>
        /// <param name="state">
        /// </param>
        private void AcceptConnection_Handler(Object state)
        {
            ConnectionState cState = state as ConnectionState;

            try
            {
                // The first connection ever is reported once, and the flag is saved so restarts do
                // not report it again; the troubleshooter's status check is excluded.
                if (!Properties.InternalSettings.Default.hasConnectedToPhoneOnce && !Troubleshooter.Troubleshooter.IsCheckingServerStatus)
                {
                    Analytics.TrackCustomEvent("New User Connected", null);
                    Properties.InternalSettings.Default.hasConnectedToPhoneOnce = true;
                    Properties.InternalSettings.Default.Save();
                }
                // Provider exceptions are swallowed, and the connection still goes on to receive.
                cState.provider.OnAcceptConnection(cState);
            }
            catch { }

            if (cState.connection.Connected)
            {
                // A zero-byte receive completes when data arrives or the peer closes, without
                // consuming anything, leaving the bytes for the provider to read.
                cState.connection.BeginReceive(cState.buffer, 0, 0, SocketFlags.None, ReceivedDataReady, cState);
            }
        }

        /// <summary>
        /// Called when there is data available in the socket.
        /// </summary>
        /// <param name="ar">
        /// </param>
        private void ReceivedDataReady_Handler(IAsyncResult ar)
        {
            ConnectionState cState = ar.AsyncState as ConnectionState;

            try
            {
                cState.connection.EndReceive(ar);

                // Nothing was requested, so Available tells the two cases apart: zero after
                // completion means the peer closed.
                if (cState.connection.Available == 0)
                {
                    DropConnection(cState);
                }
                else
                {
                    try
                    {
                        cState.provider.OnDataAvailable(cState);
                    }
                    catch { }

                    // If the provider closed the socket, no further receive is armed and the read
                    // cycle ends.
                    if (cState.connection.Connected)
                    {
                        cState.connection.BeginReceive(cState.buffer, 0, 0, SocketFlags.None, ReceivedDataReady, cState);
                    }
                }
            }
            catch
            {
                // Any failure, such as a receive on an already closed socket, ends in a drop.
                DropConnection(cState);
            }
        }

        /// <summary>
        /// Stops the server
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                // Closing the listener completes the pending accept; the null set next makes that
                // callback stop instead of re-arming.
                listener?.Close();
                listener = null;

                foreach (object con in connections)
                {
                    ConnectionState state = con as ConnectionState;

                    try
                    {
                        // Each provider is told of the drop before its socket is shut, and a
                        // failure in one does not stop the others.
                        state.provider.OnDropConnection(state);
                    }
                    catch { }

                    try
                    {
                        state.connection.Shutdown(SocketShutdown.Both);
                    }
                    catch { }
                    state.connection.Close();
                }

                connections.Clear();
            }
        }

        /// <summary>
        /// Can be called more than once for the same state: Close on a closed socket and the
        /// Contains check both turn repeat calls into no-ops.
        /// </summary>
        internal void DropConnection(ConnectionState connectionState)
        {
            lock (this)
            {
                try
                {
                    if (connectionState.connection.Connected)
                    {
                        connectionState.connection.Shutdown(SocketShutdown.Both);
                    }
                    connectionState.connection.Close();
                }
                catch { }

                if (connections.Contains(connectionState))
                    connections.Remove(connectionState);
            }
        }

        /// <summary>
        /// Read under the same lock, so the count matches the list at that moment.
        /// </summary>
        public int CurrentConnections
        {
            get
            {
                lock (this)
                {
                    return connections.Count;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Per-connection bundle passed to every provider callback; its fields are internal, so only
    /// this assembly sets them.
    /// </summary>
    public class ConnectionState
    {
        internal Socket connection;
        internal DeviceControlServer server;
        internal TcpServiceProvider provider;
        internal byte[] buffer;

        public EndPoint RemoteEndPoint
        {
            get
            {
                return connection.RemoteEndPoint;
            }
        }

        public int AvailableData
        {
            get
            {
                return connection.Available;
            }
        }

        public bool Connected
        {
            get
            {
                return connection.Connected;
            }
        }

        /// <summary>
        /// Blocking reader: decodes UTF-8 chunks of up to 200 bytes into a text buffer and passes
        /// each run of complete lines to the provider, keeping the unfinished tail. For example,
        /// "ab\ncd" passes "ab\n" and keeps "cd"; a next chunk "e\nf" makes "cde\nf", passes
        /// "cde\n" and keeps "f".
        /// </summary>
        public void Read()
        {
            try
            {

                string data = null;

                byte[] bytes = new byte[200];

                for (; ; )
                {
                    int numBytes = -1;

                    // A Receive waiting over 5 seconds throws, which the catch below turns into
                    // EndConnection, so a client silent that long is cut off.
                    connection.ReceiveTimeout = 5000;
                    try
                    {
                        while ((numBytes = connection.Receive(bytes)) > 0)
                        {
                            data += Encoding.UTF8.GetString(bytes, 0, numBytes);
                            if (data.IndexOf("\n") > -1)
                            {
                                // LastIndexOf sends every complete line from the chunk in one
                                // call, ending with its final newline.
                                string receivedString = data.Substring(0, data.LastIndexOf("\n") + 1);

                                provider.OnReceivedData(this, receivedString);

                                try
                                {
                                    data = data.Substring(receivedString.Length);
                                }
                                catch (Exception) { }
                            }
                        }
                        // Receive returning 0 means the peer closed its side.
                        if (numBytes == 0)
                        {
                            EndConnection();
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        EndConnection();
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocking send that reports failure as false instead of throwing.
        /// </summary>
        public bool Write(byte[] buffer, int offset, int count)
        {
            try
            {
                connection.Send(buffer, offset, count, SocketFlags.None);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shuts and closes the socket if it is still connected, then always has the server remove
        /// this state from its list.
        /// </summary>
        public void EndConnection()
        {
            if (connection != null && connection.Connected)
            {
                connection.Shutdown(SocketShutdown.Both);
                connection.Close();
            }

            server.DropConnection(this);
        }
    }

    /// <summary>
    /// Prototype pattern: the server keeps one instance and clones it for every connection, so
    /// per-connection state in a provider is not shared.
    /// </summary>
    public abstract class TcpServiceProvider : ICloneable
    {
        public abstract void OnAcceptConnection(ConnectionState state);
        public abstract void OnDataAvailable(ConnectionState state);
        public abstract void OnReceivedData(ConnectionState state, string receivedString);
        public abstract void OnDropConnection(ConnectionState state);

        public virtual object Clone()
        {
            // Without an override the clone fails in ConnectionReady_Handler, whose catch swallows
            // it, so the client is never added to the connection list.
            throw new Exception("Derived classes must override Clone method");
        }
    }
}
