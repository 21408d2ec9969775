/*
 * Manages one TLS client connection per Token object on top of a hardware-token crypto provider
 * that is shared by every Token in the process. Init sets up the provider once under the static
 * SyncLock. That step loads the token's certificates, splits the client certificate subject into
 * host, issuer and tag parts, and logs in. Init then checks the configured certificate files and
 * the local host name before it builds the connection. The instance moves from Uninitialized to
 * Initialized, then to Open through OpenSocket; Send, Receive and SendRequestReceiveReply require
 * Open, and CloseSocket or Dispose move it to Closed. Every provider or connection call runs
 * inside SyncLock, and failures come back as TokenStatus values instead of exceptions.
 * RenewCertificate swaps the certificate by releasing and rebuilding the shared provider state.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Configuration;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Text;
using BELVENIA.SDK.TLSClient.Managed;
using Seltalin.FieldApps.PKCS11;
using Seltalin.FieldApps.TokenUpdateHandler;
using System.IO;

namespace BELVENIA.SDK.TLSClient
{
    /// <summary>
    /// The debugger steps over this class's code. Connection and State belong to each instance,
    /// while the provider, the certificate and the parsed subject parts are static and shared by
    /// all instances.
    /// </summary>
    [DebuggerStepThrough()]
    public class Token : IDisposable
    {
        #region defines

        /// <summary>
        /// Sixty, the same value the shorter overloads pass as their timeout in seconds.
        /// </summary>
        private const int DefaultTimeout = 60;

        #endregion

        #region private members

        /// <summary>
        /// Created by Init and disposed by ResetConnection and Dispose; it stays null until Init
        /// gets past all its checks, and Dispose sets it back to null.
        /// </summary>
        internal ManagedToken Connection;

        /// <summary>
        /// Static lock around provider creation and around every call into the provider or a
        /// connection. The Synchronized attribute only locks the single instance, so this lock is
        /// what serialises token access across different Token objects.
        /// </summary>
        internal static readonly object SyncLock;
        /// <summary>
        /// Created lazily by InitializeCryptoProvider and set back to null by
        /// ReleaseCryptoProvider; the static helpers below dereference it directly.
        /// </summary>
        internal static CryptoServiceProvider CryptoProvider;

        /// <summary>
        /// Several checks use State &lt; TokenState.Initialized, which treats every state ordered
        /// before Initialized as not ready, so the enum order matters.
        /// </summary>
        private TokenState mState;
        private bool disposed;

        private const int extensionFieldVersion = 3;

        /// <summary>
        /// Self-issued certificates (subject equal to issuer) found on the token; filled by
        /// LoadCertificates and emptied by ReleaseCryptoProvider.
        /// </summary>
        private static readonly List<X509Certificate2> tokenCertificateCAChain;
        /// <summary>
        /// Token certificates that are neither self-issued nor stored under AppAuth.CertificateId
        /// and whose subject contains " CT" or " CA".
        /// </summary>
        internal static readonly List<X509Certificate2> CandidateCertificates;

        /// <summary>
        /// Key size in bytes, e.g. a 2048-bit key gives 256; 0 until the provider is set up.
        /// </summary>
        internal static int KeySize;
        /// <summary>
        /// Read from the token only when IsFlagged is true after login, otherwise null.
        /// </summary>
        internal static RSAPublicKey RsaPublicKey;

        /// <summary>
        /// Set only by GetClientIdentity for a MARKER_2 subject and cleared only by
        /// ReleaseCryptoProvider.
        /// </summary>
        internal static bool IsFlagged;
        /// <summary>
        /// True when a MARKER_2 subject also contains "IBS".
        /// </summary>
        internal static bool HasSubjectMarker;

        /// <summary>
        /// Copy of the token certificate stored under AppAuth.CertificateId; ParseSubjectName,
        /// GetClientIdentity and KeySize all dereference it, so it must be set before they run.
        /// </summary>
        internal static X509Certificate2 Certificate;
        /// <summary>
        /// Part of the first subject value before its first underscore, e.g. "node7_abc" gives
        /// "node7"; CheckConfiguredHostName uses it as the expected host name.
        /// </summary>
        private static string mClientSOC;
        /// <summary>
        /// Part of the first subject value after its first underscore, or empty when there is none.
        /// </summary>
        private static string mClientSOCTx;
        /// <summary>
        /// Set by ParseSubjectName; the values "ISF", "IBS" and "IOP" make CheckHostName succeed
        /// without a host lookup.
        /// </summary>
        private static string mClientIssuerCode;
        private static string mClientIssuerCN;

        #endregion

        #region properties

        internal TokenState State
        {
            get
            {
                return this.mState;
            }

            set
            {
                this.mState = value;
            }
        }

        #endregion

        #region construction

        /// <summary>
        /// Sets the same defaults that ReleaseCryptoProvider restores, so a release returns the
        /// static state to how it was at class load.
        /// </summary>
        static Token()
        {
            SyncLock = new object();
            tokenCertificateCAChain = new List<X509Certificate2>();
            CandidateCertificates = new List<X509Certificate2>();
            KeySize = 0;
            RsaPublicKey = null;
            IsFlagged = false;
            HasSubjectMarker = false;
            Certificate = null;
            mClientSOC = string.Empty;
            mClientSOCTx = string.Empty;
            mClientIssuerCode = string.Empty;
            mClientIssuerCN = string.Empty;
        }

        /// <summary>
        /// Does not touch the token or the network; nothing works until Init succeeds. The
        /// operation mode is set through a static call, so it applies process-wide and the last
        /// constructed Token wins.
        /// </summary>
        public Token()
        {
            // initial token state - uninitialized
            this.State = TokenState.Uninitialized;
            // determine token logging mode - configured in app.config
            string operationInfoHandling = ConfigurationManager.AppSettings["belvenia_sdk_operation_mode"];
            // Only a missing key falls back; an empty value is passed on unchanged.
            if (operationInfoHandling == null)
            {
                operationInfoHandling = "LM";
            }

            // initialize logging mode
            ManagedToken.SetOperationMode(operationInfoHandling);
        }

        #endregion

        #region methods

        /// <summary>
        /// The provider is set up before the state check, so even a rejected second call still
        /// ensures the shared provider exists. The host check and the connection need the
        /// certificate fields that this setup fills, so that call must stay first.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Init()
        {
            TokenStatus tokenStatus;
            try
            {
                // Any exception thrown here is mapped to a status by the outer catches, including
                // the TLSClientException that GetClientIdentity throws for an unknown subject.
                this.InitializeCryptoProvider();

                string tokenInitString = ManagedLogger.FormatDebugMessage("Token.Init", 0, "LD-CT");
                ManagedLogger.LogDebug(tokenInitString);

                // token state must be: "Uninitialized"
                if (this.State != TokenState.Uninitialized)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.InvalidState, "Token.Init", 1, ManagedError.ErrorTable[100001], ""));
                    // A second Init on the same object ends here; ResetConnection sets
                    // Uninitialized before it calls Init again.
                    return TokenStatus.InvalidState;
                }

                // read token files paths from app.config 
                string tokenAppPath = ConfigurationManager.AppSettings["CertPath"];
                // Only a null setting falls back; the default is built from the current directory,
                // e.g. C:\app gives C:\app\config\ssl\application.cer.
                if (tokenAppPath == null)
                {
                    tokenAppPath = Path.Combine(Environment.CurrentDirectory, @"config\ssl\application.cer");
                }
                string tokenAppPathConfigured = tokenAppPath;
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Init", 2, "CertFile Path: " + tokenAppPathConfigured));
                string tokenCaPath = ConfigurationManager.AppSettings["ChainCertPath"];
                if (tokenCaPath == null)
                {
                    // This default is relative, so File.Exists and the connection resolve it
                    // against the current directory.
                    tokenCaPath = "config\\ssl\\ca.cer";
                }
                string tokenCaPathConfigured = tokenCaPath;
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Init", 2, "ChainCertFile Path: " + tokenCaPathConfigured));
                // Both files are checked before anything is built; a missing one returns
                // InternalError and leaves State Uninitialized, so Init can be called again.
                if (File.Exists(tokenAppPathConfigured) == false)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.InternalError, "Token.Init", 3, ManagedError.ErrorTable[38001] + tokenAppPathConfigured + " file not found", ""));
                    return TokenStatus.InternalError;
                }
                if (File.Exists(tokenCaPathConfigured) == false)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.InternalError, "Token.Init", 3, ManagedError.ErrorTable[38001] + tokenCaPathConfigured + " file not found", ""));
                    return TokenStatus.InternalError;
                }
                // prepare token
                try
                {
                    // check the host name of the token certificate
                    tokenStatus = CheckConfiguredHostName();
                    if (tokenStatus != TokenStatus.Success)
                    {
                        return tokenStatus;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the host check becomes GeneralError here, before a
                    // connection exists.
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Init", 2, ManagedError.ErrorTable[3] + "/PKCS11Exception", ex.ToString()));
                    return TokenStatus.GeneralError;
                }
                // The identity string comes from the client certificate subject, so it matches the
                // identity used to log the provider in.
                Connection = new ManagedToken(GetClientIdentity(), AppAuth.Key, tokenAppPathConfigured, tokenCaPathConfigured);

                // initialization successfull
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Init", 0, "LM"));
                // State changes only after the connection object exists, so every earlier return
                // leaves the token Uninitialized.
                State = TokenState.Initialized;

                tokenStatus = TokenStatus.Success;
            }
            catch (TLSClientException ex)
            {
                // Keeps the exception's own status, e.g. GeneralError from GetClientIdentity.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.Init", 1, ManagedError.ErrorTable[100005], ex.ToString()));
                tokenStatus = ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Init", 1, ManagedError.ErrorTable[100003] + "exception", ex.ToString()));
                tokenStatus = TokenStatus.GeneralError;
            }

            return tokenStatus;
        }

        /// <summary>
        /// Uses double-checked locking: the outer null test skips the lock once the provider
        /// exists. The inner test stops a thread that was waiting on the lock from building a
        /// second provider. The steps run in a fixed order: load certificates, parse the subject,
        /// compute the key size, log in, then fetch the RSA key. Each step reads fields set by the
        /// steps before it.
        /// </summary>
        internal virtual void InitializeCryptoProvider()
        {
            // initialize provider - only once (static)
            if (CryptoProvider == null)
            {
                lock (SyncLock)
                {
                    if (CryptoProvider == null)
                    {
                        try
                        {
                            CryptoProvider = new CryptoServiceProvider(AppAuth.CryptokiLibrary, AppAuth.CryptokiClass);
                            // LoadCertificates appends to the static lists without clearing them.
                            // A new provider is only built when CryptoProvider is null, which is
                            // after class load or after ReleaseCryptoProvider has cleared the
                            // lists.
                            LoadCertificates(CryptoProvider.GetTokenPublicInfo().Certificates);
                            ParseSubjectName();
                            // The key size in bits is divided by 8, e.g. 2048 bits gives 256
                            // bytes.
                            KeySize = Certificate.PublicKey.Key.KeySize / 8;
                            // GetClientIdentity throws for an unknown subject. Any exception here
                            // releases the provider before it escapes, so a later Init sets it up again.
                            CryptoProvider.Login(GetClientIdentity());
                            // GetClientIdentity, evaluated as the Login argument just above, has
                            // already set IsFlagged for this certificate.
                            if (IsFlagged)
                            {
                                RsaPublicKey = CryptoProvider.GetRSAPublicKey(AppAuth.PublicKeyId);
                            }
                            else
                            {
                                RsaPublicKey = null;
                            }
                        }
                        catch
                        {
                            // Resets every static field before rethrowing, so a partial setup
                            // never stays in place and the caller's handlers still see the
                            // original exception.
                            ReleaseCryptoProvider();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the current connection and runs Init again. Init reuses the shared provider as
        /// long as it has not been released, so this does not reread the token's certificates.
        /// Connection is not set to null here; a successful Init replaces it.
        /// </summary>
        internal TokenStatus ResetConnection()
        {
            TokenStatus tokenStatus;
            try
            {
                string functionName = ManagedLogger.FormatDebugMessage("Token.Reset", 0, "entry");
                ManagedLogger.LogDebug(functionName);
                if (Connection == null)
                {
                    // With no connection the state is left as it is, so the following Init only
                    // proceeds if State is already Uninitialized.
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Reset", 1, "no connection to release"));
                }
                else
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Reset", 1, "releasing connection"));
                    Connection.Dispose();
                    State = TokenState.Uninitialized;
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Reset", 2, "connection released"));
                }

                // Init returns a status instead of throwing, so the catches below handle only
                // exceptions raised outside Init.
                TokenStatus initStatus = Init();
                if (initStatus != TokenStatus.Success)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(initStatus, "Token.Reset", 1, "reset failed", ""));
                }
                else
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Reset", 0, "SUCCESS"));
                }

                tokenStatus = initStatus;
            }
            catch (TLSClientException ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.Reset", 1, "reset failed", ex.ToString()));
                tokenStatus = ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Reset", 2, "reset failed", ex.ToString().Replace("\r\n", "")));
                tokenStatus = TokenStatus.GeneralError;
            }

            return tokenStatus;
        }

        /// <summary>
        /// Disposes the electronic token and frees up all resources / Internal static method.
        /// </summary>
        internal static void ShutDownServices()
        {
            // Both calls are static and affect every Token in the process, not only this one.
            ManagedToken.ShutDown();
            ManagedLogger.ShutDown();
        }

        /// <summary>
        /// The checks run in this order: an Uninitialized token gives MemoryError and an Open token
        /// gives ConnectionErrorLocal. An empty address or a timeout of zero or less gives
        /// ArgumentException. Then the host check runs, and only then the connect. Initialized and
        /// Closed tokens are both accepted, so a closed socket can be reopened on the same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus OpenSocket(string serverIP, int serverPort, int timeout)
        {
            string functionName = ManagedLogger.FormatDebugMessage("Token.OpenSocket", 0, string.Format("server={0}:{1}", serverIP, serverPort));
            ManagedLogger.LogDebug(functionName);

            if (State == TokenState.Uninitialized)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.OpenSocket", 1, ManagedError.ErrorTable[100001], "");
                ManagedLogger.LogError(errorString);
                return TokenStatus.MemoryError;
            }

            if (State == TokenState.Open)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ConnectionErrorLocal, "Token.OpenSocket", 1, ManagedError.ErrorTable[104001], ""));
                return TokenStatus.ConnectionErrorLocal;
            }

            if (string.IsNullOrEmpty(serverIP))
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.OpenSocket", 1, ManagedError.ErrorTable[106001], ""));
                return TokenStatus.ArgumentException;
            }

            if (timeout <= 0)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.OpenSocket", 1, string.Format(ManagedError.ErrorTable[106003], serverIP, serverPort), ""));
                return TokenStatus.ArgumentException;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.OpenSocket", 1, string.Format("Entry: server={0}:{1}, timeout={2}", serverIP, serverPort, timeout)));

            // Compares the certificate's host part with the current DNS host name and addresses on
            // every open, not only during Init.
            TokenStatus tokenStatus = CheckConfiguredHostName();
            if (tokenStatus != TokenStatus.Success)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "Token.OpenSocket", 1, string.Format(ManagedError.ErrorTable[104009], serverIP, serverPort, GetHostName()), ""));
                return tokenStatus;
            }

            try
            {
                // Held for the whole connect, so no other Token can use the provider or its
                // connection until the connect returns or throws.
                lock (SyncLock) // give priority to token usage before entering mutually excluting zone
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.OpenSocket", 2, string.Format(ManagedError.ErrorTable[104021], serverIP, serverPort)));
                    Connection.Connect(serverIP, serverPort, timeout);
                }
            }
            catch (TLSClientException ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "Token.OpenSocket", 3, string.Format(ManagedError.ErrorTable[104019], serverIP, serverPort), ex.ToString().Replace("\r\n", "")));
                // The state is not changed on failure, so the token keeps the state it had before
                // the call.
                return ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.OpenSocket", 3, string.Format(ManagedError.ErrorTable[104019], serverIP, serverPort), ex.ToString().Replace("\r\n", "")));
                return TokenStatus.GeneralError;
            }

            // Open is set only after Connect returns without throwing.
            State = TokenState.Open;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.OpenSocket", 0, "connection to " + Connection.Target + " opened"));
            return TokenStatus.Success;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus OpenSocket(string serverIP, int serverPort)
        {
            // Uses a fixed 60-second timeout.
            return this.OpenSocket(serverIP, serverPort, 60);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus SendRequestReceiveReply(byte[] request, out byte[] response)
        {
            // Uses the TLSServerExtension server type and a 60-second timeout for each of the two
            // steps.
            return this.SendRequestReceiveReply(request, out response, ServerType.TLSServerExtension, 60);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus SendRequestReceiveReply(byte[] request, out byte[] response, ServerType serverType, int timeout)
        {
            // The send and the receive each get the full timeout. A failed send returns its status
            // with a null response and does not attempt a receive.
            TokenStatus tokenStatus = this.Send(request, timeout);
            if (tokenStatus != TokenStatus.Success)
            {
                response = null;
                return tokenStatus;
            }

            return this.Receive(out response, serverType, timeout);
        }

        #region Send overloads - 1st part
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Send(byte[] request)
        {
            // Uses a fixed 60-second timeout.
            return this.Send(request, 60);
        }

        /// <summary>
        /// Sends data through open socket..
        /// </summary>
        /// <param name="request">Data to send</param>
        /// <param name="timeout">Operation timeout in seconds</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Send(byte[] request, int timeout)
        {
            // The checks run in this order: a null request gives ArgumentException and a token not
            // yet Initialized gives MemoryError. Initialized or Closed gives
            // TokenNotAttachedException and a timeout of zero or less gives ArgumentException.
            // Connection.Target is only read after the state is known to be Open, where a
            // connection exists.
            string functionName = ManagedLogger.FormatDebugMessage("Token.Send", 0, "entry");
            ManagedLogger.LogDebug(functionName);
            if (request == null)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.Send", 1, ManagedError.ErrorTable[106024], "");
                ManagedLogger.LogError(errorString);
                return TokenStatus.ArgumentException;
            }

            if (State < TokenState.Initialized)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.Send", 1, ManagedError.ErrorTable[100001], "")); // memory (state) error
                return TokenStatus.MemoryError;
            }

            if (State != TokenState.Open)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.TokenNotAttachedException, "Token.Send", 1, ManagedError.ErrorTable[104003], "")); // token error
                return TokenStatus.TokenNotAttachedException;
            }

            if (timeout <= 0)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.Send", 1, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107024], "")); // argument error
                return TokenStatus.ArgumentException;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Send", 1, string.Format("Entry: server={0}, timeout={1}", this.Connection.Target, timeout)));

            try
            {
                // Serialises the send with every other provider or connection call across all
                // Token instances.
                lock (Token.SyncLock) // prioritize token usage before entering mutually excluding zone
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Send", 2, string.Format("Sending {0} bytes...", this.Connection.Target, request.Length)));
                    Connection.Send(request, timeout);
                }
            }
            catch (TLSClientException ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.Send", 3, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107028], ex.ToString().Replace("\r\n", "")));
                // A failed send does not change State, so the token stays Open.
                return ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Send", 3, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107028], ex.ToString().Replace("\r\n", "")));
                return TokenStatus.GeneralError;
            }

            // success
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Send", 0, string.Format("data sent; server={0}, bytes={1}", this.Connection.Target, request.Length)));
            return TokenStatus.Success;
        }
        #endregion

        #region Receive overloads - 1st part

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Receive(out byte[] response)
        {
            // Uses the TLSServerExtension server type and a 60-second timeout.
            return this.Receive(out response, ServerType.TLSServerExtension, 60);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Receive(out byte[] response, ServerType serverType)
        {
            // Uses a 60-second timeout.
            return this.Receive(out response, serverType, 60);
        }
        #endregion

        #region Receive overloads - 2nd part
        /// <summary>
        /// Receives data from open socket.
        /// </summary>
        /// <param name="response">Output data received</param>
        /// <param name="timeout">Operation timeout in seconds</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus Receive(out byte[] response, ServerType serverType, int timeout)
        {
            // Set first so every early return, and any exception thrown before assignment, leaves
            // the caller with null.
            response = null;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Receive", 0, "entry"));
            if (State < TokenState.Initialized)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.Receive", 1, ManagedError.ErrorTable[100001], "")); // memory (state) error
                return TokenStatus.MemoryError;
            }

            if (State != TokenState.Open)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.TokenNotAttachedException, "Token.Receive", 1, ManagedError.ErrorTable[104003], "")); // token error
                return TokenStatus.TokenNotAttachedException;
            }

            if (timeout <= 0)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.Receive", 1, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107024], "")); // argument error
                return TokenStatus.ArgumentException;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Receive", 1, string.Format("Entry: server={0}, timeout={1}", this.Connection.Target, timeout)));

            try
            {
                lock (Token.SyncLock)
                {
                    // The server type is passed through to the connection.
                    response = this.Connection.Receive(serverType, timeout);
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Receive", 2, "connection to " + this.Connection.Target + ": data rceived"));
                }
            }
            catch (TLSClientException ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.Receive", 3, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107026], ex.ToString().Replace("\r\n", "")));
                return ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Receive", 3, "connection to " + this.Connection.Target + ManagedError.ErrorTable[107026], ex.ToString().Replace("\r\n", "")));
                return TokenStatus.GeneralError;
            }

            // A null or empty reply is reported as NoDataReceived. In the empty case the caller
            // still receives the zero-length array, not null.
            if ((response == null) || (response.Length == 0))
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.NoDataReceived, "Token.Receive", 3, ManagedError.ErrorTable[102010], ""));
                return TokenStatus.NoDataReceived;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Receive", 0, string.Format("data rceived; server={0}, bytes={1}", this.Connection.Target, response.Length)));
            return TokenStatus.Success;
        }
        #endregion

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus CloseSocket()
        {
            // Uninitialized or connectionless tokens give MemoryError and an already Closed token
            // gives TokenNotAttachedException. Initialized and Open tokens are both closed. Only
            // TLSClientException is caught here; other exception types reach the caller.
            string functionName = ManagedLogger.FormatDebugMessage("Token.CloseSocket", 0, "entry");
            ManagedLogger.LogDebug(functionName);
            if ((State == TokenState.Uninitialized) || (Connection == null))
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.CloseSocket", 1, ManagedError.ErrorTable[100001], ""));
                return TokenStatus.MemoryError;
            }

            // token must not be closed already
            if (State == TokenState.Closed)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.TokenNotAttachedException, "Token.CloseSocket", 1, ManagedError.ErrorTable[101024], ""));
                return TokenStatus.TokenNotAttachedException;
            }

            // Prefix for the log messages; it is empty when the connection has no target.
            string serverString = (this.Connection.Target == null) ? "" : "connection to " + Connection.Target + ManagedError.ErrorTable[108003];

            lock (Token.SyncLock)
            {
                try
                {
                    Connection.CloseConnection();
                    // Closed is set only after CloseConnection returns without throwing.
                    State = TokenState.Closed;
                }
                catch (TLSClientException ex)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.CloseSocket", 2, serverString + ManagedError.ErrorTable[108005], ex.ToString().Replace("\r\n", "")));
                    return ex.Status;
                }
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.CloseSocket", 0, serverString + ManagedError.ErrorTable[108008]));
            return TokenStatus.Success;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus ComposeMPKISRequest(MPKISRequestHeader header, out byte[] request, string userId, out string certIPAddress)
        {
            // The request and address outputs are reset first, so every failure return leaves null
            // and an empty string. Only an Uninitialized token is rejected, so the request can be
            // composed while the token is Initialized, Open or Closed.
            bool useDefaultIPAddress = false;

            request = null;
            certIPAddress = string.Empty;

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.ComposeMPKISRequest", 0, "LD-CT"));

            if (State == TokenState.Uninitialized)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.ComposeMPKISRequest", 1, ManagedError.ErrorTable[100001], "")); // memory (state) error
                return TokenStatus.MemoryError;
            }

            if (userId != null) // null is allowed; an empty id is rejected
            {
                if (userId.Length == 0)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.ComposeMPKISRequest", 1, ManagedError.ErrorTable[106027], "")); // argument error
                    return TokenStatus.ArgumentException;
                }
            }

            if (header == null)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ArgumentException, "Token.ComposeMPKISRequest", 1, ManagedError.ErrorTable[106025], "")); // argument error
                return TokenStatus.ArgumentException;
            }

            // The same host check as OpenSocket; any exception from it becomes GeneralError.
            TokenStatus tokenStatus;
            try
            {
                tokenStatus = CheckConfiguredHostName();
                if (tokenStatus != TokenStatus.Success)
                {
                    return tokenStatus;
                }
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.Init", 2, ManagedError.ErrorTable[3] + "/PKCS11Exception", ex.ToString()));
                return TokenStatus.GeneralError;
            }

            try
            {
                // The choice is made by the header's runtime type: MPKISRequestHeaderV3 goes to
                // the V3 builder and the final log marks the address as DEFAULT; any other header
                // goes to the V2 builder and is marked CERT.
                if (header is MPKISRequestHeaderV3)
                { // version 3
                    useDefaultIPAddress = true;
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.ComposeMPKISRequest", 1, "LD-CT"));
                }
                else
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.ComposeMPKISRequest", 1, "LD-CT"));
                }

                lock (Token.SyncLock)
                {
                    if (useDefaultIPAddress == true)
                    {
                        // The connection fills request and certIPAddress through the ref
                        // parameters.
                        Connection.ComposeMPKISRequestV3(header as MPKISRequestHeaderV3, ref request, userId, ref certIPAddress);
                    }
                    else
                    { // version 2
                        Connection.ComposeMPKISRequestV2(header as MPKISRequestHeaderV2, ref request, userId, ref certIPAddress);
                    }
                }
            }
            catch (TLSClientException ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(ex.Status, "Token.ComposeMPKISRequest", 2, ManagedError.ErrorTable[102024] + ManagedError.ErrorTable[107026], ex.ToString().Replace("\r\n", "")));
                return ex.Status;
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.ComposeMPKISRequest", 2, ManagedError.ErrorTable[100003] + "exception", ex.ToString().Replace("\r\n", "")));
                return TokenStatus.GeneralError;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.ComposeMPKISRequest", 0, "reqMsg composed; cert. IP address:" + (useDefaultIPAddress ? "DEFAULT" : "CERT") + "; IP=" + certIPAddress + "."));
            return TokenStatus.Success;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus GenExtendFieldType1(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            // A token not yet Initialized gets MemoryError, with all four outputs set to empty
            // strings because out parameters must be assigned before returning.
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenExtendFieldType1", 0, "LD-CT"));
            if (State < TokenState.Initialized)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "TLClientAuth.CTLib.GenExtendFieldType1", 1, ManagedError.ErrorTable[100001], "");
                ManagedLogger.LogError(errorString);
                ipAddress = location = sourceType = benchId = string.Empty;
                return TokenStatus.MemoryError;
            }

            TokenStatus tokenStatus;
            lock (SyncLock)
            {
                // The unsigned writer runs under SyncLock and fills the request and all four
                // outputs; its status is returned unchanged and only logged here.
                tokenStatus = TokenWriterBase.WriteUnsignedToken(version, ref reqMsg, userID, out ipAddress, out location, out sourceType, out benchId, null);
            }
            if (tokenStatus == TokenStatus.Success)
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenExtendFieldType1", 0, "SUCCESS"));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "TLClientAuth.CTLib.GenExtendFieldType1", 0, ManagedError.ErrorTable[101019], ""));
            }

            return tokenStatus;
        }

        /// <summary>
        /// Generate the extension field for TLV clientAuth type 2 
        /// </summary>
        /// <param name="version">version of clientAuth in extension</param>
        /// <param name="reqMsg">request message to append the extension field to, accepts and returns null</param>
        /// <param name="userID">user id of request</param>
        /// <param name="ipAddress">ipAddress of card</param>
        /// <param name="location">location of card</param>
        /// <param name="sourceType">source type of card</param>
        /// <param name="benchId">bench id of card</param>
        /// <returns>success - if there is no error while genrating the extension fields</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus GenExtendFieldType2(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            // Same flow as GenExtendFieldType1, but it uses the signed writer.
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenExtendFieldType2", 0, "LD-CT"));
            if (State < TokenState.Initialized)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "TLClientAuth.CTLib.GenExtendFieldType2", 1, ManagedError.ErrorTable[100001], ""));
                ipAddress = location = sourceType = benchId = string.Empty;
                return TokenStatus.MemoryError;
            }

            TokenStatus tokenStatus;
            lock (SyncLock)
            {
                // Runs under SyncLock because this writer is called inside the lock.
                tokenStatus = SignedTokenWriter.WriteSignedToken(version, ref reqMsg, userID, out ipAddress, out location, out sourceType, out benchId, null);
            }
            if (tokenStatus == TokenStatus.Success)
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenExtendFieldType2", 0, "SUCCESS"));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "TLClientAuth.CTLib.GenExtendFieldType2", 0, ManagedError.ErrorTable[101019], ""));
            }

            return tokenStatus;
        }

        /// <summary>
        /// Get the extension field length for the corresponding clientAuth type
        /// </summary>
        /// <param name="clientAuthVersion">client auth version (type)</param> 
        /// <returns>length of the given client auth extension version </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public int GetExtendFieldLen(int clientAuthVersion)
        {
            // Returns 0 when the token is not Initialized, so 0 is also the error result. The
            // length comes from TokenWriterBase for the given version and is computed without
            // SyncLock.
            if (State < TokenState.Initialized)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "TLClientAuth.CTLib.GetExtendFieldLen", 0, ManagedError.ErrorTable[100001], "");
                ManagedLogger.LogError(errorString);
                return 0;
            }

            return TokenWriterBase.ComputePayloadLength(clientAuthVersion);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual TokenStatus GenerateDBSRequest(int version, ref byte[] requestMessage, string userid, out string IPAddress, out string location, out string sourceType, out string benchId)
        {
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenerateDBSRequest", 0, "LD-CT"));
            if (State < TokenState.Initialized)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "TLClientAuth.CTLib.GenerateDBSRequest", 1, ManagedError.ErrorTable[100001], "");
                ManagedLogger.LogError(errorString);
                IPAddress = sourceType = location = benchId = string.Empty;
                return TokenStatus.MemoryError;
            }

            TokenStatus tokenStatus;
            lock (SyncLock)
            {
                tokenStatus = TokenBuilder.BuildToken(version, ref requestMessage, userid, out IPAddress, out location, out sourceType, out benchId);
            }
            if (tokenStatus == TokenStatus.Success)
            {
                // success
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("TLClientAuth.CTLib.GenerateDBSRequest", 0, "SUCCESS"));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "TLClientAuth.CTLib.GenerateDBSRequest", 0, ManagedError.ErrorTable[101019], ""));
            }

            return tokenStatus;
        }

        public virtual TokenStatus Decrypt(byte[] cipherText, out byte[] clearText)
        {
            // Unlike the other public operations it has no Synchronized attribute, so only
            // SyncLock serialises the key computation. A token not yet Initialized returns
            // MemoryError with a null clearText.
            clearText = null;

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Decrypt", 0, string.Format("Entry: cipherText={0}", cipherText)));

            if (State < TokenState.Initialized)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.Decrypt", 1, ManagedError.ErrorTable[100001], ""));
                return TokenStatus.MemoryError;
            }

            TokenStatus tokenStatus;
            lock (SyncLock)
            {
                // The result and status come from TokenBuilder.ComputeKeyBytes.
                tokenStatus = TokenBuilder.ComputeKeyBytes(cipherText, out clearText);
            }

            if (tokenStatus == TokenStatus.Success)
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.Decrypt", 0, string.Format("SUCCESS, {0}", clearText)));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "Token.Decrypt", 0, ManagedError.ErrorTable[101019], ""));
            }

            return tokenStatus;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        internal TokenStatus RenewCertificateForHost(string host, int port)
        {
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.SetECHOInfo", 0, "LD-CT"));
            if (State < TokenState.Initialized)
            {
                string errorString = ManagedLogger.FormatErrorMessage(TokenStatus.MemoryError, "Token.SetECHOInfo", 1, ManagedError.ErrorTable[100001], "");
                ManagedLogger.LogError(errorString);
                return TokenStatus.MemoryError;
            }

            TokenStatus tokenStatus;
            lock (SyncLock)
            {
                tokenStatus = RenewCertificate(host + "_" + port.ToString());
            }
            if (tokenStatus == TokenStatus.Success)
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.SetECHOInfo", 0, "SUCCESS"));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tokenStatus, "Token.SetECHOInfo", 0, ManagedError.ErrorTable[101019], ""));
            }

            return tokenStatus;
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing. The connection is disposed only on
        /// the explicit path, not from the finalizer. State becomes Closed on both paths. The
        /// shared provider is not released here, so other Token instances keep working.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (Connection != null)
                    {
                        Connection.Dispose();
                        Connection = null;
                    }
                    else
                    {
                        // With no connection, the explicit path shuts down the process-wide logger
                        // instead.
                        ManagedLogger.ShutDown();
                    }
                }

                this.disposed = true;
                State = TokenState.Closed;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // The finalizer would only repeat work already done, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        ~Token()
        {
            this.Dispose(false);
        }

        internal bool HasMatchingCertificate()
        {
            // Returns true when the token's certificate under AppAuth.CertificateId has the same
            // DER bytes as the loaded client certificate. If the bytes differ, it returns true
            // when that token certificate's first subject value passes the host check. Missing
            // public info, a missing entry, a null value or any exception, including a null
            // Certificate, return false.
            try
            {
                TokenPublicInfo tokenPublicInfo = null;
                lock (Token.SyncLock)
                {
                    tokenPublicInfo = Token.CryptoProvider.GetTokenPublicInfo();
                }

                if (tokenPublicInfo == null)
                {
                    return false;
                }

                if (tokenPublicInfo.Certificates.ContainsKey(AppAuth.CertificateId) == false)
                {
                    return false;
                }

                byte[] tokenCertRaw;
                tokenCertRaw = tokenPublicInfo.Certificates[AppAuth.CertificateId];
                if (tokenCertRaw == null)
                {
                    return false;
                }

                // A length mismatch skips the byte loop and goes straight to the host-name check.
                if (GetCertificate().RawData.Length == tokenCertRaw.Length)
                {
                    // compare DER encoding of pubic cert 
                    bool equal = true;
                    // The loop stops at the first differing byte.
                    for (int i = 0; (i < tokenCertRaw.Length) && equal; i++)
                    {
                        if (GetCertificate().RawData[i] != tokenCertRaw[i])
                        {
                            equal = false;
                        }
                    }

                    if (equal)
                    {
                        return true;
                    }
                }

                // For example, a renewed certificate with different bytes whose first subject
                // value equals the local host name or one of its addresses still counts as
                // matching.
                return CheckHostName(new RecordList(new X509Certificate2(tokenCertRaw).SubjectName.Name).FirstValue) == TokenStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks that the given host matches the local host name or one of its addresses
        /// </summary>
        internal static TokenStatus CheckHostName(string certHostName)
        {
            // Checks the host in three stages: the listed issuer codes pass at once, then a match
            // with the DNS host name passes, then a match with one of the host's addresses passes.
            // Otherwise it returns InvalidCertificateFallback. A DNS failure returns GeneralError.
            StringBuilder localAddresses = null;
            bool contains = false;
            string hostName = "";

            // The issuer code comes from ParseSubjectName.
            if ((mClientIssuerCode == "ISF") || (mClientIssuerCode == "IBS") || (mClientIssuerCode == "IOP"))
            {
                return TokenStatus.Success;
            }

            try
            {
                hostName = Dns.GetHostName();
                // Host names are compared ignoring case, e.g. "HOST1" and "host1" match.
                if (string.Compare(hostName, certHostName, true, CultureInfo.CurrentCulture) == 0) // host names match - success
                {
                    return TokenStatus.Success;
                }

                IPAddress[] addresses = Dns.GetHostEntry(hostName).AddressList;
                for (int i = 0; (i < addresses.Length) && (contains == false); i++)
                {
                    if (certHostName == addresses[i].ToString())
                    {
                        contains = true;
                    }

                    if (localAddresses == null)
                    {
                        localAddresses = new StringBuilder(addresses[i].ToString());
                    }
                    else
                    {
                        localAddresses.Append("; ").Append(addresses[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure of the DNS calls is logged and returned as GeneralError, not as a
                // mismatch.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.GeneralError, "Token.CheckCTException", 2, ManagedError.ErrorTable[109033], ex.ToString()));
                return TokenStatus.GeneralError;
            }

            if (contains == false)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.InvalidCertificateFallback, "Token.CheckCTException", 2, string.Format(ManagedError.ErrorTable[109001], certHostName, hostName, localAddresses), ""));
                return TokenStatus.InvalidCertificateFallback;
            }

            return TokenStatus.Success;
        }

        /// <summary>
        /// Sort the token certificates into the CA chain, the client certificate and candidate certificates
        /// </summary>
        /// <returns>Success</returns>
        internal static TokenStatus LoadCertificates(Dictionary<string, byte[]> tokenData)
        {
            // iterate certificates on token
            foreach (KeyValuePair<string, byte[]> tokenEntry in tokenData)
            {
                // create certificate from token entry
                X509Certificate2 tokenCert = new X509Certificate2(tokenEntry.Value);
                string tokenCertSubject = tokenCert.Subject;
                string tokenCertIssuer = tokenCert.Issuer;

                // this is supposedly CA cert so store into CA Chain
                if ((tokenCertSubject == tokenCertIssuer))
                {
                    // A self-issued entry goes into the chain even when its key is
                    // AppAuth.CertificateId, in which case Certificate is not set from it.
                    tokenCertificateCAChain.Add(tokenCert);
                }
                else
                {
                    // this is supposedly the client identity so store into Certificate
                    if (tokenEntry.Key == AppAuth.CertificateId)
                    {
                        // The stored object is a new X509Certificate2 built from the parsed one.
                        Certificate = new X509Certificate2(tokenCert);
                    }
                    else
                    {
                        // The leading space is part of each search string, e.g. "CN=Root CA"
                        // matches and "CN=CA1" does not. Certificates that match none of the
                        // branches are dropped.
                        if ((tokenCertSubject.IndexOf(" CT", 0, tokenCertSubject.Length) != -1)
                        || (tokenCertSubject.IndexOf(" CA", 0, tokenCertSubject.Length) != -1))
                        {
                            CandidateCertificates.Add(tokenCert);
                        }
                    }
                }
            }
            return TokenStatus.Success;
        }

        /// <summary>
        /// Retrieve host name, issuer code and issuer name from the client certificate
        /// </summary>
        internal static void ParseSubjectName()
        {
            string soc;
            string[] cnList;
            int i;

            // Only the first value and the matching values of the parsed subject are used.
            RecordList identity = new RecordList(Certificate.SubjectName.Name);
            soc = identity.FirstValue;
            // The split is at the first underscore, e.g. "node7_x_y" gives "node7" and "x_y"; a
            // value without an underscore gives the whole value and an empty remainder.
            int index = soc.IndexOf("_", 0);
            if (index >= 0)
            {
                Token.mClientSOC = soc.Substring(0, index);
                Token.mClientSOCTx = soc.Substring(index + 1);
            }
            else
            {
                Token.mClientSOC = soc;
                Token.mClientSOCTx = string.Empty;
            }

            // determine issuer code
            Token.mClientIssuerCode = string.Empty;
            // The issuer code is set only when exactly one of these two strings appears in the
            // issuer; if both or neither appear it stays empty and the other branch below runs.
            var cnSOCEntries = new[]
                                   {
                                      "ISF",
                                      "IBS",
                                   };
            List<string> filteredCnSOCEntries = cnSOCEntries.Where(s => Token.Certificate.Issuer.Contains(s)).ToList();
            if (filteredCnSOCEntries.Count == 1)
            {
                mClientIssuerCode = filteredCnSOCEntries[0];
            }

            if (!string.IsNullOrEmpty(mClientIssuerCode))
            {
                cnList = identity.MatchingValues;
                // The first matching value that contains the code gives the text after its first
                // underscore. A value without an underscore gives the whole value, because IndexOf
                // returns -1 and Substring(0) follows. If no value contains the code,
                // mClientIssuerCN keeps its previous value, which is empty on first load or after
                // ReleaseCryptoProvider.
                for (i = 0; i < cnList.Length; i++)
                {
                    if (cnList[i].Contains(mClientIssuerCode))
                    {
                        index = cnList[i].IndexOf("_", 0);
                        mClientIssuerCN = cnList[i].Substring(index + 1);
                        return;
                    }
                }
            }
            else
            {
                // Without an issuer code, the second of at least three matching values is split at
                // its first underscore into code and tag, e.g. "XYZ_name" gives "XYZ" and "name".
                // With fewer than three values both stay empty.
                if (identity.MatchingValues.Length >= 3)
                {
                    string strPkiCert = identity.MatchingValues[1];
                    index = strPkiCert.IndexOf("_", 0);
                    mClientIssuerCode = strPkiCert.Substring(0, index);
                    mClientIssuerCN = strPkiCert.Substring(index + 1);
                }
            }
        }

        internal static byte[] SignData(byte[] data)
        {
            // Signs with AppAuth.Key under SyncLock; it requires the provider set up by
            // InitializeCryptoProvider, and with none it throws NullReferenceException.
            lock (Token.SyncLock)
            {
                return Token.CryptoProvider.MediaCipherSign(AppAuth.Key, data);
            }
        }

        internal static byte[] SignDataWithKey(string key, byte[] data)
        {
            // Same as SignData, but the caller chooses the key.
            lock (Token.SyncLock)
            {
                return Token.CryptoProvider.MediaCipherSign(key, data);
            }
        }

        internal static byte[] DecryptRsa(byte[] data)
        {
            // Decrypts with AppAuth.Key under SyncLock and, like the signing helpers, needs an
            // existing provider.
            lock (Token.SyncLock)
            {
                return Token.CryptoProvider.RSADecrypt(AppAuth.Key, data);
            }
        }

        internal TokenStatus RenewCertificate(string disasterHost)
        {
            // Runs the update against the current provider inside SyncLock and disposes the
            // handler and the renewer afterwards. On success it rebuilds the shared provider, so
            // the certificate, the parsed subject parts and the identity come from the renewed
            // certificate. An update that reports failure gives ApplicationException, and any
            // exception, including a failed rebuild, gives ApplicationError. The instance's
            // existing Connection is not rebuilt here.
            TokenStatus tokenStatus = TokenStatus.Success;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.InitFallback", 1, "LD-CT"));
            try
            {
                bool initOK = false;
                lock (SyncLock)
                {
                    using (TokenCertificateRenewer tokenRenewal = new TokenCertificateRenewer(CryptoProvider))
                    {
                        using (RenewalHandler renewalHandler = new RenewalHandler(disasterHost, tokenRenewal))
                        {
                            // The argument 3 is passed through unchanged.
                            initOK = renewalHandler.UpdateCert(3);
                        }
                    }
                }

                if (initOK)
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.InitFallback", 1, "certificate updated"));

                    // reload the provider with the renewed certificate
                    ReleaseCryptoProvider();
                    InitializeCryptoProvider();
                    tokenStatus = TokenStatus.Success;
                }
                else
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.InitFallback", 1, string.Format("#", 3)));
                    tokenStatus = TokenStatus.ApplicationException;
                }
            }
            catch (Exception ex)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ApplicationError, "Token.InitFallback", 1, ManagedError.ErrorTable[109023], ex.ToString()));
                tokenStatus = TokenStatus.ApplicationError;
            }

            return tokenStatus;
        }

        internal string GetClientIdentity()
        {
            // The markers are tested in order and the first one found wins, so a subject
            // containing both MARKER_1 and MARKER_2 selects IDENTITY_1 and sets no flag. Only the
            // MARKER_2 branch touches IsFlagged and HasSubjectMarker, and it never sets IsFlagged
            // back to false. Any other subject throws TLSClientException with GeneralError. It
            // needs Certificate to be non-null.
            string clientIdentity = string.Empty;

            if (Certificate.Subject.Contains("MARKER_1"))
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.MTLSProvisioningClientCN", 1, "identity 1 selected"));
                clientIdentity = "IDENTITY_1";
            }
            else if (Certificate.Subject.Contains("MARKER_2"))
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.MTLSProvisioningClientCN", 1, "identity 2 selected"));
                clientIdentity = "IDENTITY_2";
                IsFlagged = true;
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.MTLSProvisioningClientCN", 2, string.Format("flagged={0}", IsFlagged)));
                HasSubjectMarker = Certificate.Subject.Contains("IBS");
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.MTLSProvisioningClientCN", 3, string.Format("marker={0}", HasSubjectMarker)));
            }
            else if (Certificate.Subject.Contains("MARKER_3"))
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage("Token.MTLSProvisioningClientCN", 1, "identity 3 selected"));
                clientIdentity = "IDENTITY_3";
            }
            else
            {
                throw new TLSClientException("unknown client certificate subject", TokenStatus.GeneralError);
            }

            return clientIdentity;
        }

        internal static void ReleaseCryptoProvider()
        {
            // It can be called when nothing was set up: a null provider skips Dispose, and every
            // field is then reset to the same defaults as the static constructor. The next
            // InitializeCryptoProvider rebuilds all of them from the token.
            if (CryptoProvider != null)
            {
                CryptoProvider.Dispose();
            }

            CryptoProvider = null;
            tokenCertificateCAChain.Clear();
            CandidateCertificates.Clear();
            KeySize = 0;
            RsaPublicKey = null;
            IsFlagged = false;
            HasSubjectMarker = false;
            Certificate = null;
            mClientSOC = string.Empty;
            mClientSOCTx = string.Empty;
            mClientIssuerCode = string.Empty;
            mClientIssuerCN = string.Empty;
        }

        internal static X509Certificate2 GetCertificate()
        {
            return Certificate;
        }

        internal static byte[] GetRawCertificate()
        {
            // Throws NullReferenceException while no client certificate is loaded.
            return Token.Certificate.RawData;
        }

        /// <summary>
        /// These getters expose the parts set by ParseSubjectName: the host part, the tag, the role
        /// code and the text after the host part. Each returns an empty string before the provider
        /// is set up or after a release.
        /// </summary>
        internal static string GetHostName()
        {
            return mClientSOC;
        }

        internal static string GetTag()
        {
            return mClientIssuerCN;
        }

        internal static string GetRole()
        {
            return mClientIssuerCode;
        }

        internal static string GetDomain()
        {
            return mClientSOCTx;
        }

        internal static RSAPublicKey GetRsaPublicKey()
        {
            // Null unless the client certificate set IsFlagged during login.
            return RsaPublicKey;
        }

        internal static TokenStatus CheckConfiguredHostName()
        {
            // Checks the host part of the client certificate subject against this machine, using
            // the rules in CheckHostName.
            return CheckHostName(mClientSOC);
        }

        #endregion
    }
}
