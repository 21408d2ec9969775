using Seltalin.FieldApps.TokenUpdateHandler.TokenUpdateWindowService;
using sysCert = System.Security.Cryptography.X509Certificates;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace Seltalin.FieldApps.TokenUpdateHandler
{
    /// <summary>
    /// Updates the certificate on one PKCS#11 token slot, using library path, slot and PIN from app
    /// settings.
    /// </summary>
    public class Upgrader
    {
        PKCS11.Crypto_PKCS11 pkcs11;

        /// <summary>
        /// A missing libfile or password setting makes ToString throw, while a missing tokenslot
        /// converts to slot zero.
        /// </summary>
        public Upgrader()
        {
            // Local vars and objs
            string libFile, pin;
            long slotID;

            // Get lib file path
            libFile = ConfigurationManager.AppSettings["libfile"].ToString();

            // Get the token slot ID - so that we only interact with this token
            slotID = Convert.ToInt64(ConfigurationManager.AppSettings["tokenslot"]);

            // Get the pin 
            pin = ConfigurationManager.AppSettings["password"].ToString();

            // Instantiate the PKCS11 object
            this.pkcs11 = new PKCS11.Crypto_PKCS11(libFile, pin, slotID);

        }

        /// <summary>
        /// The default token type sends the status to TokenRenewalWindowsService.
        /// </summary>
        public bool UpdateCert(string hashKey, string request)
        {
            // Call update cert without token type param, so default is used
            return UpdateCert(hashKey, request, TokenType.Handsets_PKI_Station);
        }

        /// <summary>
        /// Returns true only when validation and import both succeed, and only then is a status
        /// posted; failures are never reported to the server.
        /// </summary>
        public bool UpdateCert(string hashKey, string request, TokenType tokenType)
        {
            // Local vars and objs
            bool response = false;

            // We are currently only using the HTTP POST - so get the latest cert request, validate it and send it back to server
            long privKey;
            ClientSideTokenUpdateStatus status;
            byte[] retVal = null;


            // Get the last cert request from server and send it to the validation stage
            retVal = GetLatestCertRequest(hashKey, request);

            // Get the current cert info from the token
            string serial;
            string subjectName;
            string sAlgorithm;
            retVal = GetPrivateKeyInfo(out serial, out subjectName, out sAlgorithm);

            // Validate the cert, if valid then send response back
            status = ProcessCert(retVal, serial, subjectName, sAlgorithm, out privKey);

            // If everything has been ok ...
            if (status == ClientSideTokenUpdateStatus.UpdateCompleted)
            {

                // if we are here, the update has taken place...
                // Send HTTP POST request to Web Service with status message
                if (tokenType == TokenType.Handsets_PKI_Station)
                {
                    // Only Handsets_PKI_Station uses this service; every other token type goes to
                    // the CHS service.
                    this.PostUpdateStatusToServer(hashKey, status);
                }
                else
                {
                    this.PostUpdateStatusToCHSServer(hashKey, status);
                }

                // Set response
                response = true;
            }
            else
            {
                // Otherwise set response to failed
                response = false;
            }

            // Return response to caller
            return response;
        }

        /// <summary>
        /// Uses only the first token certificate, and an empty collection throws. Days truncates
        /// toward zero: 36 hours left gives 1, and 12 hours past expiry still gives 0.
        /// </summary>
        public int GetDaysUntilExpiry()
        {
            // Local variables and objects
            X509Certificate2Collection certList;
            X509Certificate2 cert;
            int days = -1;

            // Instantiate the cert with cert stored on device
            certList = this.pkcs11.GetX509Certificates();
            cert = certList[0];

            // Work out days until expiry
            TimeSpan diff = (cert.NotAfter - DateTime.Now);
            days = diff.Days;

            // Return days until expiry
            return days;
        }

        // -----------------------------------------------------------------
        // INTERNAL HELPERS
        // -----------------------------------------------------------------

        private byte[] GetLatestCertRequest(string HashKey, string request)
        {
            // Local vars and objs
            byte[] data = null;

            
            // Base64 decode the string into a byte stream
            data = Convert.FromBase64String(request);

            // Return data
            return data;
        }

        /// <summary>
        /// Reads only the first certificate. With none, all outputs are empty and the empty array
        /// makes ProcessCert return CertNotReceived.
        /// </summary>
        private byte[] GetPrivateKeyInfo(out string serial, out string subjectName, out string hashAlgorithm)
        {
            // Local vars and objs
            X509Certificate2Collection certList;
            X509Certificate2 cert = null;

            // Get cert collection
            certList = this.pkcs11.GetX509Certificates();

            // Check its not empty
            if (certList.Count > 0)
            {
                // Get the first cert and capture info
                cert = certList[0];
                serial = cert.SerialNumber;
                subjectName = cert.Subject;
                // This OID string is later compared exactly against the incoming certificate.
                hashAlgorithm = cert.SignatureAlgorithm.Value;
            }
            else
            {
                // Set values to empty
                serial = "";
                subjectName = "";
                hashAlgorithm = "";
            }

            // Return
            return cert != null ? cert.RawData : new byte[0];
        }

        /// <summary>
        /// privKey is set to zero on every path because an out parameter must be assigned before
        /// returning.
        /// </summary>
        private ClientSideTokenUpdateStatus ProcessCert(byte[] request, string curCertSerial, string curCertSubject, string curCertHashAlgorithm, out long privKey)
        {
            // Local vars and objs
            ClientSideTokenUpdateStatus status;

            // Validate request exists
            if (request.Length > 0)
            {
                try
                {
                    // Validate cert request
                    status = ValidateCertsForUpdate(request, curCertSerial, curCertSubject, curCertHashAlgorithm);

                    // Execute code based on Status result
                    switch (status)
                    {
                        case ClientSideTokenUpdateStatus.UpdateCompleted:
                            // Update token
                            privKey = 0;
                            // The validation result is replaced by the import result. Import
                            // failures come back as CorruptCertReceived rather than reaching the
                            // catch below.
                            status = UpdateTokenWithNewCertificate(request);
                            break;
                        default:
                            privKey = 0;
                            break;
                    }


                    // Return resulting status
                    return status;
                }
                catch (Exception ex)
                {
                    // Ignore for now
                    privKey = 0;
                    // Any exception from parsing or validation ends up here.
                    return ClientSideTokenUpdateStatus.Exception;
                }
            }
            else
            {
                privKey = 0;
                return ClientSideTokenUpdateStatus.CertNotReceived;
            }
        }

        /// <summary>
        /// Any mismatch with the token certificate, or a certificate outside its validity window,
        /// gives InvalidValidity. UpdateCompleted here only means the checks passed.
        /// </summary>
        private ClientSideTokenUpdateStatus ValidateCertsForUpdate(byte[] cert, string serial, string subjectName, string hashAlgorithm)
        {
            // Local vars and objs
            X509Certificate2 certNew, certOld;

            // Get the cert from the stream...
            certNew = new X509Certificate2(cert);

            // Load the same cert again as exportable...
            certOld = new X509Certificate2(cert, "", X509KeyStorageFlags.Exportable);

            // Check Serial
            if (serial != certOld.SerialNumber)
            {
                return ClientSideTokenUpdateStatus.InvalidValidity;
            }

            // Check Cert hash Algorithm
            if (hashAlgorithm != certNew.SignatureAlgorithm.Value)
            {
                return ClientSideTokenUpdateStatus.InvalidValidity;
            }

            // Check Subject Name
            if (subjectName != certNew.Subject)
            {
                return ClientSideTokenUpdateStatus.InvalidValidity;
            }

            // Check validity of new cert
            if (certNew.NotBefore > DateTime.Now || certNew.NotAfter < DateTime.Now)
            {
                
                // The cert is not valid at the current time...
                return ClientSideTokenUpdateStatus.InvalidValidity;
            }

            // Return 
            return ClientSideTokenUpdateStatus.UpdateCompleted;
        }

        private ClientSideTokenUpdateStatus UpdateTokenWithNewCertificate(byte[] certAsBytes)
        {
            // Local vars and objs
            X509Certificate2 cert;
            ClientSideTokenUpdateStatus status;
            // Import cert
            try
            {
                // Convert cert to X509Cert
                cert = new X509Certificate2(certAsBytes);

                // Write X509 Cert ...
                this.pkcs11.ImportX509Certificate(cert, "", X509KeyStorageFlags.UserKeySet);

                // Return
                status = ClientSideTokenUpdateStatus.UpdateCompleted;

            }
            catch
            {
                // If Exception occurs mark status as CorruptCertReceived
                status = ClientSideTokenUpdateStatus.CorruptCertReceived;
            }

            // Return 
            return status;
        }

        private void PostUpdateStatusToServer(string HashKey, ClientSideTokenUpdateStatus status)
        {
            // Call web service with HasKey and RenewalStatus message...
            TokenRenewalWindowsService sws = new TokenRenewalWindowsService();
            // Sends the process's current Windows credentials to the service.
            sws.UseDefaultCredentials = true;
            // Exceptions here are not caught, so they leave UpdateCert after the token has already
            // been updated.
            sws.PostClientUpdateStatus(HashKey, status);
        }

        private void PostUpdateStatusToCHSServer(string hashKey, ClientSideTokenUpdateStatus status)
        {
            // Local objects and vars
            TokenRenewalCHSWinService sws;

            // Instantiate the CHS web service
            sws = new TokenRenewalCHSWinService();
            sws.UseDefaultCredentials = true;
            sws.PostClientUpdateStatus(hashKey, status);
        }
    }
}
