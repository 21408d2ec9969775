namespace Seltalin.FieldApps.TokenUpdateHandler.TokenUpdateWindowService
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.34234")]
    [System.Xml.Serialization.XmlType(Namespace = "http://schemas.datacontract.org/2004/07/Seltalin.WebServices.PKISystem.Domain.TokenRenewal.Enums")]
    public enum ClientSideTokenUpdateStatus
    {
        UpdateCompleted = 0,
        CertNotReceived = 1,
        CorruptCertReceived = 2,
        SubCAMismatch = 3,
        PubKeyMismatch = 4,
        SubjectMismatch = 5,
        InvalidValidity = 6,
        ValidateSignatureFailure = 7,
        CertReLabelFailed = 8,
        CertInsertFailed = 9,
        CertDeletionFailed = 10,
        Exception = 11,
        WebServiceError = 12,
        // The same codes as RenewalHandler names them.
        Success = UpdateCompleted,
        OtherException = Exception,
        VerificationFailed = ValidateSignatureFailure,
        InvalidCertificate = InvalidValidity,
        LabelChangeFailed = CertReLabelFailed,
        ReplaceFailed = CertInsertFailed,
        PartialyFailed = CertDeletionFailed,
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.34209")]
    public delegate void GetCertificateCompletedEventHandler(object sender, GetCertificateCompletedEventArgs e);
}
