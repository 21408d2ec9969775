/*
 * Renews the TLS certificate held on a hardware token by asking an update web service for a
 * replacement and swapping it in over PKCS#11. A handler either opens the token itself through a
 * library path or takes an already logged-in TokenCertificateRenewer. UpdateCert reads the token's
 * public data, then UpdateCertWithUrl checks expiry, logs in if needed, fetches the new
 * certificate, checks its chain, replaces it on the token and reports the outcome to the server.
 * All token and status fields are static, so every RenewalHandler instance in the process shares
 * one token session and one status. Progress text goes out through MessageEvent.
 */
namespace Seltalin.FieldApps.TokenUpdateHandler
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Permissions;
    using Seltalin.FieldApps.PKCS11;

    public partial class RenewalHandler : IDisposable
    {
        private bool _disposed;
        private const string _ETokenObjLabel = "TLS_TOKEN";
        private const string _ETokenTLSCertLabel = "TLS_TOKEN_Certificate";
        private const string _ETokenCACertLabel = "TLS_TOKEN_CaCertificate";
        private const string _ETokenRSAPrivKeyLabel = "TLS_TOKEN_RSAPrivKey";
        private const string _ETokenOldTLSCertLabel = "Old_TLS_TOKEN_Certificate";
        private const string _ETokenDefaultDll = @"c:\windows\system32\eTPKCS11.dll";
        private const string _Protocol = "http";
        private const string _ServiceName = "TokenUpdateService.UpdateService";
        private const int _DefaultExpireMonths = 3;
        private static string _serialNumber = string.Empty;
        private static X509Certificate2 _TLSCertificate;
        private static X509Certificate2 _CaCertificate;
        private static TokenCertificateRenewer _tokenRenewer;
        /// <summary>
        /// True when the renewer came from the caller, which is assumed logged in; the handler then
        /// skips Login and never disposes that renewer.
        /// </summary>
        private static bool _alreadyLoggedIn = false;
        private static TokenPublicInfo _tokenPublicInfo;
        private static string _cardSN = string.Empty;
        private static string _cardIP = string.Empty;
        /// <summary>
        /// Human-readable result of the last step; failing steps overwrite it, and
        /// LogStatusWithServer sends it to the server.
        /// </summary>
        private static string _statusDesc = string.Empty;
        private static TokenUpdateWindowService.ClientSideTokenUpdateStatus _updateStatus;
        private static TokenType _type = TokenType.Unknown;
        public string URL;
        /// <summary>
        /// Set true by UpdateCert before the attempt and cleared only when the certificate is not
        /// yet close to expiry, so it tells UpdateCert whether a false result is a real failure.
        /// </summary>
        private static bool _isExpiring = false;
        /// <summary>
        /// Name of the last renewal step reached; UpdateCert uses it as the exception message after
        /// a failed attempt.
        /// </summary>
        private static string _UpdateError;
        public event EventHandler<MyEventArgs> MessageEvent;

        private X509Certificate2 GetTokenCertificate(string certificateLabel)
        {
            // Gives null when the token has no entry under the label, so callers can test for a
            // missing certificate instead of catching.
            return ((_tokenPublicInfo.Certificates[certificateLabel] != null) ? new X509Certificate2(_tokenPublicInfo.Certificates[certificateLabel]) : null);
        }

        private static TokenType GetTypeFromCert(X509Certificate2 cert)
        {
            // The subject is upper-cased so the marker match ignores case; the first marker is
            // checked first and wins if both appear.
            if (cert.Subject.ToUpper().Contains("CRYPTORWARE"))
            {
                return TokenType.CuctomE2_2048;
            }
            return (cert.Subject.ToUpper().Contains("GIEMPRESA PRO") ? TokenType.Giemp : TokenType.Unknown);
        }

        private void LogStatusWithServer()
        {
            // An empty description falls back to the enum name of the status, so the server always
            // gets some text.
            if (string.IsNullOrEmpty(_statusDesc))
            {
                _statusDesc = _updateStatus.ToString();
            }
            TokenUpdateWindowService.UpdateService service = new TokenUpdateWindowService.UpdateService();
            try
            {
                service.Url = this.URL;
                try
                {
                    service.LogTokenUpdateStatus(_serialNumber, _cardIP, _updateStatus, true, _statusDesc);
                }
                catch (Exception exception)
                {
                    // A failed status report is tolerated only after a successful renewal: the new
                    // certificate is reported locally and the error text replaces the description.
                    // Any other status rethrows, and because this runs in UpdateCertWithUrl's
                    // finally block, that exception escapes the update call.
                    if (_updateStatus == TokenUpdateWindowService.ClientSideTokenUpdateStatus.Success)
                    {
                        ReportMessage($"{_TLSCertificate.Subject}, {_TLSCertificate.GetSerialNumberString()}");
                        _statusDesc = exception.Message;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            finally
            {
                if (service != null)
                {
                    service.Dispose();
                }
            }
        }

        private string FormatName(X509Certificate2 cert)
        {
            // Format(true) puts each name part on its own line; splitting on both CR and LF also
            // yields empty entries, which fail the CN test below.
            string[] source = cert.SubjectName.Format(true).Split(new char[] { '\r', '\n' });
            foreach (string str in source)
            {
                // Drops an "OID." prefix so the common name is still found when the formatter
                // writes it by OID.
                string str2 = str.Replace("OID.", "");
                if (str2.IndexOf("CN") == 0)
                {
                    int index = str2.IndexOf(',');
                    if (index != -1)
                    {
                        // Skips the three characters "CN=" and stops before the first comma. For
                        // example, "CN=abc, x" gives "abc", and "CN=abc" with no comma gives "abc"
                        // through the next line.
                        return str2.Substring(3, index - 3);
                    }
                    return str2.Substring(3, str2.Length - 3);
                }
            }
            return string.Empty;
        }

        private static bool IdentityVerification(X509Certificate2 certificate)
        {
            X509Chain chain = new X509Chain();
            X509Certificate2 rootCert = new X509Certificate2(TrustedRootCertificate);
            // Adds the trusted root and the token's CA certificate as extra chain material, so the
            // chain can be built without them being in the machine store.
            chain.ChainPolicy.ExtraStore.Add(rootCert);
            X509Certificate2 caCert = new X509Certificate2(_CaCertificate.RawData);
            chain.ChainPolicy.ExtraStore.Add(caCert);
            // Revocation is not checked, so no revocation status can make the build fail.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            bool flag = chain.Build(certificate);
            if (flag)
            {
                return true;
            }
            // If the only problem is an untrusted root, the chain is still accepted when its top
            // element is the supplied root or the token's CA. Any other status, or more than one,
            // rejects the certificate.
            if ((chain.ChainStatus.Length == 1) && (chain.ChainStatus[0].Status == X509ChainStatusFlags.UntrustedRoot))
            {
                string rootThumbprint = chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint;
                return ((rootThumbprint == rootCert.Thumbprint) || (rootThumbprint == caCert.Thumbprint));
            }
            return false;
        }

        private bool InstallNewLabel(string CertToChange = "TLS_TOKEN_Certificate", string NewName = "Old_TLS_TOKEN_Certificate")
        {
            try
            {
                // Renames the token object with label CertToChange to NewName. ReplaceCert uses
                // this to move the current certificate aside and to move it back.
                _tokenRenewer.ChangeLabel(CertToChange, NewName);
                return true;
            }
            catch (Exception exception)
            {
                _statusDesc = string.Format("Error changing certifcate label: {0}\r\n{1}", exception.Message, exception.StackTrace);
                return false;
            }
        }

        private bool InstallNewLabel(X509Certificate2 cert, string CertToChange = "TLS_TOKEN_Certificate")
        {
            try
            {
                // Writes the certificate bytes to the token under the given label. Errors land in
                // _statusDesc rather than propagating.
                _tokenRenewer.LoadCertificate(CertToChange, cert.RawData);
                return true;
            }
            catch (Exception exception)
            {
                _statusDesc = string.Format("Error installing new certificate: {0}\r\n{1}", exception.Message, exception.StackTrace);
                return false;
            }
        }

        private void ReportMessage(string s)
        {
            // Copies the delegate first, so a handler removed between the null test and the call
            // cannot cause a null call. The sender is always null.
            EventHandler<MyEventArgs> onMessage = this.MessageEvent;
            if (onMessage != null)
            {
                MyEventArgs e = new MyEventArgs(s);
                onMessage(null, e);
            }
        }

        private bool RevokeOldCert(string oldCertLabelName)
        {
            try
            {
                // Deletes the token object with this label. ReplaceCert uses it both to drop the
                // old certificate and to remove a new one that failed verification.
                _tokenRenewer.DeleteObject(oldCertLabelName);
                return true;
            }
            catch (Exception exception)
            {
                _statusDesc = string.Format("Error deleting old certifcate: {0}\r\n{1}", exception.Message, exception.StackTrace);
                return false;
            }
        }

        private void SafeDispose(bool explicitly)
        {
            // The renewer is disposed only on an explicit Dispose and only when this handler
            // created it. Since _tokenRenewer is static, this also closes it for any other
            // instance. The object is marked disposed either way.
            if (!this._disposed && (explicitly && (_tokenRenewer != null)))
            {
                if (!_alreadyLoggedIn)
                {
                    _tokenRenewer.Dispose();
                }
            }
            this._disposed = true;
        }

        private static string Password =>
            ":";

        private static string ADPass =>
            "cn=admin";

        public static TokenUpdateWindowService.ClientSideTokenUpdateStatus UpdateStatus =>
            _updateStatus;

        public string StatusDescription =>
            _statusDesc;

        public TokenType MyType =>
            _type;

        public string TokenSerialNumber =>
            _serialNumber;

        public X509Certificate2 TLSCertificate =>
            _TLSCertificate;

        public string TokenIP =>
            _cardIP;

        public RenewalHandler(string tokenUpdateServer, TokenCertificateRenewer tokenInput)
        {
            if (tokenInput == null)
            {
                throw new Exception("Input TokenCertificateRenewer must no be null");
            }
            // Marks the renewer as externally owned: no Login and no Dispose by this class. _type
            // is not set here, so it keeps whatever value an earlier handler left.
            _alreadyLoggedIn = true;
            _tokenRenewer = tokenInput;
            this.URL = string.Format("{0}{1}/WebService/{2}", "http://", tokenUpdateServer, "TokenUpdateService.UpdateService");
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.Assertion)]
        public bool UpdateCert(int expire = 3)
        {
            bool flag = false;
            // Refreshes the shared token data first, since this constructor path does not read it.
            this.GetPublicInfo();
            _isExpiring = true;
            flag = this.UpdateCertWithUrl(this.URL, expire);
            if (flag)
            {
                return true;
            }
            // Reaching this point with _isExpiring still true means the certificate needed renewal
            // but a step failed, so that case throws with the last step name. A not-yet-expiring
            // certificate just returns false.
            if (_isExpiring)
            {
                throw new Exception(_UpdateError);
            }
            return false;
        }

        public RenewalHandler(string eTokenDll = @"c:\windows\system32\eTPKCS11.dll")
        {
            // A path not ending in the library file name is treated as a folder. For example,
            // "d:\libs" becomes "d:\libs\" plus the file name.
            if (!eTokenDll.EndsWith("eTPKCS11.dll"))
            {
                if (!eTokenDll.EndsWith(@"\"))
                {
                    eTokenDll = eTokenDll + @"\";
                }
                eTokenDll = eTokenDll + "eTPKCS11.dll";
            }
            if (!File.Exists(eTokenDll))
            {
                throw new Exception(string.Format("Can't find the dll: {0}", "eTPKCS11.dll"));
            }
            try
            {
                _alreadyLoggedIn = false;
                // This handler owns the renewer it creates here, so UpdateCertWithUrl and Dispose
                // are allowed to dispose it.
                _tokenRenewer = new TokenCertificateRenewer("TokenUpdateService.UpdateService", eTokenDll);
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("Unable to open access the dll: {0}", exception.Message));
            }
            // Throws if the token lacks the TLS or CA certificate. The type that picks the login
            // password comes from the TLS certificate just read.
            this.GetPublicInfo();
            _type = GetTypeFromCert(_TLSCertificate);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.Assertion)]
        public bool UpdateCertWithUrl(string url, int expire = 3)
        {
            bool flag = false;
            this.URL = url;
            try
            {
                X509Certificate2 certificate;
                // Uses the TLS certificate already loaded by GetPublicInfo; calling this before
                // any public-info read leaves it null.
                if (!this.CertIsExpiring(_TLSCertificate, expire))
                {
                    _isExpiring = false;
                    _statusDesc = $"no need to renew cert: {expire} month";
                    return false;
                }
                bool flag2 = _alreadyLoggedIn;
                if (!_alreadyLoggedIn)
                {
                    // Only a handler that opened the token itself logs in. Login returns false
                    // when the certificate type has no known password.
                    flag2 = this.Login();
                }
                if (flag2)
                {
                    flag2 = this.GetNewCert(_serialNumber, _TLSCertificate, out certificate);
                    if (flag2)
                    {
                        _UpdateError = "Verifying new cert";
                        this.ReportMessage(_UpdateError);
                        flag2 = this.IsCertUpdatable(certificate);
                        if (flag2)
                        {
                            _UpdateError = "Installing new cert";
                            this.ReportMessage(_UpdateError);
                            flag2 = this.ReplaceCert(certificate);
                            if (flag2)
                            {
                                // VerifyToken has already re-read the token inside ReplaceCert;
                                // this keeps the certificate object the server sent as the current
                                // one.
                                _TLSCertificate = certificate;
                                this.ReportMessage("Update token cert succeeded!");
                                flag = flag2;
                            }
                            else
                            {
                                _UpdateError = "Error installing new cert";
                                this.ReportMessage(_UpdateError);
                            }
                        }
                        else
                        {
                            _UpdateError = "New cert failed verification";
                            this.ReportMessage(_UpdateError);
                        }
                    }
                    else
                    {
                        _UpdateError = "No new certs";
                        this.ReportMessage(_UpdateError);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early not-expiring return, so the server
                // always gets the outcome. It then closes the token session when this handler owns
                // it.
                this.LogStatusWithServer();
                if (!_alreadyLoggedIn)
                {
                    _tokenRenewer.Dispose();
                }
            }
            return flag;
        }

        public static bool TestConnectivity(string serialNumber, X509Certificate2 oldCert, string url, out X509Certificate2 newCert, out string description)
        {
            bool flag = false;
            newCert = null;
            // Argument problems throw before the try block, so they are not turned into a status.
            if (string.IsNullOrEmpty(serialNumber) || (oldCert == null))
            {
                throw new Exception("Input TokenSN and CertRaw must not be null or empty");
            }
            try
            {
                TokenUpdateWindowService.UpdateService service = new TokenUpdateWindowService.UpdateService();
                try
                {
                    service.Url = url;
                    TokenUpdateWindowService.CertificateResult result = service.GetCertificate(serialNumber, oldCert.RawData);
                    // Success here means only that the server answered: with the current
                    // certificate it is expected to report no new certificate available.
                    if (result.Status == TokenUpdateWindowService.ServerSideCertificateStatus.NotAvailable)
                    {
                        flag = true;
                        description = "Server Connection OK!";
                    }
                    else
                    {
                        description = "Server connection check failed";
                    }
                }
                finally
                {
                    if (service != null)
                    {
                        service.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // Also updates the shared static status, which later reports from any instance
                // will see.
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.OtherException;
                description = string.Format("Get exception: {0}, exception update status: {1}", exception.Message, _updateStatus.ToString());
            }
            return flag;
        }

        public bool GetNewCert(string serialNumber, X509Certificate2 oldCert, out X509Certificate2 newCert)
        {
            bool flag = false;
            newCert = null;
            if (string.IsNullOrEmpty(serialNumber) || (oldCert == null))
            {
                // Invalid arguments throw to the caller, while service failures below are turned
                // into OtherException and a false return.
                throw new Exception("Input TokenSN and CertRaw must not be null or empty");
            }
            try
            {
                TokenUpdateWindowService.UpdateService service = new TokenUpdateWindowService.UpdateService();
                try
                {
                    service.Url = this.URL;
                    TokenUpdateWindowService.CertificateResult result = service.GetCertificate(serialNumber, oldCert.RawData);
                    if (result.Status == TokenUpdateWindowService.ServerSideCertificateStatus.Available)
                    {
                        newCert = new X509Certificate2(result.Certificate);
                        flag = true;
                        _statusDesc = "Certificate accepted";
                    }
                    else
                    {
                        // Any status other than Available is cast straight into the client status
                        // enum, which depends on the two enums sharing numeric values.
                        _updateStatus = (TokenUpdateWindowService.ClientSideTokenUpdateStatus) result.Status;
                        _statusDesc = string.Format("Checking server status: {0}", _updateStatus.ToString());
                    }
                }
                finally
                {
                    if (service != null)
                    {
                        service.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.OtherException;
                _statusDesc = string.Format("Get exception: {0}, exception update status: {1}", exception.Message, _updateStatus.ToString());
            }
            return flag;
        }

        private bool IsCertUpdatable(X509Certificate2 cert)
        {
            // Acceptance rests only on the chain check in IdentityVerification, with no expiry or
            // subject test here.
            if (IdentityVerification(cert))
            {
                _statusDesc = "Certificate accepted";
                return true;
            }
            _statusDesc = $"input cert is not acceptable: {cert.Subject}";
            _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.VerificationFailed;
            return false;
        }

        public bool ReplaceCert(X509Certificate2 newCert)
        {
            if (!this.IsCertValid(newCert))
            {
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.InvalidCertificate;
                _statusDesc = "New cert is not acceptable";
                return false;
            }
            // The current certificate is renamed aside before the new one is written, so the TLS
            // label is free and the old certificate can be restored if a later step fails.
            if (!this.InstallNewLabel("TLS_TOKEN_Certificate", "Old_TLS_TOKEN_Certificate"))
            {
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.LabelChangeFailed;
                _statusDesc = $"Failed to rename old cert: {_statusDesc}";
                return false;
            }
            if (!this.InstallNewLabel(newCert, "TLS_TOKEN_Certificate"))
            {
                // Rollback: the old certificate goes back under the TLS label. The rollback's own
                // result is not checked, and _statusDesc keeps the load error.
                this.InstallNewLabel("Old_TLS_TOKEN_Certificate", "TLS_TOKEN_Certificate");
                _statusDesc = $"Failed to load new cert: {_statusDesc}";
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.ReplaceFailed;
                return false;
            }
            if (!this.VerifyToken())
            {
                // After a failed re-check, the newly written certificate is deleted and the old
                // one is renamed back.
                this.RevokeOldCert("TLS_TOKEN_Certificate");
                this.InstallNewLabel("Old_TLS_TOKEN_Certificate", "TLS_TOKEN_Certificate");
                _statusDesc = "Token verification failed after loading new cert";
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.InvalidCertificate;
                return false;
            }
            if (!this.RevokeOldCert("Old_TLS_TOKEN_Certificate"))
            {
                // At this point the new certificate is installed and verified, but the old object
                // is still on the token under the old label.
                _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.PartialyFailed;
                _statusDesc = $"Failed to revoke cert: {_statusDesc}";
                return false;
            }
            _updateStatus = TokenUpdateWindowService.ClientSideTokenUpdateStatus.Success;
            _statusDesc = $"Token:{_serialNumber}, IP: {_cardIP}, update succfully!";
            return (_updateStatus == TokenUpdateWindowService.ClientSideTokenUpdateStatus.Success);
        }

        public bool VerifyToken()
        {
            // Re-reads the token so the check sees what was actually written. This also refreshes
            // the shared TLS certificate, CA, serial number and IP, and throws if either
            // certificate is now missing.
            this.GetPublicInfo();
            return this.IsCertValid(_TLSCertificate);
        }

        public bool Login()
        {
            string tokenPassword = this.GetTokenPassword();
            // An empty password means the certificate subject matched no known type, so no login
            // is tried.
            if (string.IsNullOrEmpty(tokenPassword))
            {
                _statusDesc = "No password to login the card";
                return false;
            }
            // Exceptions from the token login are not caught here and propagate to the caller.
            _tokenRenewer.Login(tokenPassword);
            return true;
        }

        public string GetTokenPassword() =>
            GetTokenPassword(_TLSCertificate);

        public static string GetTokenPassword(X509Certificate2 TLSCertificate)
        {
            // The password is chosen only from the certificate subject type; an unknown type gives
            // an empty string.
            switch (GetTypeFromCert(TLSCertificate))
            {
                case TokenType.CuctomE2_2048:
                    return ADPass;

                case TokenType.Giemp:
                    return Password;

                default:
                    return string.Empty;
            }
        }

        public TokenPublicInfo GetPublicInfo()
        {
            _tokenPublicInfo = _tokenRenewer.GetTokenPublicInfo();
            _TLSCertificate = this.GetTokenCertificate("TLS_TOKEN_Certificate");
            _CaCertificate = this.GetTokenCertificate("TLS_TOKEN_CaCertificate");
            // The serial number is stored before the certificate checks, so it is updated even
            // when this method then throws.
            _serialNumber = _tokenPublicInfo.SerialNumber;
            if (_TLSCertificate != null)
            {
                if (_CaCertificate != null)
                {
                    // The card IP is taken from the TLS certificate's common name through
                    // FormatName.
                    _cardIP = this.FormatName(_TLSCertificate);
                    return _tokenPublicInfo;
                }
                else
                {
                    throw new Exception("No tls certificate found on this device");
                }
            }
            throw new Exception("No tls certificate found on this device");
        }

        public bool CertIsExpiring(X509Certificate2 cert, int months = 3)
        {
            // True when expiry falls before now plus the given months. With months = 3, a
            // certificate ending in two months is expiring and one ending in five is not; months =
            // 0 matches only certificates already past NotAfter.
            return cert.NotAfter < DateTime.UtcNow.AddMonths(months);
        }

        public void Dispose()
        {
            this.SafeDispose(true);
            // No finalizer work is needed after an explicit dispose, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
