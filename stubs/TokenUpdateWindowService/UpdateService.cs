// Stand-in for the generated SOAP proxies of the token renewal web services (the rest of the web reference whose
// Reference.cs part sits in 005_TokenUpdateHandler). The servers are not part of the project: these are plain
// SOAP clients over SoapHttpClientProtocol and reach whatever server Url names. Compiled into TokenUpdateHandler,
// like the generated proxy it replaces, because they share ClientSideTokenUpdateStatus with Reference.cs.
using System.ComponentModel;
using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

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
        private readonly object[] results;

        internal GetCertificateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public CertificateResult Result
        {
            get { RaiseExceptionIfNecessary(); return (CertificateResult)results[0]; }
        }
    }

    [WebServiceBinding(Name = "UpdateService", Namespace = "http://tempuri.org/")]
    public class UpdateService : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/UpdateService/GetCertificate", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public CertificateResult GetCertificate(string serialNumber, [XmlElement(DataType = "base64Binary")] byte[] certificate)
        {
            return (CertificateResult)Invoke("GetCertificate", new object[] { serialNumber, certificate })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/UpdateService/LogTokenUpdateStatus", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void LogTokenUpdateStatus(string serialNumber, string ipAddress, ClientSideTokenUpdateStatus status, bool isClient, string description)
        {
            Invoke("LogTokenUpdateStatus", new object[] { serialNumber, ipAddress, status, isClient, description });
        }
    }

    /// <summary>Url comes from the app setting of the class's name.</summary>
    [WebServiceBinding(Name = "TokenRenewalWindowsService", Namespace = "http://tempuri.org/")]
    public class TokenRenewalWindowsService : SoapHttpClientProtocol
    {
        public TokenRenewalWindowsService()
        {
            Url = ConfigurationManager.AppSettings[GetType().Name];
        }

        [SoapDocumentMethod("http://tempuri.org/TokenRenewal/PostClientUpdateStatus", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void PostClientUpdateStatus(string hashKey, ClientSideTokenUpdateStatus status)
        {
            Invoke("PostClientUpdateStatus", new object[] { hashKey, status });
        }
    }

    [WebServiceBinding(Name = "TokenRenewalCHSWinService", Namespace = "http://tempuri.org/")]
    public class TokenRenewalCHSWinService : TokenRenewalWindowsService
    {
    }
}
