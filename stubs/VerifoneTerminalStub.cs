// Stand-in for a First Data Verifone payment terminal, compiled into the test project: listens on
// 127.0.0.1 (free port) for one connection and speaks the ECR frames (2-byte big-endian length,
// then "|p0|p1|...|"). Hello -> pos hello (HelloStatus, PosId); sale start -> for BLIK a pinpad
// display and, after the ECR accept, the finish; for a card a pinpad wait and the finish. The
// finish carries ResultCode and a TLV block built from the sale's amount.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Valsabex.Tests.Stubs
{
    public sealed class VerifoneTerminalStub : IDisposable
    {
        private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread m_Thread;

        public string HelloStatus = "0";
        public string PosId = "POS00042";
        public bool Blik;
        public string ResultCode = "0000";
        public readonly List<string[]> Received = new List<string[]>();

        public VerifoneTerminalStub()
        {
            m_Listener.Start();
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        public int Port => ((IPEndPoint)m_Listener.LocalEndpoint).Port;

        private void Serve()
        {
            try
            {
                using (var client = m_Listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    string[] msg;
                    while ((msg = Read(stream)) != null)
                    {
                        lock (Received) Received.Add(msg);
                        if (msg[0] == "2841011")
                            Write(stream, "2840000", HelloStatus, "", "", PosId);
                        else if (msg[0] == "2811011" && Blik)
                            Write(stream, "2820010", "01", "", "");
                        else if (msg[0] == "2811011")
                        {
                            Write(stream, "2830110", "0");
                            Finish(stream, msg[2]);
                        }
                        else if (msg[0] == "2821000")
                            Finish(stream, Received.First(m => m[0] == "2811011")[2]);
                    }
                }
            }
            catch (Exception) { }
        }

        private void Finish(NetworkStream pStream, string pAmount)
        {
            string tlv = Tlv("9F02", 2, pAmount) + Tlv("1A1B", 4, Hex("PLN")) + Tlv("1A04", 4, Hex("VISA"))
                + Tlv("1A05", 4, Hex("************1234")) + Tlv("1A08", 4, Hex("A1B2C3")) + Tlv("9A", 2, "240131")
                + Tlv("9F21", 2, "235959") + (ResultCode == "0000" ? "" : Tlv("1A17", 4, Hex("ODMOWA")));
            Write(pStream, "2810000", "00", "", ResultCode, "", tlv);
        }

        private static string Hex(string pText) => string.Concat(pText.Select(c => ((int)c).ToString("X2")));

        private static string Tlv(string pTag, int pLengthDigits, string pValueHex)
            => pTag + (pValueHex.Length / 2).ToString("X" + pLengthDigits) + pValueHex;

        private static string[] Read(NetworkStream pStream)
        {
            byte[] prefix = ReadExactly(pStream, 2);
            if (prefix == null)
                return null;
            byte[] body = ReadExactly(pStream, prefix[0] * 256 + prefix[1]);
            string text = Encoding.ASCII.GetString(body);
            return text.Substring(1, text.Length - 2).Split('|');
        }

        private static byte[] ReadExactly(NetworkStream pStream, int pCount)
        {
            var buffer = new byte[pCount];
            for (int read = 0, n; read < pCount; read += n)
                if ((n = pStream.Read(buffer, read, pCount - read)) == 0)
                    return null;
            return buffer;
        }

        private static void Write(NetworkStream pStream, params string[] pParams)
        {
            string text = "|" + string.Join("|", pParams) + "|";
            byte[] frame = new byte[] { (byte)(text.Length >> 8), (byte)text.Length }.Concat(Encoding.ASCII.GetBytes(text)).ToArray();
            pStream.Write(frame, 0, frame.Length);
        }

        public void Dispose()
        {
            m_Listener.Stop();
        }
    }
}
