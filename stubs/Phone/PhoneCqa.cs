// Stand-in for the station's test app on the phone (the comm server, phone port 2631, reached
// through an adb forward). It speaks the station's comm server lines: a command and its data on
// one line ("START <activity>", "TELL <activity> <command> [k=v ...]", "STOP <activity>"),
// answered by ACK, or NACK and a reason, then key=value lines and an empty line. A TELL to an
// activity that is not started is refused. The readings come from the phone's settings:
//   cqa.<activity>.<command>.<KEY>=<value>   a key of the command's reply
//   cqa.<activity>.<command>.nack=<n>        the first n tries of the command are answered NACK
// and k=v pairs a TELL sends are kept as the activity's settings (cqa.<activity>.<k>).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace PhoneStandIn
{
    public static class PhoneCqa
    {
        public const int Port = 2631;

        public static void Serve(Phone phone, NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            for (string line = reader.ReadLine(); line != null && phone.On; line = reader.ReadLine())
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string reply;
                lock (phone)
                    reply = Answer(phone, words);
                writer.Write(reply + "\n\n");
            }
        }

        static string Answer(Phone phone, string[] words)
        {
            string verb = words.Length > 0 ? words[0] : string.Empty;
            if (words.Length < 2 || (verb == "TELL" && words.Length < 3))
                return "NACK missing activity or command";
            string activity = words[1];
            switch (verb)
            {
            case "START":
                phone.Activities.Add(activity);
                return "ACK";
            case "STOP":
                phone.Activities.Remove(activity);
                return "ACK";
            case "TELL":
                if (!phone.Activities.Contains(activity))
                    return "NACK activity " + activity + " not started";
                string command = activity + "." + words[2] + ".";
                string nacks;
                int told;
                phone.Told.TryGetValue(command, out told);
                phone.Told[command] = ++told;
                if (phone.Cqa.TryGetValue(command + "nack", out nacks) && told <= int.Parse(nacks))
                    return "NACK busy";
                foreach (string pair in words.Skip(3).Where(w => w.Contains('=')))
                    phone.Cqa[activity + "." + pair.Substring(0, pair.IndexOf('='))] = pair.Substring(pair.IndexOf('=') + 1);
                return "ACK" + string.Concat(phone.Cqa.Where(k => k.Key.StartsWith(command) && k.Key != command + "nack")
                    .Select(k => "\n" + k.Key.Substring(command.Length) + "=" + k.Value));
            }
            return "NACK unknown command " + verb;
        }
    }
}
