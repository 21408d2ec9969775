// Stand-in for the antenna positioner's control program and the X-Y-roll positioner behind it. The
// station's positioner driver starts the program and drives it over SCPI on a raw socket; here the
// program listens on 127.0.0.1:<POSITIONER_STANDIN_PORT, default 5041> (resource name
// TCPIP0::127.0.0.1::5041::SOCKET), one command or query a line, and moves a positioner that keeps
// its position and limits: a move takes MoveSeconds, during which STAT:OPER:COND? has bit 0x04 set;
// a move outside the limits is not made and puts -222 on the error queue (SYST:ERR?). The absolute
// position is known (POS:ABS:STAT? 1) after a bore-sight (POS:BOR:INIT).
// Run: mono Keysight.Solution.AntennaGui.exe [-start-minimized]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AntennaGuiStandIn
{
    public class Positioner
    {
        public const double MoveSeconds = 0.3;
        public double X, Y, Roll, TargetX, TargetY, TargetRoll;
        public readonly double[] LimitX = { -150, 150 }, LimitY = { -150, 150 }, LimitRoll = { -180, 180 };
        public bool Absolute;
        public string Configuration = "''";
        DateTime movingUntil = DateTime.MinValue;
        readonly Queue<string> errors = new Queue<string>();

        static string N(double value) { return value.ToString(CultureInfo.InvariantCulture); }

        static double Number(string text) { return double.Parse(text.Trim(), CultureInfo.InvariantCulture); }

        void MoveTo(double x, double y, double roll)
        {
            if (x < LimitX[0] || x > LimitX[1] || y < LimitY[0] || y > LimitY[1] || roll < LimitRoll[0] || roll > LimitRoll[1])
            {
                errors.Enqueue("-222,\"Data out of range\"");
                return;
            }
            X = x; Y = y; Roll = roll;
            movingUntil = DateTime.Now.AddSeconds(MoveSeconds);
        }

        /// <summary>One line from the driver; the reply for a query, else null.</summary>
        public string Handle(string line)
        {
            string command = line.Trim(), upper = command.ToUpperInvariant();
            if (upper.EndsWith(";*OPC?")) // a command followed by the operation-complete query
            {
                string reply = Handle(command.Substring(0, command.Length - 6));
                return (reply == null ? string.Empty : reply + ";") + "1";
            }
            if (upper == "*OPC?") return "1";
            if (upper == "*IDN?") return "Stand-in,XYR Positioner,0001,1.0";
            if (upper == "*OPT?") return "XYR";
            if (upper == "*RST" || upper == "*CLS") { if (upper == "*CLS") errors.Clear(); return null; }
            if (upper == "SYST:ERR?") return errors.Count > 0 ? errors.Dequeue() : "0,\"No error\"";
            if (upper == "EQU:CONF?") return Configuration;
            if (upper.StartsWith("EQU:CONF ")) { Configuration = command.Substring(9).Trim(); return null; }
            if (upper == "EQU:UPD" || upper.StartsWith("POS:SPE:")) return null;
            if (upper == "STAT:OPER:COND?") return DateTime.Now < movingUntil ? "4" : "0";
            if (upper == "POS:ABS:STAT?") return Absolute ? "1" : "0";
            if (upper == "POS:LIM:X?") return N(LimitX[0]) + "," + N(LimitX[1]);
            if (upper == "POS:LIM:Y?") return N(LimitY[0]) + "," + N(LimitY[1]);
            if (upper == "POS:LIM:ROLL?") return N(LimitRoll[0]) + "," + N(LimitRoll[1]);
            if (upper == "POS:CURR:MOT?") return N(X) + "," + N(Y) + "," + N(Roll);
            if (upper.StartsWith("POS:MOVE:LOC:X "))
            {
                string[] parts = command.Substring(15).Split(';');
                TargetX = Number(parts[0]);
                TargetY = Number(parts[1].Trim().Substring(1));
                return null;
            }
            if (upper.StartsWith("POS:MOVE:ROLL ")) { TargetRoll = Number(command.Substring(14)); return null; }
            if (upper == "POS:MOVE:INIT") { MoveTo(TargetX, TargetY, TargetRoll); return null; }
            if (upper == "POS:BOR:INIT") { MoveTo(0, 0, 0); Absolute = true; return null; }
            if (upper == "POS:ZERO:GOTO") { MoveTo(0, 0, 0); return null; }
            if (upper == "POS:ZERO:RES") return null;
            errors.Enqueue("-113,\"Undefined header\"");
            return command.EndsWith("?") ? string.Empty : null;
        }

        public static void Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("POSITIONER_STANDIN_PORT"), out port))
                port = 5041;
            Positioner positioner = new Positioner();
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Positioner stand-in: SCPI on 127.0.0.1:{0}", port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    try
                    {
                        using (client)
                        using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                string reply;
                                lock (positioner)
                                    reply = positioner.Handle(line);
                                if (reply != null)
                                {
                                    byte[] bytes = Encoding.ASCII.GetBytes(reply + "\n");
                                    client.GetStream().Write(bytes, 0, bytes.Length);
                                }
                            }
                        }
                    }
                    catch (IOException) { }
                }) { IsBackground = true }.Start();
            }
        }
    }
}
