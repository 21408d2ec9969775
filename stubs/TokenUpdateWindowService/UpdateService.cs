// Stand-in for the generated SOAP proxies of the token renewal web services (the rest of the web reference whose
// Reference.cs part sits in TokenUpdateHandler). The servers are not part of the project: these are plain
// SOAP 1.1 clients that post to whatever server Url names. They are written over HttpWebRequest rather than
// SoapHttpClientProtocol, whose Mono version swaps the program's configuration system for the web one.
// Compiled into TokenUpdateHandler, like the generated proxy, because they share ClientSideTokenUpdateStatus.
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml;

namespace Seltalin.FieldApps.TokenUpdateHandler.TokenUpdateWindowService
{
    public enum ServerSideCertificateStatus
    {
        Available = 0,
        NotAvailable = 1,
    }

    public class CertificateResult
    {
        public ServerSideCertificateStatus Status { get; set; }
        public byte[] Certificate { get; set; }
    }

    public class GetCertificateCompletedEventArgs : AsyncCompletedEventArgs
    {
        public GetCertificateCompletedEventArgs(CertificateResult result, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
        }

        public CertificateResult Result { get; private set; }
    }

    /// <summary>Posts one SOAP call (document/literal, wrapped) and returns the body's response element.</summary>
    public abstract class SoapServiceClient : Component
    {
        private const string Namespace = "http://tempuri.org/";

        public string Url { get; set; }
        public bool UseDefaultCredentials { get; set; }

        protected XmlElement Call(string method, params object[] namesAndValues)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + Namespace + GetType().Name + "/" + method + "\"");
            request.UseDefaultCredentials = UseDefaultCredentials;
            using (XmlWriter xml = XmlWriter.Create(request.GetRequestStream()))
            {
                xml.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                xml.WriteStartElement("soap", "Body", null);
                xml.WriteStartElement(method, Namespace);
                for (int i = 0; i < namesAndValues.Length; i += 2)
                {
                    object value = namesAndValues[i + 1];
                    xml.WriteElementString((string)namesAndValues[i], Namespace, value is byte[] ? Convert.ToBase64String((byte[])value)
                        : value is bool ? XmlConvert.ToString((bool)value) : Convert.ToString(value));
                }
                xml.WriteEndDocument();
            }
            var document = new XmlDocument();
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                document.Load(stream);
            }
            XmlNode body = document.DocumentElement.FirstChild;
            while (body != null && body.LocalName != "Body")
            {
                body = body.NextSibling;
            }
            return body == null ? null : body.FirstChild as XmlElement;
        }

        protected static string Value(XmlElement response, string name)
        {
            XmlNodeList found = response == null ? null : response.GetElementsByTagName(name, "*");
            return found != null && found.Count > 0 ? found[0].InnerText : null;
        }
    }

    public class UpdateService : SoapServiceClient
    {
        public CertificateResult GetCertificate(string serialNumber, byte[] certificate)
        {
            XmlElement response = Call("GetCertificate", "serialNumber", serialNumber, "certificate", certificate);
            string data = Value(response, "Certificate");
            return new CertificateResult
            {
                Status = (ServerSideCertificateStatus)Enum.Parse(typeof(ServerSideCertificateStatus), Value(response, "Status")),
                Certificate = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data),
            };
        }

        public void LogTokenUpdateStatus(string serialNumber, string ipAddress, ClientSideTokenUpdateStatus status, bool isClient, string description)
        {
            Call("LogTokenUpdateStatus", "serialNumber", serialNumber, "ipAddress", ipAddress, "status", status, "isClient", isClient, "description", description);
        }
    }

    /// <summary>Url comes from the app setting of the class's name.</summary>
    public class TokenRenewalWindowsService : SoapServiceClient
    {
        public TokenRenewalWindowsService()
        {
            Url = ConfigurationManager.AppSettings[GetType().Name];
        }

        public void PostClientUpdateStatus(string hashKey, ClientSideTokenUpdateStatus status)
        {
            Call("PostClientUpdateStatus", "hashKey", hashKey, "status", status);
        }
    }

    public class TokenRenewalCHSWinService : TokenRenewalWindowsService
    {
    }
}
