// Stand-in for the bench instruments the station drives over SCPI: the RF testers (CMW500 on its
// raw socket 5025, 8960), the power supply and the DMM. Each instrument of instruments.ini (or of
// the file given as argument) listens on 127.0.0.1:<port> and answers one line per message:
// common commands (*IDN?, *OPT?, *OPC?, *RST, *CLS), SYST:ERR?, configuration kept as it is set
// and read back, and every other query from the answers in the file, which is read again when it
// changes, so a run can be put in or out of limits. The DMM (34972A) scans: INIT reads each channel
// of ROUT:SCAN TRIG:COUN times into its memory (the file's current), DATA:POIN? counts the readings
// and R? hands them over as a definite-length block. Usage: mono InstrumentStandIn.exe [file]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InstrumentStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instruments.ini");
            using (Start(file))
            {
                Console.WriteLine("Instrument stand-ins of " + file + " are listening; Ctrl+C ends.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>Starts every instrument of the settings file; disposing the result stops them.</summary>
        public static IDisposable Start(string settingsFile)
        {
            Settings settings = new Settings(settingsFile);
            List<Instrument> instruments = settings.Sections().Select(name => new Instrument(name, settings)).ToList();
            return new Stopper(instruments);
        }

        class Stopper : IDisposable
        {
            readonly List<Instrument> instruments;
            public Stopper(List<Instrument> instruments) { this.instruments = instruments; }
            public void Dispose() { instruments.ForEach(i => i.Stop()); }
        }
    }

    /// <summary>The settings file: [section] per instrument, "key = value" lines, # comments.</summary>
    class Settings
    {
        readonly string file;
        DateTime loaded;
        Dictionary<string, Dictionary<string, string>> sections;

        public Settings(string file)
        {
            this.file = file;
            Load();
        }

        public IEnumerable<string> Sections()
        {
            lock (this) return sections.Keys.ToList();
        }

        /// <summary>The value of a key (normalized as a SCPI message) in a section, or null.</summary>
        public string Get(string section, string key)
        {
            lock (this)
            {
                if (File.GetLastWriteTimeUtc(file) != loaded)
                    Load();
                string value;
                sections[section].TryGetValue(Scpi.Normalize(key), out value);
                return value;
            }
        }

        void Load()
        {
            loaded = File.GetLastWriteTimeUtc(file);
            sections = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("["))
                    sections[line.Trim('[', ']')] = current = new Dictionary<string, string>();
                else if (current != null && line.Contains(" = "))
                {
                    int eq = line.IndexOf(" = ");
                    current[Scpi.Normalize(line.Substring(0, eq))] = line.Substring(eq + 3).Trim();
                }
            }
        }
    }

    /// <summary>SCPI message parsing: headers and keyword parameters to their short form.</summary>
    static class Scpi
    {
        /// <summary>"SYSTem:BASE:OPTion:LIST? SWOPtion, VALid" gives "SYST:BASE:OPT:LIST? SWOP,VAL".</summary>
        public static string Normalize(string unit)
        {
            unit = unit.Trim();
            int space = unit.IndexOfAny(new[] { ' ', '\t' });
            string header = space < 0 ? unit : unit.Substring(0, space);
            string parameters = space < 0 ? "" : unit.Substring(space + 1).Trim();
            bool query = header.EndsWith("?");
            header = string.Join(":", header.TrimEnd('?').TrimStart(':').Split(':').Select(ShortForm)) + (query ? "?" : "");
            if (parameters.Length == 0)
                return header;
            return header + " " + string.Join(",", SplitOutsideQuotes(parameters, ',').Select(p => Parameter(p.Trim())));
        }

        static string ShortForm(string mnemonic)
        {
            mnemonic = mnemonic.ToUpperInvariant();
            if (mnemonic.StartsWith("*"))
                return mnemonic;
            string suffix = new string(mnemonic.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            string word = mnemonic.Substring(0, mnemonic.Length - suffix.Length);
            if (word.Length > 4)
                word = "AEIOU".IndexOf(word[3]) >= 0 ? word.Substring(0, 3) : word.Substring(0, 4);
            return word + (suffix == "1" ? "" : suffix);
        }

        /// <summary>A keyword parameter (HWOPtion) in short form; numbers, lists and strings as they are.</summary>
        static string Parameter(string text)
        {
            return text.Length > 0 && char.IsLetter(text[0]) ? ShortForm(text) : text;
        }

        public static List<string> SplitOutsideQuotes(string text, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            char quote = '\0';
            foreach (char c in text)
            {
                if (quote == '\0' && (c == '\'' || c == '"'))
                    quote = c;
                else if (c == quote)
                    quote = '\0';
                if (c == separator && quote == '\0')
                {
                    parts.Add(part.ToString());
                    part.Clear();
                }
                else
                    part.Append(c);
            }
            parts.Add(part.ToString());
            return parts;
        }
    }

    /// <summary>One instrument: a listener, its settings kept as set, and its error queue.</summary>
    class Instrument
    {
        readonly string name;
        readonly Settings settings;
        readonly string kind;
        readonly TcpListener listener;
        readonly Dictionary<string, string> state = new Dictionary<string, string>();
        readonly Queue<string> errors = new Queue<string>();
        readonly List<string> readings = new List<string>();
        DateTime scanStart = DateTime.Now;

        public Instrument(string name, Settings settings)
        {
            this.name = name;
            this.settings = settings;
            kind = settings.Get(name, "kind") ?? "";
            listener = new TcpListener(IPAddress.Loopback, int.Parse(settings.Get(name, "port")));
            // A bench started again in the same process takes its ports back while the last one's
            // connections are still closing.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        volatile bool stopped;

        public void Stop()
        {
            stopped = true;
            lock (listener)
                listener.Stop();
        }

        void Accept()
        {
            try
            {
                // No accept is left blocked on the socket when Stop closes it: under Mono that kept
                // the port taken for the next bench of the same process.
                while (!stopped)
                {
                    TcpClient client;
                    lock (listener)
                        client = !stopped && listener.Pending() ? listener.AcceptTcpClient() : null;
                    if (client == null) { Thread.Sleep(10); continue; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            {
                NetworkStream stream = client.GetStream();
                string line;
                try
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        string reply = Execute(line);
                        if (reply != null)
                        {
                            byte[] bytes = Encoding.ASCII.GetBytes(reply + "\n");
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>Runs one program message; returns the reply line, or null when it held no query.</summary>
        public string Execute(string message)
        {
            lock (state)
            {
                List<string> replies = new List<string>();
                bool query = false;
                foreach (string unit in Scpi.SplitOutsideQuotes(message.Trim(), ';'))
                {
                    if (unit.Trim().Length == 0)
                        continue;
                    string normalized = Scpi.Normalize(unit);
                    int space = normalized.IndexOf(' ');
                    string header = space < 0 ? normalized : normalized.Substring(0, space);
                    string parameters = space < 0 ? "" : normalized.Substring(space + 1);
                    if (header.EndsWith("?"))
                    {
                        query = true;
                        string reply = Query(header, parameters, normalized);
                        if (reply == null)
                            errors.Enqueue("-113,\"Undefined header;" + unit.Trim() + "\"");
                        else
                            replies.Add(reply);
                    }
                    else
                        Command(header, parameters);
                }
                return query ? string.Join(";", replies) : null;
            }
        }

        void Command(string header, string parameters)
        {
            switch (header)
            {
                case "*RST":
                    state.Clear();
                    readings.Clear();
                    return;
                case "*CLS":
                    errors.Clear();
                    return;
                case "TRIG:GPRF:GEN:ARB:SEGM:MAN:EXEC":   // the ARB goes on to the segment set as next
                    state["SOUR:GPRF:GEN:ARB:SEGM:CURR"] = state.ContainsKey("SOUR:GPRF:GEN:ARB:SEGM:NEXT") ? state["SOUR:GPRF:GEN:ARB:SEGM:NEXT"] : "0";
                    return;
                case "INIT":
                    if (kind == "dmm")
                        Scan();
                    return;
            }
            // MIN, MAX and DEF become the instrument's number for that setting, when the file has one.
            string limit = settings.Get(name, header + " " + parameters);
            state[header] = limit ?? parameters;
        }

        string Query(string header, string parameters, string normalized)
        {
            string setting = header.TrimEnd('?');
            switch (header)
            {
                case "*OPC?":
                    return "1";
                case "SYST:ERR?":
                    return errors.Count > 0 ? errors.Dequeue() : "0,\"No error\"";
            }
            if (kind == "powersupply" && (setting.StartsWith("MEAS:CURR") || setting.StartsWith("MEAS:VOLT")))
                return Measure(setting);
            if (kind == "dmm")
                switch (header)
                {
                    case "STAT:OPER:COND?":   // the scan is done as soon as INIT started it: not measuring
                        return "+0";
                    case "SYST:TIME:SCAN?":
                        return scanStart.ToString("yyyy,MM,dd,HH,mm,ss.fff", CultureInfo.InvariantCulture);
                    case "DATA:POIN?":
                        return "+" + readings.Count;
                    case "R?":
                        int count = Math.Min(parameters.Length > 0 ? int.Parse(parameters) : readings.Count, readings.Count);
                        string data = string.Join(",", readings.Take(count));
                        readings.RemoveRange(0, count);
                        return "#" + data.Length.ToString().Length + data.Length + data;
                }
            if (parameters.Length == 0 && state.ContainsKey(setting))
                return state[setting];
            return ListResult(setting, settings.Get(name, normalized) ?? settings.Get(name, header));
        }

        /// <summary>In list mode (CONF:GPRF:MEAS:POW:LIST ON) a power result gives its values once for each step, STAR to STOP.</summary>
        string ListResult(string setting, string reply)
        {
            string list;
            int comma = reply == null ? -1 : reply.IndexOf(',');
            if (comma < 0 || !(setting.StartsWith("FETC:GPRF:MEAS:POW:") || setting.StartsWith("READ:GPRF:MEAS:POW:")) ||
                !state.TryGetValue("CONF:GPRF:MEAS:POW:LIST", out list) || list != "ON")
                return reply;
            int steps = (int)(StateNumber("CONF:GPRF:MEAS:POW:LIST:STOP") - StateNumber("CONF:GPRF:MEAS:POW:LIST:STAR")) + 1;
            return reply.Substring(0, comma) + string.Concat(Enumerable.Repeat(reply.Substring(comma), Math.Max(steps, 1)));
        }

        /// <summary>A supply's output: the set voltage and the load's current within the limit while on, else 0.</summary>
        string Measure(string setting)
        {
            string channel = setting.Substring("MEAS:CURR".Length);
            string output;
            bool on = state.TryGetValue("OUTP" + channel, out output) && (output == "ON" || output == "1");
            if (!on)
                return "0";
            if (setting.StartsWith("MEAS:VOLT"))
                return StateNumber("VOLT" + channel).ToString(CultureInfo.InvariantCulture);
            double load = double.Parse(settings.Get(name, "load current" + channel) ?? "0", CultureInfo.InvariantCulture);
            return Math.Min(load, StateNumber("CURR" + channel)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A DMM scan: every channel of the scan list ("(@121,101:105)") read TRIG:COUN times at the
        /// file's current (A), each reading with the fields FORM:READ turns on (time, channel, alarm).
        /// </summary>
        void Scan()
        {
            readings.Clear();
            scanStart = DateTime.Now;
            string list;
            List<int> channels = new List<int>();
            foreach (string range in (state.TryGetValue("ROUT:SCAN", out list) ? list : "").Trim('(', '@', ')').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] ends = range.Split(':');
                int first = int.Parse(ends[0]), last = int.Parse(ends[ends.Length - 1]);
                channels.AddRange(Enumerable.Range(first, last - first + 1));
            }
            double current = double.Parse(settings.Get(name, "current") ?? "0", CultureInfo.InvariantCulture);
            int sweeps = state.ContainsKey("TRIG:COUN") ? (int)StateNumber("TRIG:COUN") : 1;
            for (int sweep = 0; sweep < sweeps; sweep++)
                foreach (int channel in channels)
                {
                    string reading = current.ToString("+0.00000000E+00;-0.00000000E+00", CultureInfo.InvariantCulture);
                    if (StateOn("FORM:READ:TIME"))
                        reading += "," + (DateTime.Now - scanStart).TotalSeconds.ToString("000000000.000", CultureInfo.InvariantCulture);
                    if (StateOn("FORM:READ:CHAN"))
                        reading += "," + channel;
                    if (StateOn("FORM:READ:ALAR"))
                        reading += ",0";
                    readings.Add(reading);
                }
        }

        bool StateOn(string setting)
        {
            string value;
            return state.TryGetValue(setting, out value) && (value == "ON" || value == "1");
        }

        double StateNumber(string setting)
        {
            string value;
            double number;
            return state.TryGetValue(setting, out value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0;
        }
    }
}
