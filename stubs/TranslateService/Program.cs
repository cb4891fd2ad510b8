// Stand-in for the online translation service that baiduTranslate posts to, which
// can't be had here. It is reached as the HTTP proxy (http_proxy, or WebRequest.DefaultWebProxy)
// and answers every form POST of from, to and query the way baiduTranslate reads the answer: one
// trans_result entry per non-empty line of query, whose dst is the line marked with the
// direction, e.g. "[zh>en] 你好", since no real translation can be had. An empty query gets an
// "error" answer. Start: mono TranslateService.exe PORT (it listens on 127.0.0.1 only).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace TranslateService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Serve(new TcpListener(IPAddress.Loopback, int.Parse(args[0])));
        }

        /// <summary>
        /// Starts the listener and answers one request per connection, for ever.
        /// </summary>
        public static void Serve(TcpListener listener)
        {
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    int length = 0;
                    string line;
                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                        else if (line.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                            Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length; )
                        read += stream.Read(body, read, length - read);
                    byte[] answer = Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body))));
                    Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }

        private static string Answer(NameValueCollection form)
        {
            string query = form["query"];
            if (string.IsNullOrEmpty(query))
                return "{\"error\":997,\"msg\":\"empty query\"}";
            List<string> data = new List<string>();
            foreach (string source in query.Split('\n'))
            {
                string src = source.TrimEnd('\r');
                if (src.Length > 0)
                    data.Add("{\"dst\":\"" + Escape("[" + form["from"] + ">" + form["to"] + "] " + src) + "\",\"src\":\"" + Escape(src) + "\"}");
            }
            return "{\"trans_result\":{\"from\":\"" + Escape(form["from"]) + "\",\"to\":\"" + Escape(form["to"]) + "\",\"data\":[" + string.Join(",", data) + "]}}";
        }

        /// <summary>
        /// JSON string escapes: quotes and backslashes by a backslash, the rest outside printable
        /// ASCII as \uXXXX.
        /// </summary>
        private static string Escape(string text)
        {
            StringBuilder builder = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                    builder.Append('\\').Append(c);
                else if (c < ' ' || c > '~')
                    builder.AppendFormat("\\u{0:x4}", (int)c);
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        private static string ReadLine(NetworkStream stream)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                bytes.Add((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        private static void Write(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
