// Stand-in for the token renewal web services that RenewalHandler and the Upgrader call through the SOAP proxies of
// stubs/TokenUpdateWindowService (the servers are not part of the project). It listens on http://127.0.0.1:<port>/
// (any path) and answers by the SOAP body's call:
//   GetCertificate(serialNumber, certificate): the certificate that it was given for that token serial number, the
//     DER file <folder>/<serialNumber>.cer, with Status Available; with no such file, Status NotAvailable;
//   LogTokenUpdateStatus(serialNumber, ipAddress, status, isClient, description) and
//   PostClientUpdateStatus(hashKey, status) of the two status services: an empty answer.
// Each call is logged with its values, one line, to the console and to <folder>/calls.log.
// Run: mono TokenRenewalStandIn.exe [-port N] [folder]   (port default 8087, folder default the current one)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace TokenRenewalStandIn
{
    public static class TokenRenewalServer
    {
        private const string Namespace = "http://tempuri.org/";

        public static void Main(string[] args)
        {
            int port = 8087;
            string folder = ".";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-port")
                    port = int.Parse(args[++i]);
                else
                    folder = args[i];
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("Token renewal stand-in on http://127.0.0.1:{0}/, certificates and calls.log in {1}", port, Path.GetFullPath(folder));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                var request = new XmlDocument();
                request.Load(context.Request.InputStream);
                byte[] bytes = Encoding.UTF8.GetBytes(Answer(request, folder));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>Logs one SOAP call and returns the envelope of its answer.</summary>
        public static string Answer(XmlDocument request, string folder)
        {
            XmlElement call = request.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes.OfType<XmlElement>().First();
            string line = DateTime.Now.ToString("s") + " " + call.LocalName + " " + string.Join(" ", call.ChildNodes.OfType<XmlElement>().Select(v => v.LocalName + "=" + v.InnerText));
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(folder, "calls.log"), line + Environment.NewLine);
            string result = string.Empty;
            if (call.LocalName == "GetCertificate")
            {
                string file = Path.Combine(folder, Path.GetFileName(call["serialNumber", Namespace].InnerText) + ".cer");
                result = File.Exists(file)
                    ? "<GetCertificateResult><Status>Available</Status><Certificate>" + Convert.ToBase64String(File.ReadAllBytes(file)) + "</Certificate></GetCertificateResult>"
                    : "<GetCertificateResult><Status>NotAvailable</Status></GetCertificateResult>";
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + call.LocalName + "Response xmlns=\"" + Namespace + "\">" + result + "</" + call.LocalName + "Response></soap:Body></soap:Envelope>";
        }
    }
}
