/*
 * Checks the login client and the realm box connection (HTTPRequest) against small servers on
 * loopback. LoginBox serves canned HTTP replies per path on a background thread, and NextResult
 * polls the client until a call finishes. The login test checks how error statuses and ERROR lines
 * become return codes and localized messages, then repeats a call after the box has stopped. Two
 * raw-socket tests cover a refused connect and a TLS reply whose body comes in two writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using KingdomsClient;
using Xunit;

namespace Kingdoms.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// A login box on loopback: answers each POST from the replies given per path, with its
        /// status.
        /// </summary>
        private sealed class LoginBox : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Address reads back after Start.
            /// </summary>
            private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly Dictionary<string, (int Status, string Body)> Replies = new Dictionary<string, (int, string)>();

            public LoginBox()
            {
                m_listener.Start();
                // A background thread keeps a blocked accept from holding the test process open.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Address { get { return "localhost:" + ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = m_listener.AcceptTcpClient())
                        using (NetworkStream stream = client.GetStream())
                        {
                            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                            // The request line is like "POST /Validate HTTP/1.1", so the second
                            // space-separated field is the path used to look up Replies.
                            string path = reader.ReadLine().Split(' ')[1];
                            int length = 0;
                            // Headers end at the first empty line. Only Content-Length is kept,
                            // and it stays 0 when the header is absent.
                            for (string line = reader.ReadLine(); line != ""; line = reader.ReadLine())
                            {
                                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                    length = int.Parse(line.Substring(15).Trim());
                            }
                            char[] form = new char[length];
                            // The whole form is read before replying. A single Read may return
                            // fewer characters than asked, so the offset moves by each count until
                            // it reaches length.
                            for (int read = 0; read < length; read += reader.Read(form, read, length - read)) { }
                            (int Status, string Body) reply = Replies[path];
                            byte[] body = Encoding.UTF8.GetBytes(reply.Body);
                            // Content-Length is the UTF-8 byte count of the body, not its
                            // character count. "Connection: close" matches the socket closing when
                            // the using block ends.
                            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + reply.Status + " X\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            public void Dispose()
            {
                // Stopping the listener makes the pending AcceptTcpClient throw, which ends Serve
                // through its catch.
                m_listener.Stop();
            }
        }

        private static LoginClient.LoginCallResult NextResult(LoginClient client)
        {
            // The client is polled up to 500 times with 10 ms sleeps, so about five seconds pass
            // before TimeoutException.
            for (int i = 0; i < 500; ++i)
            {
                LoginClient.LoginCallResult result = client.Update();
                if (result != null)
                    return result;
                Thread.Sleep(10);
            }
            throw new TimeoutException();
        }

        [Fact]
        public void FailedCallsCarryTheirErrors()
        {
            // The address outlives the box, so a later client can target a port where nothing
            // listens any more.
            string address;
            using (LoginBox box = new LoginBox())
            {
                address = box.Address;
                // Each ERROR line maps in order to one localized message, so two lines give two
                // IDs in GetErrorMessages.
                box.Replies["/Validate"] = (403, "ERROR=not_active\nERROR=General_Message_Timeout\n");
                box.Replies["/RefreshSession"] = (500, "oops");
                box.Replies["/ResendActivationEmail"] = (200, "ERROR=NO_SUCH_CODE\n");
                LoginClient client = new TWASLoginClient(box.Address);

                // Each call is awaited before the next starts, so each result belongs to the call
                // just made.
                client.Validate("tk");
                LoginClient.LoginCallResult validate = NextResult(client);
                client.RefreshSession("s1");
                LoginClient.LoginCallResult refresh = NextResult(client);
                client.ResendActivationEmail("a@b.example");
                LoginClient.LoginCallResult resend = NextResult(client);

                Assert.Equal(LoginClient.ReturnCode.UserIsDisabled, validate.Result);
                Assert.True(validate.IsUserDisabled);
                Assert.Equal(new[] { LocalizedStringID.Login_Message_Resp_not_active, LocalizedStringID.General_Message_Timeout }, validate.GetErrorMessages());
                Assert.Equal(LoginClient.ReturnCode.Unknown, refresh.Result);
                Assert.Equal(LocalizedStringID.Login_Message_UnknownError, refresh.GetFirstError());
                Assert.Equal(LocalizedStringID.Login_Message_UnknownError, resend.GetFirstError());
            }

            // The box is disposed by now, so this connect fails and the result carries the
            // disconnected message.
            LoginClient closed = new TWASLoginClient(address);
            closed.StartTrial();
            Assert.Equal(LocalizedStringID.General_Message_Disconnected, NextResult(closed).GetFirstError());
        }

        /// <summary>A realm box connection (HTTPRequest) to a port where no box listens reports the
        /// failed connect as an error.</summary>
        [Fact]
        public void ARefusedBoxConnectionIsReportedAsAnError()
        {
            TcpListener box = new TcpListener(IPAddress.Loopback, 0);
            box.Start();
            int port = ((IPEndPoint)box.LocalEndpoint).Port;
            // The port was free a moment ago and is closed now, so connecting to it is refused.
            box.Stop();
            BlockingCollection<string> errors = new BlockingCollection<string>();
            HTTPRequest request = HTTPRequest.Create();
            request.OnError = (message, response) => errors.Add(message);

            request.Connect("localhost", port);

            string error;
            // TryTake waits up to 10 seconds for the error raised on the connection's thread.
            Assert.True(errors.TryTake(out error, 10000));
            Assert.Equal("General_Message_Disconnected", error);
        }

        /// <summary>A box's reply whose body comes in two writes reaches the client whole.</summary>
        [Fact]
        public void ABoxReplyInTwoWritesIsReceivedWhole()
        {
            TcpListener box = new TcpListener(IPAddress.Loopback, 0);
            box.Start();
            new Thread(() =>
            {
                // The self-signed certificate is valid from one day before now to one day after,
                // so clock skew does not fail the handshake.
                using (RSA rsa = RSA.Create(2048))
                using (X509Certificate2 made = new CertificateRequest("CN=GALDAVIA_Server", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)))
                using (TcpClient client = box.AcceptTcpClient())
                using (SslStream ssl = new SslStream(client.GetStream()))
                {
                    ssl.AuthenticateAsServer(X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null));
                    // Content-Length 10 equals "hello" plus "world". The first write carries the
                    // head and five body bytes, and the sleep keeps the last five bytes apart.
                    foreach (string part in new[] { "HTTP/1.1 200 OK\r\nContent-Length: 10\r\n\r\nhello", "world" })
                    {
                        ssl.Write(Encoding.ASCII.GetBytes(part));
                        ssl.Flush();
                        Thread.Sleep(500);
                    }
                }
            }) { IsBackground = true }.Start();
            BlockingCollection<string> received = new BlockingCollection<string>();
            HTTPRequest request = HTTPRequest.Create();
            // Only the first BytesRead bytes of the buffer hold the reply.
            request.OnReceive = (message, response) => received.Add(Encoding.ASCII.GetString(response.Bytes, 0, response.BytesRead));

            request.Connect("127.0.0.1", ((IPEndPoint)box.LocalEndpoint).Port);

            string body;
            Assert.True(received.TryTake(out body, 10000));
            // One callback with all ten bytes shows the body was reassembled before delivery.
            Assert.Equal("helloworld", body);
            box.Stop();
        }
    }
}
