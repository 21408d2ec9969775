// Stand-in for the EMS server (the factory's test result system) that BaroMeter_UploadTestResultToEMS
// posts a calibration result to. It listens on http://127.0.0.1:<port>/ (any path), takes the form
// the station posts (cmd=ADD_TEST&wip_no=...&station_type=...&test_result=...), appends each accepted
// record as one line of "key=value" pairs (tab separated) to its records file, and answers as the
// station reads it: "0 PSC_OK" and the lines sfc_result=<0 accepted, 1 refused> and sfc_error_msg=<why>.
// A record is refused when cmd is not ADD_TEST or wip_no, station_type or test_result is empty.
// Run: mono EmsStandIn.exe [-port N] [records file]   (port default 8086, records default ems-records.txt)
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace EmsStandIn
{
    public static class EmsServer
    {
        public static void Main(string[] args)
        {
            int port = 8086;
            string records = "ems-records.txt";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-port")
                    port = int.Parse(args[++i]);
                else
                    records = args[i];
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("EMS stand-in on http://127.0.0.1:{0}/, records in {1}", port, Path.GetFullPath(records));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string reply = Answer(HttpUtility.ParseQueryString(body), records);
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>Checks and records one posted result; the reply text.</summary>
        public static string Answer(NameValueCollection form, string records)
        {
            string error = string.Empty;
            if (form["cmd"] != "ADD_TEST")
                error = "unknown cmd " + form["cmd"];
            else
                foreach (string field in new[] { "wip_no", "station_type", "test_result" })
                    if (string.IsNullOrEmpty(form[field]))
                    {
                        error = field + " is empty";
                        break;
                    }
            if (error == string.Empty)
                lock (typeof(EmsServer))
                    File.AppendAllText(records, string.Join("\t", form.AllKeys.Select(k => k + "=" + form[k])) + Environment.NewLine);
            return "0 PSC_OK\nsfc_result=" + (error == string.Empty ? "0" : "1") + "\nsfc_error_msg=" + error + "\n";
        }
    }
}
