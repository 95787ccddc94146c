/*
 * Keeps one TCP connection to a game server and turns its byte stream into dispatched packets.
 * Connect, receive and send complete in asynchronous socket callbacks off the main thread.
 * Received bytes gather in InputBuffer, are cut into length-prefixed frames, decoded into Packet
 * objects and queued in in_packets under a lock. FixedUpdate and LateUpdate drain that queue on
 * the main thread and send pings once authenticated. Failures only set onDisconnectEnabled, so
 * LateUpdate runs the disconnect callbacks and UI changes on the main thread. Awake must run
 * before Instance is used, and Start before any send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

[AddComponentMenu("Scripts/Managers/NetworkManager")]
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Milliseconds used for the socket send and receive timeouts, and also by the FixedUpdate
    /// watchdog that waits for the first bytes after connecting.
    /// </summary>
    private const int SOCKET_TIMEOUT = 5000;
    public int CurrentPing;
    public long BytesReceived;
    /// <summary>
    /// Maps each type to its handlers, each entry a multicast delegate that may become null after
    /// removals. Handlers in packetHookAll run for every packet before these.
    /// </summary>
    IDictionary<Type, PacketHookHandler> packetHook = new Dictionary<Type, PacketHookHandler>();
    IList<PacketHookHandler> packetHookAll = new List<PacketHookHandler>();
    int pingtime = Constants.GTIME;
    /// <summary>
    /// Holds decoded packets handed from the receive callback thread to the main thread, guarded by
    /// a lock on the queue itself.
    /// </summary>
    private Queue<Packet> in_packets = new Queue<Packet>();
    private Socket mSocket;

    /// <summary>
    /// Accumulates raw received bytes (capacity 524288) until complete frames can be cut from it;
    /// the receive path locks it while appending and parsing.
    /// </summary>
    NetCollections.CircularBuffer InputBuffer = new NetCollections.CircularBuffer(524288);
    MemoryStream memoryStream;
    private const int PING_INTERVAL = 5000;
    public string ConnectAddress = "203.0.113.10";
    public int ConnectPort = 28500;
    public string LocalIp = "127.0.0.1";
    public int LocalPort = 28513;
    private const int RECV_BUFFERS_COUNT = 5;
    private const int MAX_RCV_SIZE = 65535;
    AsyncCallback OnSendCallback;
    byte[] MessageBuffer = new byte[MAX_RCV_SIZE];
    byte[] RecvBuffer = new byte[MAX_RCV_SIZE];

    static NetworkManager instance;

    public static NetworkManager Instance
    {
        get { return instance; }
    }

    public enum NetState
    {
        None,
        ServerConnecting,  // Connecting to login server
        ServerConnected,   // Connected, receiving
        ServerAuthed,
        Disconnected
    }
	
	public static bool IsSocketConnected
	{
		get { return Instance.NetworkState != NetState.None && Instance.NetworkState != NetState.Disconnected; }
	}

    public bool forceLocal;

    public NetState NetworkState;

    public delegate void ConnectFailCallback(int r, string m);

    /// <summary>
    /// Invoked once by OnDisconnectInUnityThread with the stored result code and message, then
    /// cleared; callers register it through AddConnectionFailCallback.
    /// </summary>
    protected volatile ConnectFailCallback onDisconnectCallback;
    /// <summary>
    /// Set by OnDisconnect on any thread and consumed by LateUpdate, which moves disconnect
    /// handling onto the main thread.
    /// </summary>
    bool onDisconnectEnabled = false;
    int onDisconnectCallbackResult;
    string onDisconnectCallbackMessage = "defaultError";

    public delegate void PacketHookHandler(Packet pack);

    /// <summary>
    /// Handlers for the same packet type are combined into one multicast delegate, so all of them
    /// run, in registration order.
    /// </summary>
    public void AddPacketHook(Type t, PacketHookHandler handler)
    {
        if (!packetHook.ContainsKey(t))
        {
            packetHook[t] = handler;
        }
        else
        {
            packetHook[t] += handler;
        }
    }

    /// <summary>
    /// The type must already have a hook, since the dictionary indexer throws for an unknown key;
    /// removing the last handler leaves a null entry that ProcessNetPacket skips.
    /// </summary>
    public void RemovePacketHook(Type t, PacketHookHandler handler)
    {
        packetHook[t] -= handler;
    }

    public void AddPacketHook(PacketHookHandler handler)
    {
        packetHookAll.Add(handler);
    }

    public void RemovePacketHook(PacketHookHandler handler)
    {
        packetHookAll.Remove(handler);
    }

    /// <summary>
    /// Runs on the main thread from ProcessPackets: catch-all hooks first, then the handlers
    /// registered for the packet's exact runtime type; hooks registered for base types are not
    /// matched.
    /// </summary>
    private void ProcessNetPacket(Packet toProcess)
    {
        if (packetHookAll.Count > 0)
        {
            foreach (PacketHookHandler handler in packetHookAll)
            {
                handler(toProcess);
            }
        }
        if (packetHook.ContainsKey(toProcess.GetType()))
        {
            PacketHookHandler handler = packetHook[toProcess.GetType()];
            if (handler != null)
            {
                handler(toProcess);
            }
        }
    }

    public System.Action DisconnectHandler = () =>
    {

    };

    public static bool Connected()
    {
        return (SocketConnected() && Instance.NetworkState == NetState.ServerAuthed);
    }

    // checks socket status
    public static bool SocketConnected()
    {
        return (NetworkManager.Instance != null && NetworkManager.Instance.mSocket != null && NetworkManager.Instance.mSocket.Connected);
    }

    public void Awake()
    {
        DontDestroyOnLoad(this);
        instance = this;
    }

    public void Start()
    {
        NetworkState = NetState.None;
        OnSendCallback = OnSend;
        memoryStream = new MemoryStream(MessageBuffer, true);

    }

    /// <summary>
    /// forceLocal overrides any entry; with no entry and no forceLocal, the previous ConnectAddress
    /// and ConnectPort are reused. A host name, when present, is preferred over the numeric ip.
    /// </summary>
    public void ServerConnect(ServerEntry cse = null)
    {
        NetworkState = NetState.ServerConnecting;
        if (forceLocal)
        {
            this.ConnectAddress = LocalIp;
            this.ConnectPort = LocalPort;
        }
        else if (cse != null)
        {
            this.ConnectAddress = cse.host != null ? cse.host : cse.ip.ToString();
            this.ConnectPort = cse.port;
        }

        Debug.Log("Starting connection to Login Server " + ConnectAddress + "[" + ConnectPort + "]");
        ConnectImpl(ConnectAddress, ConnectPort);
    }

    public void AddConnectionFailCallback(ConnectFailCallback onDisconnectCallback, bool replaceOld)
    {
        if (replaceOld)
        {
            this.onDisconnectCallback = onDisconnectCallback;
        }
        else
        {
            this.onDisconnectCallback += onDisconnectCallback;
        }
    }

    public void setDisconnectState(int result, string message)
    {
        onDisconnectCallbackResult = result;
        onDisconnectCallbackMessage = message;
    }

    void EmptyCallback(int res, string mess)
    {
    }

    void ConnectImpl(string addressStr, int portnum)
    {

        InputBuffer.clear();

        try
        {
            IPAddress ipaddress;
            // The pattern is unanchored, so any string containing a dotted quad skips DNS; if
            // TryParse then fails, ipaddress stays null and the resulting exception reaches the
            // catch below.
            Match regexMatch = new Regex("\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}").Match(addressStr);

            if (!regexMatch.Success)
            {
                //get ip addr
                ipaddress = Dns.GetHostEntry(addressStr).AddressList[0];
            }
            else
            {
                IPAddress.TryParse(addressStr, out ipaddress);
            }

            if (ipaddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                mSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            }
            else
            {
                mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }

            IPEndPoint endPoint = new IPEndPoint(ipaddress, portnum);

            mSocket.SendTimeout = SOCKET_TIMEOUT;
            mSocket.ReceiveTimeout = SOCKET_TIMEOUT;

            if (mSocket.SendTimeout < SOCKET_TIMEOUT)
            {
                Debug.LogWarning("Socket timeout bug, expected: " + SOCKET_TIMEOUT + " got: " + mSocket.SendTimeout +
                                 " setting to the overvalues");
                mSocket.SendTimeout = SOCKET_TIMEOUT * 1000;
                mSocket.ReceiveTimeout = SOCKET_TIMEOUT * 1000;
            }

            Debug.Log("Begin connection to " + endPoint + " send timeout: " + mSocket.SendTimeout + "ms recv timeout: " +
                      mSocket.ReceiveTimeout + "ms");
            // Completion continues in OnConnect on a callback thread; the socket is passed as
            // state so OnConnect ends the connect on the same socket that started it.
            mSocket.BeginConnect(endPoint, OnConnect, mSocket);
        }
        catch (Exception e)
        {
            setDisconnectState(255, e.Message);
            OnDisconnect("catch in ConnectImpl: " + e.Message);
        }
    }

    void OnConnect(IAsyncResult asyncResult)
    {
        Socket mSocket = (Socket)asyncResult.AsyncState;

        try
        {
            mSocket.EndConnect(asyncResult);

            mSocket.NoDelay = true;

            if (!mSocket.Connected)
            {
                setDisconnectState(255, "Network Unavailable");
                Debug.Log(".client is not connected.");
                OnDisconnect("!connected in OnConnect ");
                return;
            }
            if(NetworkState==NetState.ServerConnecting){
                NetworkState = NetState.ServerConnected;
            }
            
            // Cancels any disconnect handling still pending from an earlier failure, then arms the
            // FixedUpdate watchdog, which EndReceiveData disarms when the first completion
            // arrives.
            onDisconnectEnabled = false;
            Debug.Log("Connected, receiving");
            checkReceiveTimeout = true;
            receiveStartTime = Constants.GTIME;
            BeginReceiveData();
        }
        catch (Exception e)
        {
            setDisconnectState(255, e.Message);
            Debug.LogError(e.StackTrace.ToString());
            OnDisconnect("catch in OnConnect: " + e.Message + "  netstate: " + NetworkState.ToString());
        }

    }

    void BeginReceiveData()
    {
        if (mSocket != null && mSocket.Connected)
        {
            mSocket.BeginReceive(RecvBuffer, 0, MAX_RCV_SIZE, SocketFlags.None, EndReceiveData, null);
        }
    }

    void EndReceiveData(IAsyncResult iar)
    {
        checkReceiveTimeout = false;
        try
        {
            int bytesReceived = mSocket.EndReceive(iar);

            if (bytesReceived == 0)
                throw new Exception("Server closed connection");

            lock (InputBuffer)
            {
                InputBuffer.put(RecvBuffer, 0, bytesReceived);

                // Decodes every complete frame now buffered, so one read can yield several
                // packets; a partial frame stays in InputBuffer for the next read.
                bool didSomething = false;
                do
                {
                    didSomething = ProcessInputBuffer();
                } while (didSomething);
            }

            BytesReceived += bytesReceived;

            BeginReceiveData();
        }
        catch (BufferOverflowException e)
        {
            Debug.LogError("BufferOverflowException: " + e.StackTrace);
            Disconnect();
        }
        catch (ThreadAbortException e)
        {
            Debug.Log("Receive thread finished " + e.Message);
            Disconnect();
        }
        catch (Exception e)
        {
            Debug.LogWarning("Exception in receive thread: " + e.Message + " " + e.StackTrace);
            Disconnect();
        }
    }

    void addInPacket(Packet pkt)
    {
        lock (in_packets)
        {
            in_packets.Enqueue(pkt);
        }
    }

    public void Disconnect()
    {
        if (mSocket == null)
            return;

        if (mSocket.Connected)
        {
            Debug.Log("Calling socket disconnect");
            mSocket.Disconnect(false);
        }

        if (mSocket != null)
        {
            mSocket.Close();
            mSocket = null;
        }

        OnDisconnect("Disconnect from server");
    }

    /// <summary>
    /// Writes the packet twice: once into PacketSizeCalculator to learn its size, then into a
    /// stream of exactly that size. Write must therefore produce the same bytes both times.
    /// </summary>
    public bool SendPacket(INetOutPacket packet)
    {
        if (SocketConnected())
        {
            PacketSizeCalculator calc = new PacketSizeCalculator();
            packet.Write(calc);
            ByteArrayOutputStream NetStream = new ByteArrayOutputStream(calc.PacketSize);
            packet.Write(NetStream);
            SendPacket(NetStream.GetData());
            return true;
        }
        Debug.LogError("Trying send packet to closed socket!!");
        return false;
    }

    public void SendPacket(byte[] dataToSend)
    {
        // The buffer must be at least 4 bytes long. Bytes 2–3 hold the packet id, which is read
        // only for the error log, and bytes 0–1 are overwritten with the total length, header
        // included, in BitConverter's byte order; a 10-byte buffer gets length 10.
        short packetID = BitConverter.ToInt16(dataToSend, 2);

        BitConverter.GetBytes((short)(dataToSend.Length)).CopyTo(dataToSend, 0);

        try
        {
            mSocket.BeginSend(dataToSend, 0, dataToSend.Length, 0, OnSendCallback, mSocket);
        }
        catch (SocketException e)
        {
            OnDisconnect("catch in SendPacket: " + e.Message + " packetID:" + packetID);
        }
    }

    private void OnSend(IAsyncResult SendResult)
    {
        Socket sock = (Socket)SendResult.AsyncState;

        try
        {
            int bytesSent = sock.EndSend(SendResult);

            if (bytesSent <= 0)
            {
                OnDisconnect("bytes<=0 in OnSend");
                return;
            }
        }
        catch (Exception e)
        {
            OnDisconnect("catch in OnSend: " + e.Message);
        }
    }

    /// <summary>
    /// Runs on the main thread from LateUpdate. The state switch must come before the final
    /// assignment to Disconnected: a failure while still ServerConnecting shows the no-connection
    /// message, and any later one shows the disconnected message.
    /// </summary>
    void OnDisconnectInUnityThread()
    {
        onDisconnectEnabled = false;
        if (onDisconnectCallback != null)
        {
            onDisconnectCallback(onDisconnectCallbackResult, onDisconnectCallbackMessage);
        }
        onDisconnectCallback = null;

        Debug.Log("OnDisconnectInUnityThread netState: " + NetworkState + " pckts: " + in_packets.Count);

		switch(NetworkState)
		{
		case NetState.ServerConnecting:
			GameStartPanel.NoNetworkConnnection();
			break;
		default:
			GameStartPanel.OnDisconnected();
			break;
		}

        DisconnectHandler();

		LeaderboardPanel.Clear();

		NetworkState = NetState.Disconnected;
    }


    /// <summary>
    /// Callable from any thread, because it only records the disconnect and clears pending data,
    /// leaving callbacks and UI to LateUpdate.
    /// </summary>
    void OnDisconnect(string debugString)
    {
        Debug.Log("NetworkManager::OnDisconnect() disconnect reason: " + debugString);

        if (onDisconnectCallback == null)
        {
            onDisconnectCallback += EmptyCallback;
        }

        onDisconnectEnabled = true;

        InputBuffer.clear();
        // Locked as in addInPacket and ProcessPackets, since this runs on callback threads too.
        lock (in_packets)
        {
            in_packets.Clear();
        }
    }

    bool checkReceiveTimeout = false;
    int receiveStartTime;

    void FixedUpdate()
    {
        if (mSocket != null)
        {
            if (checkReceiveTimeout)
            {
                // Example: connected at GTIME 10000 with nothing received by 15001, the difference
                // 5001 exceeds SOCKET_TIMEOUT and the socket is closed. That ends the pending
                // receive, whose failure sends EndReceiveData into Disconnect.
                if ((Constants.GTIME - receiveStartTime) > SOCKET_TIMEOUT)
                {
                    UnityEngine.Debug.LogError("Disconnected by receive timeout " + SOCKET_TIMEOUT + "ms");
                    checkReceiveTimeout = false;
					GameStartPanel.fastReconnect = true;
                    mSocket.Close();
                }
            }
        }

        ProcessPackets();
    }

    void LateUpdate()
    {
        if (onDisconnectEnabled == true)
        {
            OnDisconnectInUnityThread();
        }
        ProcessPackets();
    }

    /// <summary>
    /// Frame layout is a 2-byte length that counts itself, then a 2-byte packet id and the payload.
    /// A length of 10 needs 10 buffered bytes; the length bytes are dropped and the remaining 8 go
    /// to MessageBuffer. Returns false while fewer bytes are buffered than the frame needs.
    /// </summary>
    bool ProcessInputBuffer()
    {
        if (InputBuffer.Count < 2)
            return false;

        // The length is peeked, not consumed, so an incomplete frame leaves the buffer unchanged;
        // an out-of-range length throws to EndReceiveData, which disconnects.
        int length = InputBuffer.peekUShort();

        // a frame holds the 2-byte length and at least the 2-byte packet id
        if (length < 4 || length - 2 > MessageBuffer.Length)
            throw new InvalidDataException("Invalid packet length " + length);

        if (InputBuffer.Count < length)
            return false;

        InputBuffer.get();
        InputBuffer.get();

        length -= 2;

        // after this we are guaranteed to have at least one message
        memoryStream.Position = 0;
        memoryStream.SetLength(length);

        InputBuffer.get(MessageBuffer, length);

        // The frame is consumed even when it does not decode, so the frames after it still go out.
        ProcessPacketBuffer(MessageBuffer);
        return true;
    }

    /// <summary>
    /// The buffer starts with the 2-byte packet id. An unknown id or a read error is logged and
    /// returns false; the frame is dropped.
    /// </summary>
    bool ProcessPacketBuffer(byte[] buffer)
    {

        //take packet Id
        short packetId = BitConverter.ToInt16(buffer, 0);
        Packet pkt = Constants.getPacket(packetId);

        if (pkt != null)
        {
            try
            {
                //set the data inside of the packet
                //Skip the first 2 bytes, which are a the packet Id
                pkt.setData(buffer, 2);
                pkt.ReadImpl();
                // Detaches the packet from MessageBuffer, which the next frame overwrites, before
                // it is queued.
                pkt.setData(null, 0);
                addInPacket(pkt);
                return true;

            }
            catch (Exception ex)
            {
                Debug.LogError("Error " + ex.Message + " while reading packet " + packetId.ToString("X") + "\n" + ex.StackTrace);
            }
        }
        else
        {
            Debug.LogWarning("Unknown packet " + packetId.ToString("X"));
        }

        return false;
    }

    /// <summary>
    /// Runs on the main thread and drains the whole queue while holding its lock, so the receive
    /// thread waits in addInPacket until dispatch ends. Nothing is dispatched while the socket is
    /// not connected.
    /// </summary>
    void ProcessPackets()
    {
        if (!SocketConnected())
            return;

        if (in_packets != null)
        {
            lock (in_packets)
            {
                while (in_packets.Count > 0)
                {
                    Packet pkt = in_packets.Dequeue();
                    if (pkt != null)
                    {
                        pkt.Process();
                        ProcessNetPacket(pkt);
                    }
                }
                // Example: with the last ping at GTIME 20000, at 25001 the difference exceeds
                // PING_INTERVAL, so pingtime becomes 25001 and out_Ping is sent; this happens only
                // in ServerAuthed.
                if (Constants.GTIME - pingtime > PING_INTERVAL && NetworkState == NetState.ServerAuthed)
                {
                    pingtime = Constants.GTIME;
                    SendPacket(new out_Ping());
                }
            }
        }
    }

    void OnDestroy()
    {
        Debug.Log("NetworkManager End");

        if (mSocket != null)
        {
            mSocket.Close();
        }
    }

    /// <summary>
    /// Measures the round trip from the last ping: a ping sent at 25001 and this call at 25081 give
    /// CurrentPing 80.
    /// </summary>
    public void Pong()
    {
        CurrentPing = Constants.GTIME - pingtime;
    }
}
