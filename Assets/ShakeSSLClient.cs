/*
 * Keeps one TLS connection to a host and exchanges framed messages over it. Connect resolves the
 * hostname asynchronously and tries each resolved address in turn over TCP. It then runs the TLS
 * client handshake, validated against an embedded root certificate. On success it raises
 * ConnectionEvent with CONNECTED and starts the read loop. Outgoing messages go through a queue
 * that is drained one asynchronous write at a time, guarded by raiseLock and the _is_writing flag.
 * Incoming bytes are fed into the current Message, which reassembles a 16-byte header plus two
 * UTF-8 bodies across reads and raises RecvEvent when a message is whole; read or write failures
 * call Disconnect and raise DISCONNECTED.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ShakeSSLClient
{
    /// <summary>
    /// Values passed to ConnectionEvent. NONE is never raised by this class; the others are raised
    /// from the asynchronous callbacks, which can run on a thread other than the caller's.
    /// </summary>
    public enum ConnectionStatus
    {
        NONE,
        CONNECTED,
        CONNECTION_FAILED,
        DISCONNECTED,
    };

    /// <summary>
    /// Sixteen-bit codes that fit Message.type1 and type2. Nothing in this class reads or writes
    /// them; Message carries only the raw ushort values.
    /// </summary>
    public enum PacketType : ushort
    {
        PACKET_CONNECT                       = 0xFFFF,

        PACKET_HELLO                         = 0,
        PACKET_KEEP_ALIVE_PING				 = 10,
        PACKET_INVALID_REQUEST				 = 100,
        PACKET_ERROR_IN_PACKET				 = 101,
        
        PACKET_AUTH                          = 5000,
        PACKET_AUTH_RESPONSE				 = 5001,
        
        PACKET_USERINFO_CHANGED              = 5010,
        PACKET_USERINFO_CHANGED_DONE         = 5011,

        PACKET_CHAT_REGISTER				 = 6000,
        PACKET_CHAT_REGISTER_DONE			 = 6001,
        PACKET_CHAT_UNREGISTER				 = 6002,
        PACKET_CHAT_UNREGISTER_DONE			 = 6003,
        
        PACKET_CHAT_GET_INFO				 = 6004,
        PACKET_CHAT_INFO					 = 6005,
        
        PACKET_CHAT_SENDALL					 = 6006,
        PACKET_CHAT_SENDALL_DONE			 = 6007,
        PACKET_CHAT_SENDALL_BROADCAST		 = 6008,

        PACKET_CHAT_SEND_PRIVATE             = 6009,
        PACKET_CHAT_SEND_PRIVATE_DONE        = 6010,
        PACKET_CHAT_SEND_PRIVATE_BROADCAST   = 6011,

        PACKET_PCHAT_SEND                    = 6100,
        PACKET_PCHAT_SEND_DONE               = 6101,
        PACKET_PCHAT_SEND_BROADCAST          = 6102,
        PACKET_PCHAT_INFO                    = 6103,

        PACKET_CHAT_END						 = 9999
    }
    
    /// <summary>
    /// Set by Connect. It is the TLS target host for the handshake, and OnVerifyCertificate matches
    /// it against the certificate's CN.
    /// </summary>
    public string _hostname;
    /// <summary>
    /// Used for the first endpoint and for every queued fallback endpoint.
    /// </summary>
    public int _port;

    /// <summary>
    /// Serializes event subscription, and makes every access to _pending_write_queue and
    /// _is_writing happen under the same lock.
    /// </summary>
    private readonly object raiseLock = new object();

    //event
    public delegate void ConnectionDelegate(ShakeSSLClient client, ConnectionStatus status);
    private ConnectionDelegate connectionEvent;
    /// <summary>
    /// Subscriptions can race with callbacks on other threads, so add and remove take raiseLock.
    /// </summary>
    public event ConnectionDelegate ConnectionEvent
    {
        add
        {
            lock (raiseLock)
            {
                this.connectionEvent += value;
            }
        }
        remove
        {
            lock (raiseLock)
            {
                this.connectionEvent -= value;
            }
        }
    }

    public delegate void ReceivedMessageDelegate(ShakeSSLClient client, Message msg);
    private ReceivedMessageDelegate recvEvent;
    public event ReceivedMessageDelegate RecvEvent
    {
        add
        {
            lock (raiseLock)
            {
                this.recvEvent += value;
            }
        }
        remove
        {
            lock (raiseLock)
            {
                this.recvEvent -= value;
            }
        }
    }

    private SslStream sslStream;
    private TcpClient sslTcpClient;

    /// <summary>
    /// Resolved endpoints after the first, in DNS order. OnConnect takes the next one from here
    /// each time a connect attempt fails.
    /// </summary>
    private Queue _pending_address_queue;

    /// <summary>
    /// Every read lands in the single 1460-byte _buf, so the next read may be issued only after the
    /// previous buffer has been parsed.
    /// </summary>
    public ShakeSSLClient()
    {
        _pending_address_queue = new Queue();
        _pending_write_queue = new Queue();
        _buf = new byte[1460];
    }

    /// <summary>
    /// Only starts DNS resolution and returns. The rest of the connection runs from
    /// GetHostAddressesCallback.
    /// </summary>
    public void Connect(string hostname, int port)
    {
        _hostname = hostname;
        _port = port;

        List<IPAddress> addrs = new List<IPAddress>();
        Dns.BeginGetHostAddresses(hostname, new System.AsyncCallback(GetHostAddressesCallback), addrs);
    }

    /// <summary>
    /// While sslStream is null, SendRemaining returns at once and the message stays queued until a
    /// later Send or write completion drains the queue.
    /// </summary>
    public void Send(Message msg)
    {
        lock (raiseLock)
        {
            //queue
            _pending_write_queue.Enqueue(msg);
            SendRemaining();
        }
    }

    /// <summary>
    /// Raises no event itself; callers that detect failure raise DISCONNECTED after calling it.
    /// Nulling sslStream makes SendRemaining and RecvStart do nothing and makes RecvHandle skip
    /// EndRead. Queued outgoing messages are kept.
    /// </summary>
    public void Disconnect()
    {
        dLog.Debug("Disconnect Disconnect Disconnect Disconnect Disconnect ");
        
        //close stream
        if (null != sslStream)
        {
            sslStream.Close();
            sslStream = null;
        }
       
        //close client
        if (null != sslTcpClient)
        {
            sslTcpClient.Close();
            sslTcpClient = null;
        }
    }

    ///////////////////////////////////////////////////////
    //send
    Queue _pending_write_queue;
    /// <summary>
    /// True while a BeginWrite is outstanding. SslStream does not allow overlapping writes, so at
    /// most one message is in flight.
    /// </summary>
    bool _is_writing;
    /// <summary>
    /// Callers hold raiseLock. Each call starts at most one write; Send_Handle calls it again to
    /// chain the next queued message.
    /// </summary>
    void SendRemaining()
    {
        if (null == sslStream) return;
        if (_is_writing) return;
        if (_pending_write_queue.Count <= 0) return;

        Message msg = (Message)_pending_write_queue.Dequeue();
        // getBytes caches its result on the Message, so enqueuing the same instance twice sends
        // the same bytes.
        byte[] buf = msg.getBytes();

        _is_writing = true;
        sslStream.BeginWrite(buf, 0, buf.Length, new System.AsyncCallback(Send_Handle), sslStream);
        sslStream.Flush();
    }
    /// <summary>
    /// Completes a write, clears _is_writing and, on success, starts the next queued write. A
    /// failed EndWrite tears the connection down and reports DISCONNECTED.
    /// </summary>
    void Send_Handle(IAsyncResult result)
    {
        bool isError = false;
        try
        {
            if (null != sslStream)
            {
                sslStream.EndWrite(result);
            }
        }
        catch (Exception e)
        {
            isError = true;
            dLog.Analyze("[ShakeSSLClient] Exception", e);
        }
        lock (raiseLock)
        {
            _is_writing = false;
        }
        // _is_writing is cleared first; otherwise SendRemaining would return immediately and the
        // queue would stall.
        if (!isError)
        {
            lock (raiseLock)
            {
                SendRemaining();
            }
        }
        else
        {
            this.Disconnect();
            if (null != connectionEvent)
            {
                connectionEvent(this, ConnectionStatus.DISCONNECTED);
            }
        }
    }

    //recv
    byte[] _buf;
    /// <summary>
    /// Message being reassembled. It is created after the handshake and replaced after each
    /// complete message, because a Message keeps its own parse state.
    /// </summary>
    Message _cur_message;
    /// <summary>
    /// Keeps exactly one read outstanding. RecvHandle calls it again only after it has consumed the
    /// whole buffer.
    /// </summary>
    void RecvStart()
    {
        //q recv
        if (null != sslStream)
        {
            sslStream.BeginRead(_buf, 0, 1460, new System.AsyncCallback(RecvHandle), _buf);
        }
    }
    /// <summary>
    /// EndRead returning 0 means the remote side closed the stream. That case, like an exception,
    /// falls through to the disconnect branch below.
    /// </summary>
    void RecvHandle(IAsyncResult result)
    {
        bool isError = false;
        int bytes = 0;
        try
        {
            if (null != sslStream)
            {
                bytes = sslStream.EndRead(result);
            }
            else
            {
                bytes = 0;
            }

        }
        catch (Exception e)
        {
            isError = true;
            dLog.Analyze("[ShakeSSLClient] Exception", e);
        }

        if (!isError && bytes > 0)
        {
            int begin = 0;

            // receivedBytes returns (next read position, bytes still needed). With 40 bytes
            // holding a 16+10-byte message plus 14 bytes of the next, the first call returns (26,
            // 0) and raises RecvEvent. The second call, on a new Message, copies the 14 partial
            // header bytes and returns (40, 2), ending the loop.
            while (begin < bytes)
            {
                try
                {
                    Pair<int, int> b = _cur_message.receivedBytes(_buf, begin, bytes - begin);
                    begin = b.First;
                    int remaining = b.Second;
                    if (0 == remaining)
                    {
                        //msg == complete Msg!
                        //invoke
                        if (null != recvEvent)
                        {
                            recvEvent(this, _cur_message);
                        }

                        // A fresh Message is needed because the completed one has is_header_parsed
                        // set and holds its buffer.
                        _cur_message = new Message();
                    }
                }
                catch (System.Exception e)
                {
                    dLog.Analyze("[ShakeSSLClient] Exception", e);
                    this.Disconnect();
                    if (null != connectionEvent)
                    {
                        connectionEvent(this, ConnectionStatus.DISCONNECTED);
                    }
                    // After this break, RecvStart finds sslStream null and issues no further read.
                    break;
                }
            }
            //continue recv
            RecvStart();
        }
        else if (isError || null != sslStream)
        {
            this.Disconnect();
            if (null != connectionEvent)
            {
                connectionEvent(this, ConnectionStatus.DISCONNECTED);
            }
        }
    }

    //connect
    void GetHostAddressesCallback(IAsyncResult result)
    {
        IPAddress[] ipAddrs;
        try
        {
            ipAddrs = Dns.EndGetHostAddresses(result);
        }
        catch (System.Exception e)
        {
            dLog.Analyze("[ShakeSSLClient] Exception", e);
            ipAddrs = new IPAddress[0];
        }

        IPEndPoint endPoint = null;

        for (int i = 0; i < ipAddrs.Length; ++i)
        {
            IPAddress ipAddress = new IPAddress(ipAddrs[i].GetAddressBytes());

            if (0 == i)
            {
                endPoint = new IPEndPoint(ipAddress, _port);
            }
            else
            {
                _pending_address_queue.Enqueue(new IPEndPoint(ipAddress, _port));
            }
        }

        if (null != endPoint)
        {
            Connect(endPoint); 
        }
        else
        {
            if (null != connectionEvent)
            {
                connectionEvent(this, ConnectionStatus.CONNECTION_FAILED);
            }
        }
    }
    /// <summary>
    /// Uses endPoint.Address with _port, the same port stored in the endpoint.
    /// </summary>
    void Connect(IPEndPoint endPoint)
    {            
        sslTcpClient = new TcpClient();
        sslTcpClient.BeginConnect(endPoint.Address, _port, new System.AsyncCallback(OnConnect), sslTcpClient);
    }
    /// <summary>
    /// On failure it retries with the next queued endpoint, recursing through this callback. For
    /// three addresses where the first two refuse, the third is tried, and only if it also fails is
    /// CONNECTION_FAILED raised, once.
    /// </summary>
    void OnConnect(IAsyncResult result)
    {
        bool isCompleted = false;

        try
        {
            sslTcpClient.EndConnect(result);

            isCompleted = true;
        }
        catch (System.Exception e)
        {
            dLog.Analyze("[ShakeSSLClient] Exception", e);
        }

        if ((isCompleted))
        {
            // Turns on TCP keep-alive probes for the connection.
            sslTcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            sslTcpClient.Client.Blocking = true;
            // leaveInnerStreamOpen is false, so closing sslStream also closes the network stream.
            // Certificate checks go to OnVerifyCertificate and client-certificate choice to
            // SelectLocalCertificate.
            sslStream = new SslStream(
                sslTcpClient.GetStream(),
                false,
                new RemoteCertificateValidationCallback(OnVerifyCertificate),
                new LocalCertificateSelectionCallback(SelectLocalCertificate)
                );

            // _hostname is passed as the target host and reaches SelectLocalCertificate as
            // targetHost.
            sslStream.BeginAuthenticateAsClient(_hostname, new AsyncCallback(OnClientHandshakeCompleted), sslStream);

            //q handshake
        }
        else
        {
            if (_pending_address_queue.Count > 0)
            {
                IPEndPoint a = (IPEndPoint)_pending_address_queue.Dequeue();

                sslTcpClient = new TcpClient();
                sslTcpClient.BeginConnect(a.Address, _port, new System.AsyncCallback(OnConnect), sslTcpClient);
            }
            else
            {
                dLog.DebugAsync("Error While Connecting");
                if (null != connectionEvent)
                {
                    connectionEvent(this, ConnectionStatus.CONNECTION_FAILED);
                }
            }
        }
    }
    //handshake
    void OnClientHandshakeCompleted(IAsyncResult result)
    {
        // Here isCompleted is set to true when EndAuthenticateAsClient throws, so the success
        // branch requires it to be false.
        bool isCompleted = false;

        if(null == sslStream)
            dLog.DebugAsync("sslStream == null");
        else
            dLog.DebugAsync("sslStream != null");

        try
        {
            sslStream.EndAuthenticateAsClient(result);
        }
        catch (System.Exception e)
        {
            dLog.Analyze("[ShakeSSLClient] Exception", e);
            isCompleted = true;
        }

        // Success also requires the negotiated stream to be both signed and encrypted.
        if (sslStream.IsSigned && sslStream.IsEncrypted && (!isCompleted))
        {
            dLog.DebugAsync("Handshake Completed");
            if (null != connectionEvent)
            {
                connectionEvent(this, ConnectionStatus.CONNECTED);
            }

            // RecvHandle needs a Message to parse into before the first read completes.
            _cur_message = new Message();

            RecvStart();
        }
        else
        {
            // A failed handshake closes stream and socket and reports CONNECTION_FAILED rather
            // than DISCONNECTED.
            sslStream.Close();
            sslTcpClient.Close();

            dLog.DebugAsync("Error While Handshaking");
            if (null != connectionEvent)
            {
                connectionEvent(this, ConnectionStatus.CONNECTION_FAILED);
            }
        }
    }

    //validate certification
    private bool OnVerifyCertificate(object sender,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    SslPolicyErrors sslPolicyErrors)
    {
        // Does not use sslPolicyErrors. The server certificate is accepted only when it builds a
        // chain ending at the embedded root and a CN in its subject matches _hostname; any
        // exception rejects it.
        lock (this)
        {
            try
            {
                // Base64 body of the pinned root certificate without header lines.
                // FromBase64String skips the embedded newlines.
                string rootCertificate
                    = "MIIDYjCCAkoCCQDw8n9fgMuW7jANBgkqhkiG9w0BAQsFADBzMQswCQYDVQQGEwJL\n" +
                      "UjEOMAwGA1UECAwFU2VvdWwxDzANBgNVBAcMBlNlb2NobzEUMBIGA1UECgwLZG9v\n" +
                      "dWIsIEluYy4xFzAVBgNVBAsMDkluZnJhc3RydWN0dXJlMRQwEgYDVQQDDAtkb291\n" +
                      "YiwgSW5jLjAeFw0xNTA5MDIxMzE2NDVaFw00MzA4MDYxMzE2NDVaMHMxCzAJBgNV\n" +
                      "BAYTAktSMQ4wDAYDVQQIDAVTZW91bDEPMA0GA1UEBwwGU2VvY2hvMRQwEgYDVQQK\n" +
                      "DAtkb291YiwgSW5jLjEXMBUGA1UECwwOSW5mcmFzdHJ1Y3R1cmUxFDASBgNVBAMM\n" +
                      "C2Rvb3ViLCBJbmMuMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA9Plm\n" +
                      "+eFxE/Vz+5qeWk/A/qwOodmcY4P7aJx/zod5LOBnja2sYoGVwhVYzZ6Tx0JpoZls\n" +
                      "4Q4//V0Q5SrYoXfQnPEIoVkN4hz8bgstGTiMcGWknFJTgKwWLdQnMu7YhxxYmdV5\n" +
                      "5/CzLuPixZOBNZCW2oyTH+vdW7j1BQ0fFf+gJ5w2O0bG6RHDrIilI497OOw4OleU\n" +
                      "mxkZOaIubl0IJ5qo363LNkYxLqaw6Ze+Tn5ju9fnY0xbtvikGiSFV844xesn2uj6\n" +
                      "bhLSPBELH1WVAS3qOeE/T0ZwSe7nCXBRub/2U1/doqpb+xN/2pWMJCVIGLdKqObT\n" +
                      "BDxpgWgZQ1QIh4e0TwIDAQABMA0GCSqGSIb3DQEBCwUAA4IBAQBpmZfE7baCinQx\n" +
                      "Qiw2gJFdgu/S7vLQuF3RjQNGvgO3NKmCotZ9OPBpfFeqjCUk3ksBmf740Z4NGlGe\n" +
                      "EbjH5CDiBqL8CfZ3nTvh++Uw0KmNBRKP6X5AREB5ZidcL94ij2atBLOM51RXSURL\n" +
                      "w39Qf9YgmndsQc5hhwspYdn/NPX1k5wJCMoMZMTlZnBH/1dY6Ju7hP5Lj1jSVrHC\n" +
                      "cP8JFFqn0fpvGNoVQEmn1CXtJCyJRJDzhv/cUv3d4oF1o66aIKNS6AtguuPk9yND\n" +
                      "/1idUQKTBOn75qZmPryY6NiG9N+HTFMzkx2dB38vFSFHJkw6EESkzyLmFclwoFup\n" +
                      "4+E3bLz+";
                
                byte[] rawData = System.Convert.FromBase64String(rootCertificate);
                X509Certificate2 root = new X509Certificate2(rawData);
                
                X509Chain verifierChain = new X509Chain();
                // ExtraStore lets the chain builder find the root without it being in the system
                // store, and AllowUnknownCertificateAuthority lets Build succeed although the
                // system does not trust it. Revocation is not checked.
                verifierChain.ChainPolicy.ExtraStore.Add(root);
                verifierChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                verifierChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                verifierChain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
               
                if (verifierChain.Build(new X509Certificate2(certificate)))
                {
                    // Because an unknown authority is allowed, Build can succeed with other roots
                    // too; comparing the last chain element's thumbprint to the embedded root pins
                    // the chain to it.
                    bool chained = 
                       verifierChain.ChainElements[verifierChain.ChainElements.Count - 1].Certificate.Thumbprint ==
                       root.Thumbprint;

                    if (chained)
                    {
                        // A subject such as "CN=*.a.b, O=Org" splits into "CN=*.a.b" and " O=Org".
                        // The CN part splits on '=' to give "*.a.b", which is passed to Wildcard
                        // and tested against _hostname.
                        string[] subject = certificate.Subject.Split(',');
                        for (int i = 0; i < subject.Length; ++i)
                        {
                            if (subject[i].Contains("CN="))
                            {
                                string[] cn = subject[i].Split('=');
                                Wildcard w = new Wildcard(cn[1]);

                                if (w.IsMatch(_hostname))
                                    return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (System.Exception e)
            {
                dLog.Analyze("[ShakeSSLClient] Exception", e);
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the first local certificate whose Issuer string exactly equals one of
    /// acceptableIssuers. Otherwise it returns the first local certificate, or null when there are
    /// none, in which case no client certificate is sent.
    /// </summary>
    private X509Certificate SelectLocalCertificate(
		object sender,
		string targetHost,
		X509CertificateCollection localCertificates,
		X509Certificate remoteCertificate,
		string[] acceptableIssuers
	)
    {
        dLog.Debug("Client is selecting a local certificate.");
        if (acceptableIssuers != null &&
            acceptableIssuers.Length > 0 &&
            localCertificates != null &&
            localCertificates.Count > 0)
        {
            // Use the first certificate that is from an acceptable issuer.
            foreach (X509Certificate certificate in localCertificates)
            {
                string issuer = certificate.Issuer;
                if (Array.IndexOf(acceptableIssuers, issuer) != -1)
                    return certificate;
            }
        }
        if (localCertificates != null &&
            localCertificates.Count > 0)
            return localCertificates[0];

        return null;
    }


    ////////////////////////////////////////
    public class Message
    {
        /// <summary>
        /// Header layout in the machine's byte order (BitConverter): bytes 0-1 type1, 2-3 type2,
        /// 4-7 check value 0x588C, 8-11 body1 length, 12-15 body2 length. body1 then body2 follow
        /// as UTF-8.
        /// </summary>
        public UInt16 type1;
        public UInt16 type2;

        public UInt32 body1_len;

        public UInt32 body2_len;

        public string body1;
        public string body2;

        /// <summary>
        /// On send, the cached encoding. On receive, the reassembly buffer, with bytes_incr
        /// counting how many of its bytes are filled.
        /// </summary>
        public byte[] bytes;
        public int bytes_incr;

        /// <summary>
        /// Switches receivedBytes from header mode to body mode once the 16 header bytes are in.
        /// </summary>
        private bool is_header_parsed;

        public Message()
        {

        }

        /// <summary>
        /// Lengths are UTF-8 byte counts, not character counts. For body1 "hi" and no body2 the
        /// buffer is 16 + 2 = 18 bytes. Once built, the result is cached, so later changes to the
        /// bodies are not sent.
        /// </summary>
        public byte[] getBytes()
        {
            if (null != bytes)
                return bytes;

            uint size = 16;
            if (null != body1 && body1.Length > 0)
            {
                body1_len = (UInt32)System.Text.Encoding.UTF8.GetByteCount(body1);
                size += body1_len;
            }

            if (null != body2 && body2.Length > 0)
            {
                body2_len = (UInt32)System.Text.Encoding.UTF8.GetByteCount(body2);
                size += body2_len;
            }

            bytes = new byte[size];

            int ptr = 0;
            // Receivers compare this value and throw InvalidMessageException on a mismatch.
            UInt32 chkval = 0x588C;

            Buffer.BlockCopy(BitConverter.GetBytes(type1), 0, bytes, ptr, 2);
            ptr += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(type2), 0, bytes, ptr, 2);
            ptr += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(chkval), 0, bytes, ptr, 4);
            ptr += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(body1_len), 0, bytes, ptr, 4);
            ptr += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(body2_len), 0, bytes, ptr, 4);
            ptr += 4;

            if(body1_len > 0)
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(body1), 0, bytes, ptr, (int)body1_len);
            ptr += (int)body1_len;
            if (body2_len > 0)
                Buffer.BlockCopy(Encoding.UTF8.GetBytes(body2), 0, bytes, ptr, (int)body2_len);

            return bytes;
        }

        /// <summary>
        /// Consumes at most size bytes from recv starting at begin and never reads past this
        /// message's end, leaving trailing bytes for the next Message. It returns (position after
        /// the last consumed byte, bytes still missing); 0 means complete, with body1 and body2
        /// decoded.
        /// </summary>
        public Pair<int, int> receivedBytes(byte[] recv, int begin, int size)
        { 
            int recv_ptr = begin;
            int recv_size_chk_ptr = begin + size;

            // Before the header is parsed, both lengths are 0, so len is 16.
            int len = 16 + (int)body1_len + (int)body2_len;

            if(null == bytes)
            {
                bytes = new byte[16];
                bytes_incr = 0;
            }
            int remaining = len - bytes_incr;

            while(recv_ptr != recv_size_chk_ptr)
            {
                if (false == is_header_parsed)
                {
                    int remaining_header = 16 - bytes_incr;

                    // Partial header: all bytes are kept and remaining becomes what the header
                    // still lacks. For example, with bytes_incr 0 and size 10, remaining is 6.
                    if (remaining_header > size)
                    {
                        remaining = remaining_header - size;
                        Buffer.BlockCopy(recv, recv_ptr, bytes, bytes_incr, size);
                        recv_ptr += size;
                        bytes_incr += size;

                        break;
                    }

                    Buffer.BlockCopy(recv, recv_ptr, bytes, bytes_incr, remaining_header);
                    bytes_incr += remaining_header;
                    recv_ptr += remaining_header;

                    int ptr = 0;

                    type1 = BitConverter.ToUInt16(bytes, ptr);
                    ptr += 2;
                    type2 = BitConverter.ToUInt16(bytes, ptr);
                    ptr += 2;
                    UInt32 chkval = BitConverter.ToUInt16(bytes, ptr);
                    ptr += 4;
                    body1_len = BitConverter.ToUInt16(bytes, ptr);
                    ptr += 4;
                    body2_len = BitConverter.ToUInt16(bytes, ptr);
                    ptr += 4;

                    // The exception reaches RecvHandle, which disconnects and raises DISCONNECTED.
                    if (chkval != 0x588C)
                    {
                        throw new InvalidMessageException("Chkval Mismatch");
                    }

                    is_header_parsed = true;

                    // The full length is now known. size is reduced by the header bytes just
                    // taken, so the body branch compares against what is left of this chunk.
                    len = 16 + (int)body1_len + (int)body2_len;
                    remaining = len - bytes_incr;
                    size -= remaining_header;
                    // A message with both lengths 0 completes here, leaving body1 and body2 null.
                    if (0 == remaining)
                        break;

                    // Grows the buffer to the full message length while keeping the 16 header
                    // bytes already copied.
                    System.Array.Resize(ref bytes, len);
                    continue;
                }
                else
                {
                    //body parse mode
                    if (remaining > size)
                    {
                        // Partial body: the whole chunk is kept. With len 26, bytes_incr 16 and
                        // size 4, remaining becomes 6.
                        remaining = len - bytes_incr - size;
                        Buffer.BlockCopy(recv, recv_ptr, bytes, bytes_incr, size);
                        recv_ptr += size;
                        bytes_incr += size;
                        break;
                    }
                    else
                    {
                        //body parsing complete
                        int copylen = len - bytes_incr;
                        // Copies only up to the message end; any extra bytes are left for the
                        // caller through the returned position.
                        remaining = 0;

                        Buffer.BlockCopy(recv, recv_ptr, bytes, bytes_incr, copylen);
                        recv_ptr += copylen;
                        bytes_incr += copylen;

                        // body1 starts at offset 16 and body2 at 16 + body1_len.
                        if(body1_len > 0)
                            body1 = Encoding.UTF8.GetString(bytes, 16, (int)body1_len);

                        if(0 != body2_len)
                            body2 = Encoding.UTF8.GetString(bytes, 16 + (int)body1_len, (int)body2_len);

                        //complete!
                        break;
                    }

                }
            }

            return new Pair<int, int>(recv_ptr, remaining);
        }

        /// <summary>
        /// Thrown for framing errors found while parsing a received header.
        /// </summary>
        [Serializable()]
        public class InvalidMessageException : System.Exception
        {
            public InvalidMessageException() { }
            public InvalidMessageException(string message) : base(message) { }
            public InvalidMessageException(string message, System.Exception inner) : base (message, inner) { }
            protected InvalidMessageException(
                SerializationInfo info,
                StreamingContext context
            ) { }
        }
    }
}
