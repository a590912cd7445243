// Stands in for the AWS Lambda Invoke endpoint: a loopback HTTP server that knows one key pair (the
// example key of AWS's documentation), checks the body hash and the SigV4 signature of the
// Authorization header, logs the function and payload and answers the payload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// Only the bare invocation path matches. A query string such as the Qualifier that AWS
        /// Lambda accepts makes this stub answer 403.
        /// </summary>
        private static readonly Regex Path = new Regex("^/2015-03-31/functions/([^/?]+)/invocations$");
        /// <summary>
        /// The scope's date and region are only fed into the signature and never checked against
        /// the clock. AWS rejects a request whose X-Amz-Date is too far from its own time, but an
        /// old signed request still passes here.
        /// </summary>
        private static readonly Regex Auth = new Regex("^AWS4-HMAC-SHA256 Credential=([^/,\\s]+)/(\\d{8}/[^/,\\s]+/[^/,\\s]+/aws4_request), ?SignedHeaders=([a-z0-9;-]+), ?Signature=([0-9a-f]{64})$");
        private const string AccessKey = "AKIDEXAMPLE", SecretKey = "wJalrXUtnFEMI/K7MDENG+bPxRfiCYEXAMPLEKEY";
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
                var headers = new Dictionary<string, string>();
                foreach (string line in lines.Skip(1))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
                }
                byte[] body = new byte[int.Parse(headers.GetValueOrDefault("content-length", "0"))];
                stream.ReadExactly(body);
                string payload = Encoding.UTF8.GetString(body);
                string bodyHash = Hex(SHA256.HashData(body));

                Match path = requestLine.Length == 3 && requestLine[0] == "POST" ? Path.Match(requestLine[1]) : Match.Empty;
                Match auth = Auth.Match(headers.GetValueOrDefault("authorization", ""));
                int status = 200;
                // The body is echoed back with status 200 instead of any function being run, so
                // the caller gets its own payload as the result.
                string answer = payload;
                if (!path.Success || !auth.Success)
                {
                    status = 403;
                    answer = "{\"message\":\"Not an invocation with an AWS4-HMAC-SHA256 Authorization header\"}";
                }
                else if (auth.Groups[1].Value != AccessKey)
                {
                    status = 403;
                    answer = "{\"message\":\"The access key is not known\"}";
                }
                else if (headers.GetValueOrDefault("x-amz-content-sha256") != bodyHash)
                {
                    status = 403;
                    answer = "{\"message\":\"X-Amz-Content-SHA256 does not match the body\"}";
                }
                else if (auth.Groups[4].Value != Signature(requestLine[0], requestLine[1], headers, auth, bodyHash))
                {
                    status = 403;
                    answer = "{\"message\":\"The signature does not match the request\"}";
                }
                else
                {
                    // Any function name is accepted, whereas AWS answers 404 for a function that
                    // does not exist.
                    Console.WriteLine("Lambda stand-in: " + Uri.UnescapeDataString(path.Groups[1].Value) + " invoked with " + payload);
                }

                byte[] answerBytes = Encoding.UTF8.GetBytes(answer);
                byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Forbidden")
                    + "\r\nContent-Type: application/json\r\nContent-Length: " + answerBytes.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(header);
                stream.Write(answerBytes);
            }
        }

        // Signature Version 4 over the canonical request: method, path with each segment escaped once
        // more, the empty query, the headers named in SignedHeaders, that list and the body hash. The
        // key comes from the secret key and the credential's scope (date/region/service/aws4_request).
        private static string Signature(string method, string path, Dictionary<string, string> headers, Match auth, string bodyHash)
        {
            var canonical = new StringBuilder(method + "\n" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)) + "\n\n");
            foreach (string name in auth.Groups[3].Value.Split(';'))
            {
                if (!headers.TryGetValue(name, out string value)) return null;
                canonical.Append(name + ":" + Regex.Replace(value, " +", " ") + "\n");
            }
            canonical.Append("\n" + auth.Groups[3].Value + "\n" + bodyHash);

            string scope = auth.Groups[2].Value;
            string toSign = "AWS4-HMAC-SHA256\n" + headers.GetValueOrDefault("x-amz-date") + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical.ToString())));
            byte[] key = Encoding.UTF8.GetBytes("AWS4" + SecretKey);
            foreach (string part in scope.Split('/'))
            {
                key = HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(part));
            }
            return Hex(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(toSign)));
        }

        private static string Hex(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
