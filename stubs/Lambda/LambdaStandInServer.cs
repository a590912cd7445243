// Stands in for the AWS Lambda Invoke endpoint: a loopback HTTP server that checks the SigV4
// Authorization header and the body hash, logs the function and payload and answers the payload.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace StandIns.Lambda
{
    public class LambdaStandInServer
    {
        private static readonly Regex Path = new Regex("^/2015-03-31/functions/([^/?]+)/invocations$");
        private static readonly Regex Auth = new Regex("^AWS4-HMAC-SHA256 Credential=[^/,\\s]+/\\d{8}/[^/,\\s]+/[^/,\\s]+/aws4_request, ?SignedHeaders=[a-z0-9;-]+, ?Signature=[0-9a-f]{64}$");
        private TcpListener listener;

        public string Url { get; private set; }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public void Stop()
        {
            listener.Stop();
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(client));
            }
        }

        private static void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var head = new MemoryStream();
                while (!head.ToArray().AsSpan().EndsWith("\r\n\r\n"u8))
                {
                    int b = stream.ReadByte();
                    if (b < 0) return;
                    head.WriteByte((byte)b);
                }
                string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                string[] requestLine = lines[0].Split(' ');
                string auth = null, sha = null;
                int length = 0;
                foreach (string line in lines)
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    string name = line.Substring(0, colon).Trim().ToLowerInvariant(), value = line.Substring(colon + 1).Trim();
                    if (name == "authorization") auth = value;
                    else if (name == "x-amz-content-sha256") sha = value;
                    else if (name == "content-length") length = int.Parse(value);
                }
                byte[] body = new byte[length];
                stream.ReadExactly(body);
                string payload = Encoding.UTF8.GetString(body);

                Match path = requestLine.Length == 3 && requestLine[0] == "POST" ? Path.Match(requestLine[1]) : Match.Empty;
                int status = 200;
                string answer = payload;
                if (!path.Success || auth == null || !Auth.IsMatch(auth))
                {
                    status = 403;
                    answer = "{\"message\":\"Not an invocation with an AWS4-HMAC-SHA256 Authorization header\"}";
                }
                else if (sha != Convert.ToHexString(SHA256.HashData(body)).ToLowerInvariant())
                {
                    status = 403;
                    answer = "{\"message\":\"X-Amz-Content-SHA256 does not match the body\"}";
                }
                else
                {
                    Console.WriteLine("Lambda stand-in: " + Uri.UnescapeDataString(path.Groups[1].Value) + " invoked with " + payload);
                }

                byte[] answerBytes = Encoding.UTF8.GetBytes(answer);
                byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Forbidden")
                    + "\r\nContent-Type: application/json\r\nContent-Length: " + answerBytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(header);
                stream.Write(answerBytes);
            }
        }
    }
}
