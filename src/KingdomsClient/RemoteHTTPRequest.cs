/*
 * Keeps one persistent HTTP/1.1 connection to a host and port, sends GET queries over it and
 * delivers response bodies through delegate callbacks. Connect begins an asynchronous TCP connect
 * guarded by a timer; whichever of ConnectCompleted and the timer first clears m_connectPending
 * goes on, and the timer retries up to MaximumConnectionAttempts times. ConnectCompleted wraps the
 * stream in TLS unless the port is 80, then Connected marks the state, starts the asynchronous
 * read loop and sends the queries queued while disconnected. ReadCompleted hands each buffer to
 * ParsePacket, which alternates CheckHTTPHeader and ParsePayload, raises OnReceive for each body
 * or chunk and reads synchronously when data is short. Failures on connect, write and read end in
 * Disconnect, which empties the queue, closes the streams and calls OnClose.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Timers;

namespace KingdomsClient
{
    /// <summary>
    /// Abstract connection type used by WebRequest. Create is its factory here and always returns a
    /// RemoteHTTPRequest.
    /// </summary>
    public abstract class HTTPRequest
    {
        public enum ConnectionState
        {
            Disconnected  = 0,
            Connecting    = 1,
            Connected     = 2,
            Error         = 3
        }

        /// <summary>
        /// Each of these is invoked with a message string and an HTTPResponse. They can run on
        /// thread-pool threads, since they are raised from async completions and from the timer.
        /// </summary>
        public IoCompletedDelegate      OnError;
        public IoCompletedDelegate      OnReceive;
        public IoCompletedDelegate      OnSend;
        public ConnectionClosedDelegate OnClose;

        public abstract bool IsConnected
        {
            get;
        }

        public abstract void Disconnect();
        public abstract bool IsInState(ConnectionState state);

        public abstract void Connect(string host, int port);
        public abstract void SendQuery(string query);

        protected HTTPRequest()
        {
        }

        public static HTTPRequest Create()
        {
            return new RemoteHTTPRequest();
        }
    }

    /// <summary>
    /// Serves both as the read buffer and as the body handed to OnReceive. Bytes is the capacity,
    /// and BytesRead counts how many of its bytes hold data.
    /// </summary>
    public class HTTPResponse
    {
        public byte[] Bytes;

        public string Request;

        public int BytesRead;

        public int    Code;
        public string Message;

        public HTTPResponse(int bufferSize)
        {
            Bytes = new byte[bufferSize];
        }

        /// <summary>
        /// Builds a status-only response. The error and success paths here pass size 0, so Bytes is
        /// empty.
        /// </summary>
        public static HTTPResponse CreateResponse(int error, string message, int size)
        {
            HTTPResponse response = new HTTPResponse(size);
            response.Code = error;
            response.Message = message;
            return response;
        }
    }

    public class RemoteHTTPRequest : HTTPRequest
    {
        /// <summary>
        /// When m_sslStream is non-null, TLS is in use. Every read and write checks it first and
        /// falls back to m_netStream.
        /// </summary>
        private NetworkStream m_netStream;
        private SslStream m_sslStream;
        
        private TcpClient m_tcpClient;

        /// <summary>
        /// Read and written under m_connectionStateLock so the timer, async callbacks and callers
        /// all see one value.
        /// </summary>
        private ConnectionState m_connectionState;

        private string m_host;

        private int m_port;

        private int m_responseCode;

        private string m_responseMessage;

        /// <summary>
        /// Holds queries sent before the connection reached Connected. Connected drains the queue,
        /// and Disconnect clears it.
        /// </summary>
        private readonly Queue<string> m_storedQueries;

        private readonly object m_storedQueriesQueueLock;
        private readonly object m_connectionStateLock;

        const int MaximumConnectionAttempts = 5; 
        /// <summary>
        /// 15000 ms, or 15 s. It bounds the connect timer, the TcpClient ReceiveTimeout and the TLS
        /// handshake read.
        /// </summary>
        const double ConnectionTimeoutInMSec = 15000;

        System.Timers.Timer m_connectionTimeoutTimer;
        /// <summary>
        /// Starts at 0 and is only incremented by the timer's retry path, which compares it against
        /// MaximumConnectionAttempts.
        /// </summary>
        int m_attemptedConnections;

        /// <summary>
        /// Set once a query containing the marker checked in SendQuery is sent. Until then,
        /// IsConnected is false and most queries are not written.
        /// </summary>
        bool m_connectMessageSent;

        /// <summary>
        /// True from Connect until either ConnectCompleted or the timer claims it under the state
        /// lock, so only one of them acts on a given attempt.
        /// </summary>
        bool m_connectPending;

        /// <summary>
        /// Content-Length of the latest header. It is reset to 0 on each header parse and stays 0
        /// when the header is absent.
        /// </summary>
        int m_contentLength;

        /// <summary>
        /// 262144 bytes. This is the capacity of each read buffer and so the largest response or
        /// chunk that ParsePayload accepts.
        /// </summary>
        const int IncomingBufferSize = 1024*256;

        public RemoteHTTPRequest()
        {
            m_storedQueries    = new Queue<string>();
            m_connectionStateLock = new object();
            m_storedQueriesQueueLock = new object();
            m_connectionState  = ConnectionState.Disconnected;
            m_attemptedConnections = 0;
            m_connectMessageSent = false;
        }

        /// <summary>
        /// An open socket alone is not enough: the marker query must also have been sent.
        /// </summary>
        public override bool IsConnected
        {
            get { return m_tcpClient != null && m_tcpClient.Connected && m_connectMessageSent; }
        }

        /// <summary>
        /// Copies the state under the lock and compares it outside, so the lock is held only
        /// briefly.
        /// </summary>
        public override bool IsInState(ConnectionState state)
        {
            ConnectionState current;
            lock (m_connectionStateLock)
            {
                current = m_connectionState;
            }
            return current == state;
        }

        /// <summary>
        /// The queue is emptied before the reset, so nothing stored is sent on a later connection.
        /// OnClose runs last, with the host and port of this connection, which lets WebRequest drop
        /// its entry.
        /// </summary>
        public override void Disconnect()
        {
            lock (m_storedQueriesQueueLock)
            {
                m_storedQueries.Clear();
            }

            ResetNetworkConnectionState();

            if (OnClose != null)
            {
                OnClose.Invoke(m_host, m_port);
            }
        }

        /// <summary>
        /// Only acts from Disconnected, so calls made while connecting or connected are ignored.
        /// The state change and m_connectPending are set together under the lock before any async
        /// work begins.
        /// </summary>
        public override void Connect(string host, int port)
        {
            if (!IsInState(ConnectionState.Disconnected))
            {
                return;
            }

            lock (m_connectionStateLock)
            {
                m_connectionState = ConnectionState.Connecting;
                m_connectPending = true;
            }

            // Each attempt, including a timer retry, gets a new TcpClient because
            // ResetNetworkConnectionState closes and nulls the old one.
            m_tcpClient = new TcpClient();

            m_host = host;
            m_port = port;
            
            // The timer starts before the connect, so that a connect completing at once stops it.
            m_connectionTimeoutTimer = new Timer();
            // Elapsed fires on a thread-pool thread once the interval passes without the connect
            // callback having claimed m_connectPending.
            m_connectionTimeoutTimer.Interval = ConnectionTimeoutInMSec;
            m_connectionTimeoutTimer.Elapsed += new ElapsedEventHandler(m_connectionTimeoutTimer_Elapsed);
            m_connectionTimeoutTimer.Enabled = true;
            m_connectionTimeoutTimer.Start();

            try
            {
                m_tcpClient.ReceiveTimeout = (int)ConnectionTimeoutInMSec;
                // Passes this instance as the async state, which ConnectCompleted reads back from
                // AsyncState.
                m_tcpClient.BeginConnect(host, port, ConnectCompleted, this);
            }
            catch (Exception)
            {
                // A synchronous throw from BeginConnect undoes the attempt and reports it as a
                // disconnect without firing OnClose.
                m_connectionTimeoutTimer.Close();
                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                    m_tcpClient = null;
                }

                m_connectionState = ConnectionState.Disconnected;

                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
                return;
            }
        }

        /// <summary>
        /// Before Connected, the query is queued and sent later by Connected. Once connected, the
        /// query is turned into a GET request and written asynchronously, with WriteCompleted
        /// finishing it.
        /// </summary>
        public override void SendQuery(string query)
        {
            if (!IsInState(ConnectionState.Connected))
            {
                lock (m_storedQueriesQueueLock)
                {
                    m_storedQueries.Enqueue(query);
                }

                return;
            }

            // The marker is matched on the lower-cased query, so its case does not matter. Once it
            // is seen, IsConnected can report true and later queries are written.
            if (query.ToLower().Contains("order=msg+0%0a"))
            {
                m_connectMessageSent = true;
            }

            // Apart from the exception below, queries reaching this point before the marker return
            // without being written or queued.
            if (!m_connectMessageSent)
            {
                if (query.Contains("getcrestsetup"))
                {
                    // we let this method through because our initial contact to crest
                    // does not accept an 'a' parameter
                }
                else
                {
                    return;
                }
            }

            byte[] bytes = CreateRequestFromQueryString(query);
            // The bytes travel in an HTTPResponse, which is passed as the async state of the
            // write.
            HTTPResponse response = new HTTPResponse(bytes.Length);
            
            System.Buffer.BlockCopy(bytes, 0, response.Bytes, 0, bytes.Length);
            
            // One write at a time: the stored queries go out from the connect's thread while the game
            // sends from its own, and an SslStream refuses a write begun while another is pending.
            lock (m_storedQueriesQueueLock)
            try
            {
                if (m_sslStream != null)
                {
                    m_sslStream.BeginWrite(response.Bytes, 0, response.Bytes.Length, WriteCompleted, response);
                }
                else
                {
                    m_netStream.BeginWrite(response.Bytes, 0, response.Bytes.Length, WriteCompleted, response);
                }
            }
            catch (Exception)
            {
                // A write that fails to start closes the connection and reports it through
                // OnError.
                Disconnect();
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        void m_connectionTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the timer so it fires only once; a System.Timers.Timer otherwise repeats at
            // every interval.
            Timer timer = sender as Timer;
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Close();
                m_connectionTimeoutTimer = timer;
            }
            
            // If ConnectCompleted already claimed the attempt, the timer does nothing.
            lock (m_connectionStateLock)
            {
                if (!m_connectPending)
                {
                    return;
                }
                m_connectPending = false;
            }

            // ResetNetworkConnectionState sets Disconnected first; without it, Connect would
            // return at once. With the counter starting at 0, up to five retries run before the
            // timeout is reported.
            if (m_attemptedConnections < MaximumConnectionAttempts)
            {
                ++m_attemptedConnections;
                ResetNetworkConnectionState();
                Connect(m_host, m_port);
            }
            else
            {
                // After the last retry, the connection is closed and OnError gets
                // General_Message_Timeout.
                Disconnect();

                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Timeout", HTTPResponse.CreateResponse(500, "General_Message_Timeout", 0));
                }
            }
        }

        /// <summary>
        /// Completion of BeginConnect. It proceeds only if it claims m_connectPending first, so a
        /// connect finishing after a timeout or a reset stops at that check.
        /// </summary>
        private void ConnectCompleted(IAsyncResult ar)
        {
            RemoteHTTPRequest request = (RemoteHTTPRequest)ar.AsyncState;
            if (request == null)
            {
                return;
            }
            
            lock (request.m_connectionStateLock)
            {
                if (!request.m_connectPending)
                {
                    return;
                }
                request.m_connectPending = false;
            }

            try
            {
                // EndConnect rethrows the connect failure, for example a refused connection or an
                // unresolved host, which is reported as a disconnect.
                request.m_tcpClient.EndConnect(ar);
            }
            catch (Exception)
            {
                request.Disconnect();
                if (request.OnError != null)
                {
                    request.OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
                return;
            }

            if (!request.m_tcpClient.Connected)
            {
                request.Disconnect();
                return;
            }

            // The stream comes from this instance's m_tcpClient, which is the same object passed
            // as AsyncState in Connect.
            request.m_netStream = m_tcpClient.GetStream();
            request.m_sslStream = null;
            
            // Infinite limits keep the always-pending read on an idle keep-alive connection from
            // timing out.
            request.m_netStream.ReadTimeout  = System.Threading.Timeout.Infinite;
            request.m_netStream.WriteTimeout = System.Threading.Timeout.Infinite;
            
            // Any port other than 80 gets TLS on top of the network stream.
            if (m_port != 80)
            {
                ServicePointManager.ServerCertificateValidationCallback += CertificatePolicy.ServerCertificateValidationCallback;

                // leaveInnerStreamOpen is true, so closing the SslStream does not close
                // m_netStream, and ResetNetworkConnectionState closes each stream itself.
                request.m_sslStream = new SslStream(request.m_netStream, true, CertificatePolicy.ServerCertificateValidationCallback);
                request.m_sslStream.ReadTimeout = (int)ConnectionTimeoutInMSec;
                try
                {
                    // The handshake runs synchronously on this callback thread and is bounded by
                    // the 15 s ReadTimeout set above. A failed handshake closes the connection and
                    // reports General_Message_SSL_Auth_Error.
                    request.m_sslStream.AuthenticateAsClient("GALDAVIA_Server", null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                }
                catch (Exception)
                {
                    request.Disconnect();

                    if (request.OnError != null)
                    {
                        request.OnError.Invoke("General_Message_SSL_Auth_Error", HTTPResponse.CreateResponse(500, "General_Message_SSL_Auth_Error", 0));
                    }
                    return;
                }

                // The stream counts as valid only when it is signed, encrypted and authenticated;
                // otherwise it is treated like a failed handshake.
                if (!request.m_sslStream.IsSigned || !request.m_sslStream.IsEncrypted || !request.m_sslStream.IsAuthenticated)
                {
                    request.Disconnect();

                    if (request.OnError != null)
                    {
                        request.OnError.Invoke("General_Message_SSL_Auth_Error", HTTPResponse.CreateResponse(500, "General_Message_SSL_Auth_Error", 0));
                    }
                    return;
                }

                // After the handshake, the timeouts are lifted to match the network stream, for
                // the same idle-read reason.
                request.m_sslStream.ReadTimeout = System.Threading.Timeout.Infinite;
                request.m_sslStream.WriteTimeout = System.Threading.Timeout.Infinite;
            }

            // Reached only after TCP, and TLS where it is used, have succeeded.
            request.Connected();
        }

        private void Connected()
        {
            // The connect has already claimed m_connectPending, so the timer is stopped and
            // dropped here.
            if (m_connectionTimeoutTimer != null)
            {
                m_connectionTimeoutTimer.Enabled = false;
                m_connectionTimeoutTimer.Close();
                m_connectionTimeoutTimer = null;
            }

            if (!m_tcpClient.Connected)
            {
                Disconnect();
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Timeout", HTTPResponse.CreateResponse(500, "General_Message_Timeout", 0));
                    return;
                }
            }

            lock (m_connectionStateLock)
            {
                m_connectionState = ConnectionState.Connected;
            }

            // Reading starts before the queued queries go out, so a read is pending for their
            // responses.
            StartReading();

            lock (m_storedQueriesQueueLock)
            {
                // The count is taken once at the start. SendQuery now sees Connected and writes
                // instead of re-queueing, and the queue lock it takes is simply re-entered because
                // this thread already holds it.
                int queryCount = m_storedQueries.Count;
                for (int i = 0; i < queryCount; ++i)
                {
                    // A query that throws is skipped so the remaining queries still go out.
                    try
                    {
                        string query = m_storedQueries.Dequeue();
                        SendQuery(query);
                    }
                    catch (Exception)
                    {
                    }
                }

                m_storedQueries.Clear();
            }
        }

        /// <summary>
        /// Ends the write on whichever stream began it and reports success through OnSend with a
        /// status-only 200. A failed write closes the connection and reports through OnError.
        /// </summary>
        private void WriteCompleted(IAsyncResult ar)
        {
            try
            {
                if (m_sslStream != null)
                {
                    m_sslStream.EndWrite(ar);
                    m_sslStream.Flush();
                }
                else
                {
                    m_netStream.EndWrite(ar);
                    m_netStream.Flush();
                }

                if (OnSend != null)
                {
                    OnSend.Invoke("OK", HTTPResponse.CreateResponse(200, "OK", 0));
                }
            }
            catch (Exception)
            {
                Disconnect();
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// For example, query "/q?x=1" on host "h" gives "GET /q?x=1 HTTP/1.1", then the Host,
        /// Accept, User-Agent and keep-alive headers and a blank line, encoded as UTF-8.
        /// </summary>
        private byte[] CreateRequestFromQueryString(string query)
        {
            StringBuilder request = new StringBuilder(512);
            request.Append("GET ");
            request.Append(query);
            request.Append(" HTTP/1.1\r\n");
            request.Append("Host: ");
            request.Append(m_host);
            request.Append("\r\n");
            request.Append("Accept: text/*, text/html, text/html;level=1, */*\r\n");
            request.Append("User-Agent:GALDAVIA/Kingomds\r\n");
            request.Append("Connection: keep-alive\r\n");
            request.Append("\r\n");

            return Encoding.UTF8.GetBytes(request.ToString());
        }	

        /// <summary>
        /// Begins one asynchronous read into a fresh 256 KiB buffer, because the callers here pass
        /// no response. ReadCompleted calls it again after each packet, so only one read is
        /// outstanding. It does nothing once the state leaves Connected, which ends the loop after
        /// Disconnect.
        /// </summary>
        private void StartReading(HTTPResponse response = null)
        {
            if (!IsInState(ConnectionState.Connected))
            {
                return;
            }

            if (response == null)
            {
                response = new HTTPResponse(IncomingBufferSize);
            }
            
            try
            {
                if (m_sslStream != null)
                {
                    m_sslStream.BeginRead(response.Bytes, response.BytesRead, response.Bytes.Length, ReadCompleted, response);
                }
                else
                {
                    m_netStream.BeginRead(response.Bytes, response.BytesRead, response.Bytes.Length, ReadCompleted, response);
                }
            }
            catch (Exception)
            {
                Disconnect();
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Completion of the read begun by StartReading. It adds the received byte count to the
        /// buffer, parses the data, and then either starts the next read or disconnects once a
        /// response is complete.
        /// </summary>
        private void ReadCompleted(IAsyncResult ar)
        {
            try
            {
                if (ar == null || ar.AsyncState == null)
                {
                    Disconnect();
                    // Reached only with a missing async state.
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    return;
                }

                HTTPResponse response = ar.AsyncState as HTTPResponse;

                if (response == null)
                {
                    Disconnect();
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    return;
                }
                
                if (m_sslStream != null)
                {
                    // EndRead returning 0 means the peer closed the connection; ParsePayload then
                    // throws, and the catch below reports it.
                    response.BytesRead += m_sslStream.EndRead(ar);
                }
                else
                {
                    response.BytesRead += m_netStream.EndRead(ar);
                }

                if (ParsePacket(response))
                {
                    StartReading();
                }
                else
                {
                    Disconnect();
                }
            }
            catch (SocketException se)
            {
                // WouldBlock is treated as transient: a new read starts instead of closing the
                // connection.
                if (se.SocketErrorCode == SocketError.WouldBlock)
                {
                    StartReading();
                }
                else
                {
                    Disconnect();
                    if (OnError != null)
                    {
                        OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    }
                }
            }
            catch (Exception)
            {
                Disconnect();
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
            }
        }

        /// <summary>
        /// Walks the buffer from index 0, with one header check and one payload step on each pass.
        /// It returns true when a chunked response needs more data from a later read, and false
        /// when the response is complete, which makes ReadCompleted disconnect. One connection
        /// therefore serves until a full response arrives.
        /// </summary>
        private bool ParsePacket(HTTPResponse response)
        {
            int position = 0;
            bool finished = false;

            while (!finished)
            {
                // Check for HTTP header
                bool lastPacket;
                position = CheckHTTPHeader(response, position, out lastPacket);
                position = ParsePayload(response, position, lastPacket, out finished);
                // A chunk that ends exactly at the data read keeps the loop reading. The next
                // buffer then starts with a chunk-size line rather than 'H', so it is parsed as
                // the next chunk. When data remains, the loop continues with the next chunk in the
                // same buffer.
                if (position == response.BytesRead && !finished)
                {
                    return true;
                }
            }
            return false;
        }

        private int CheckHTTPHeader(HTTPResponse response, int position, out bool chunked)
        {
            // A buffer that does not start with 'H' is taken as the continuation of a chunked
            // body: chunked is set true and position is left unchanged.
            if (response.Bytes[position] != 'H')
            {
                chunked = true;
                return position;
            }

            // If no blank line is found, the whole buffer counts as header.
            int endHTTPPosition = response.BytesRead;

            // Scans from index 0, not from position, for the CR LF CR LF pair that ends the
            // headers.
            for (int i = 0; i < response.BytesRead - 4; ++i)
            {
                if (response.Bytes[i]   == 13 && 
                    response.Bytes[i+1] == 10 &&
                    response.Bytes[i+2] == 13 &&
                    response.Bytes[i+3] == 10)
                {
                    endHTTPPosition = i;
                    break;
                }
            }

            // Holds the header text from position up to, but not including, that blank line.
            byte[] headerbytes = new byte[endHTTPPosition - position];
            Buffer.BlockCopy(response.Bytes, position, headerbytes, 0, headerbytes.Length);
            string header = Encoding.UTF8.GetString(headerbytes);

            string[] headerLines = header.Split('\n');
            bool lastPacket = false;
            m_contentLength = 0;
            for (int i = 0; i < headerLines.Length; ++i)
            {
                // For the status line "HTTP/1.1 404 Not Found\r", parts[1] gives code 404.
                // Substring starts at the first word after the code, and Trim drops the "\r",
                // which leaves "Not Found".
                if (i == 0 && headerLines[0].Substring(0, 4) == "HTTP")
                {
                    string[] parts = headerLines[0].Split(' ');

                    if (parts.Length > 2)
                    {
                        m_responseCode = Convert.ToInt32(parts[1]);
                        m_responseMessage = headerLines[0].Substring(headerLines[0].IndexOf(parts[2])).Trim();
                    }
                }
                else
                {
                    string lowLine = headerLines[i].Trim().ToLower();
                    if (lowLine.StartsWith("content-length:"))
                    {
                        // "content-length:" is 15 characters, so Substring(15) leaves the number.
                        // If parsing fails, TryParse leaves m_contentLength at 0.
                        Int32.TryParse(lowLine.Substring(15).Trim(), out m_contentLength);
                    }
                    // Despite its name, lastPacket becomes true when the headers announce chunked
                    // transfer encoding, and it is returned through chunked.
                    if (lowLine.Contains("transfer-encoding") && lowLine.Contains("chunked"))
                    {
                        lastPacket = true;
                    }
                }
            }

            chunked = lastPacket;
            // Returns the index of the first body byte: a blank line found at 120 gives 124. The
            // result is capped at BytesRead when no blank line was found.
            return Math.Min(endHTTPPosition + 4, response.BytesRead);
        }
        
        /// <summary>
        /// Consumes either one whole body or one chunk starting at position, hands a copy to
        /// OnReceive, and returns the position just past what it consumed. finished tells
        /// ParsePacket whether the response is over.
        /// </summary>
        private int ParsePayload(HTTPResponse response, int position, bool chunked, out bool finished)
        {
            if (m_responseCode == 0)
            {
                m_responseCode = 200; // assume success if the response code is missing and there's data
            }

            // The throw is caught in ReadCompleted, which closes the connection and reports
            // General_Message_Disconnected.
            if (response.BytesRead == 0)
            {
                throw new Exception("Connection lost, read 0 bytes");
            }

            if (String.IsNullOrEmpty(m_responseMessage))
            {
                m_responseMessage = "OK";
            }

            if (!chunked)
            {
                // Blocks on ReadMore until Content-Length bytes follow the headers or the buffer
                // is full. For example, headers ending at 124 with Content-Length 500 need
                // BytesRead to reach 624. With no Content-Length, the bound is position itself, so
                // nothing more is read.
                while (response.BytesRead < position + m_contentLength && response.BytesRead < response.Bytes.Length)
                {
                    ReadMore(response);
                }

                // Copies everything from position to BytesRead, so bytes past Content-Length that
                // arrived in the same read are included in the body.
                HTTPResponse newResponse = new HTTPResponse(response.BytesRead - position);
                
                newResponse.BytesRead = newResponse.Bytes.Length;
                Buffer.BlockCopy(response.Bytes, position, newResponse.Bytes, 0, newResponse.BytesRead);
                newResponse.Code = m_responseCode;
                newResponse.Message = m_responseMessage;

                if (OnReceive != null)
                {
                    OnReceive.Invoke(m_responseMessage, newResponse);
                }

                finished = true;
                return response.BytesRead;
            }

            // chunked data
            int endPacketInformationPosition = -1;
            // Finds the CR LF ending the chunk-size line, reading more until it is present.
            while (endPacketInformationPosition < 0)
            {
                for (int i = position; i < response.BytesRead-1; ++i)
                {
                    if (response.Bytes[i] == 13 && response.Bytes[i + 1] == 10)
                    {
                        endPacketInformationPosition = i;
                        break;
                    }
                }

                if (endPacketInformationPosition < 0)
                {
                    ReadMore(response);
                }
            }

            byte[] packetDataBytes = new byte[endPacketInformationPosition - position];
            Buffer.BlockCopy(response.Bytes, position, packetDataBytes, 0, packetDataBytes.Length);
            string packetData = Encoding.UTF8.GetString(packetDataBytes);

            // The size line is hexadecimal: "1f4" gives 500. A line that is not plain hex makes
            // Parse throw, which ReadCompleted turns into Disconnect and OnError.
            int byteLength = Int32.Parse(packetData, System.Globalization.NumberStyles.HexNumber);
            position = endPacketInformationPosition + 2;
            // Rejects a chunk that cannot fit in the rest of the buffer. For example, with 262144
            // bytes of capacity and position 100, any size over 262044 is reported and the
            // connection is closed.
            if (byteLength < 0 || position > response.Bytes.Length || byteLength > response.Bytes.Length - position)
            {
                if (OnError != null)
                {
                    OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                }
                Disconnect();
                finished = true;
                return response.BytesRead;
            }

            if (byteLength > 0)
            {
                try
                {
                    // Waits for the chunk data plus its trailing CR LF. For example, position 10
                    // with size 500 needs BytesRead to reach 512.
                    while (response.BytesRead < (position + byteLength + 2))
                    {
                        ReadMore(response);
                    }
                }
                catch (Exception)
                {
                    if (OnError != null)
                    {
                        OnError.Invoke("General_Message_Disconnected", HTTPResponse.CreateResponse(500, "General_Message_Disconnected", 0));
                    }
                    Disconnect();
                    finished = true;
                    return response.BytesRead;
                }

                HTTPResponse newResponse = new HTTPResponse(byteLength);
                newResponse.BytesRead = byteLength;
                Buffer.BlockCopy(response.Bytes, position, newResponse.Bytes, 0, newResponse.BytesRead);
                newResponse.Code = m_responseCode;
                newResponse.Message = m_responseMessage;
                if (OnReceive != null)
                {
                    OnReceive.Invoke(m_responseMessage, newResponse);
                }
                // More chunks follow, so ParsePacket keeps going.
                finished = false;
            }
            else
            {
                // A zero-size chunk marks the end of the chunked response.
                finished = true;
            }

            // Skips the data and its trailing CR LF. For the final zero-size chunk, this skips the
            // closing blank line.
            position += byteLength + 2;
            return position;
        }

        /// <summary>
        /// Synchronous read into the unused tail of the buffer on the calling callback thread. A
        /// return of 0 or less throws, which ends in Disconnect.
        /// </summary>
        private void ReadMore(HTTPResponse response)
        {
            int read;
            if (m_sslStream != null)
            {
                read = m_sslStream.Read(response.Bytes, response.BytesRead, response.Bytes.Length - response.BytesRead);
            }
            else
            {
                read = m_netStream.Read(response.Bytes, response.BytesRead, response.Bytes.Length - response.BytesRead);
            }

            if (read <= 0)
            {
                throw new Exception("Connection lost, read 0 bytes");
            }

            response.BytesRead += read;
        }

         /// <summary>
         /// Under the state lock, marks the state Disconnected first, then closes the timer, the
         /// TLS stream, the network stream and the socket, and clears both flags. A stale timer or
         /// connect callback then finds m_connectPending false and stops.
         /// </summary>
         private void ResetNetworkConnectionState()
        {
            lock(m_connectionStateLock)
            {
                m_connectionState = ConnectionState.Disconnected;

                if (m_connectionTimeoutTimer != null)
                {
                    m_connectionTimeoutTimer.Enabled = false;
                    m_connectionTimeoutTimer.Close();
                    m_connectionTimeoutTimer = null;
                }

                if (m_sslStream != null)
                {
                    m_sslStream.Close();
                    m_sslStream = null;
                }

                if (m_netStream != null)
                {
                    m_netStream.Close();
                    m_netStream = null;
                }

                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                    m_tcpClient = null;
                }

                m_connectMessageSent = false;
                m_connectPending = false;
            }
        }
    }
}
