/*
 * Routes URL-based requests to one shared HTTPRequest per host and port, kept in a locked static
 * dictionary keyed "host:port". Send parses the URL, fetches or creates the entry, replaces its
 * callbacks with the caller's and connects it if it is disconnected, then hands over the query,
 * which the request queues until connected. Each entry's OnClose points back at this class, so a
 * closed connection removes itself and the next Send starts a new one. Port 80 becomes 443 both in
 * URL parsing and in Disconnect, so both paths build the same key for a host.
 */
using System;
using System.Collections.Generic;

namespace KingdomsClient
{
    public static class WebRequest
    {
        /// <summary>
        /// Guarded by ms_requestsLock. Keys are host and port joined by a colon, for example
        /// "game:443".
        /// </summary>
        private static readonly Dictionary<string, HTTPRequest> ms_requests = new Dictionary<string, HTTPRequest>();
        private static readonly object                          ms_requestsLock = new object();

        /// <summary>
        /// Every callback, OnClose included, is cleared before each Disconnect. Otherwise OnClose
        /// would remove entries from ms_requests during the enumeration, which throws. The
        /// dictionary is cleared as a whole afterwards instead.
        /// </summary>
        public static void DisconnectAll()
        {
            lock (ms_requestsLock)
            {
                foreach (KeyValuePair<string, HTTPRequest> request in ms_requests)
                {
                    HTTPRequest localRequest = request.Value;
                    localRequest.OnClose = null;
                    localRequest.OnError = null;
                    localRequest.OnReceive = null;
                    localRequest.OnSend = null;
                    localRequest.Disconnect();
                }

                ms_requests.Clear();
            }
        }

        /// <summary>
        /// Uses GetExistingRequest, so checking a URL never creates an entry. The result is true
        /// only once the connection has sent its marker query.
        /// </summary>
        public static bool IsConnected(string url)
        {
            string host;
            int port;
            string query;
            GetUrlParts(url, out host, out port, out query);

            if (host == null)
            {
                return false;
            }

            HTTPRequest request = GetExistingRequest(host, port);

            if (request != null)
            {
                return request.IsConnected;
            }

            return false;
        }

        /// <summary>
        /// Accepts "host" or "host:port". A bare host means 80, which becomes 443, and a
        /// non-numeric port returns without doing anything. GetRequest creates an entry if none
        /// exists, and the Disconnect below fires OnClose, which removes it again.
        /// </summary>
        public static void Disconnect(string domainAndPort)
        {
            string host;
            int port;


            string[] parts = domainAndPort.Split(':');
            if (parts.Length == 2)
            {
                host = parts[0];
                try
                {
                    port = Convert.ToInt32(parts[1]);
                }
                catch (Exception)
                {
                    return;
                }
            }
            else
            {
                host = domainAndPort;
                port = 80;
            }

            if (port == 80)
            {
                port = 443;
            }

            HTTPRequest request = GetRequest(host, port);
            if (request != null)
            {
                // Only OnClose is kept, so the entry leaves the registry without the previous
                // caller's handlers hearing about it.
                request.OnClose = OnClose;
                request.OnError = null;
                request.OnReceive = null;
                request.OnSend = null;
                request.Disconnect();
            }
        }

        public static void Send(string url, IoCompletedDelegate onError, IoCompletedDelegate onReceive, IoCompletedDelegate onSend)
        {
            string host;
            int port;
            string query;
            GetUrlParts(url, out host, out port, out query);

            // An unparsable URL reports "Invalid query" to onError, if one was given, and goes no
            // further.
            if (host == null && onError != null)
            {
                onError.Invoke("Invalid query", HTTPResponse.CreateResponse(500, "Invalid query", 0));
            }
            if (host == null)
            {
                return;
            }
            Send(host, port, query, onError, onReceive, onSend);
        }

        private static void Send(string host, int port, string path, IoCompletedDelegate onError, IoCompletedDelegate onReceive, IoCompletedDelegate onSend)
        {
            HTTPRequest request = GetRequest(host, port);
            // The latest caller's delegates replace the earlier ones, so results on a shared
            // connection go to whoever sent last.
            request.OnError = onError;
            request.OnReceive = onReceive;
            request.OnSend = onSend;
            request.OnClose = OnClose;

            // Connect only starts connecting. The SendQuery that follows queues the path until
            // Connected sends it.
            if (request.IsInState(HTTPRequest.ConnectionState.Disconnected))
            {
                try
                {
                    request.Connect(host, port);
                }
                catch (Exception)
                {
                    // Only an exception escaping Connect lands here, and it is reported to onError
                    // as 404.
                    SendError(404, "Unable to connect to server", onError);
                    return;
                }
            }

            request.SendQuery(path);
        }

        static private void SendError(int error, string message, IoCompletedDelegate errorHandler)
        {
            if (errorHandler != null)
            {
                errorHandler.Invoke(message, HTTPResponse.CreateResponse(error, message, 0));
            }
        }

        private static HTTPRequest GetExistingRequest(string host, int port)
        {
            string modulePlusPort = host + ":" + port;
            lock (ms_requestsLock)
            {
                if (ms_requests.ContainsKey(modulePlusPort))
                {
                    return ms_requests[modulePlusPort];
                }
            }
            return null;
        }

        /// <summary>
        /// Get-or-create under one lock, so two threads asking for the same key share one request.
        /// </summary>
        private static HTTPRequest GetRequest(string host, int port)
        {
            HTTPRequest request;
            string modulePlusPort = host + ":" + port;
            lock (ms_requestsLock)
            {
                if (ms_requests.ContainsKey(modulePlusPort))
                {
                    return ms_requests[modulePlusPort];
                }

                request = HTTPRequest.Create();
                ms_requests.Add(modulePlusPort, request);
            }
            
            return request;
        }

        /// <summary>
        /// Invoked by a request's Disconnect, so the next Send for the same host and port gets a
        /// new request.
        /// </summary>
        private static void OnClose(string host, int port)
        {
            string modulePlusPort = host + ":" + port;
            lock (ms_requestsLock)
            {
                if (ms_requests.ContainsKey(modulePlusPort))
                {
                    ms_requests.Remove(modulePlusPort);
                }
            }
        }

        private static void GetUrlParts(string url, out string host, out int port, out string query)
        {
            if (url.Substring(0, 7) != "http://" &&
                url.Substring(0, 8) != "https://")
            {
                host = null;
                port = 0;
                query = null;
                return;
            }

            string localurl = url.Substring(url.StartsWith("https") ? 8 : 7);

            int queryStart = localurl.IndexOf('/');
            string hostpart = queryStart == -1 ? localurl : localurl.Substring(0, queryStart);
            query = queryStart == -1 ? "/" : localurl.Substring(queryStart);

            // A host part with more than one colon is taken whole as the host.
            string[] parts = hostpart.Split(':');

            if (parts.Length == 2)
            {
                host = parts[0];

                try
                {
                    port = Convert.ToInt32(parts[1]);
                }
                catch (Exception)
                {
                    // A non-numeric port nulls the host, so callers treat the URL as invalid.
                    host = null;
                    port = 0;
                    return;
                }
            }
            else
            {
                host = hostpart;
                port = (url[5] == 's') ? 443 : 80;
            }

            // Port 80, explicit or defaulted, becomes 443, matching Disconnect(string) so both
            // build the same key.
            if (port == 80)
            {
                port = 443;
            }
        }
    }

}
