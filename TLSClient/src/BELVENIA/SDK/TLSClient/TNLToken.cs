/*
 * Builds and checks signed tag-length-value packets for a TLS client identity that lives on a
 * PKCS#11 token. Init sets up the shared crypto provider and picks an enrollment, renewal or
 * enrolled handler from the objects stored on the token, then opens a ManagedToken connection. The
 * compose methods build a request body and wrap it in a packet signed with a key on the token,
 * adding a freshly generated public key while enrolling or renewing. ProcessResponse walks the
 * reply field by field and checks each value against the request and the token. On a successful
 * enrollment or renewal it renames the pending key and seed objects to their active labels and
 * switches the handler to enrolled. State is shared through static Token and TlsDefaults members
 * guarded by Token.SyncLock, so Init must succeed before composing, and each response must be
 * checked against the exact request packet it answers.
 */
using BELVENIA.SDK.TLSClient.Managed;
using Seltalin.FieldApps.PKCS11;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace BELVENIA.SDK.TLSClient
{
    /// <summary>
    /// Per-instance state is only the object manager and the checksum length; the provider,
    /// handler, serial label, seed and cached key name sit in static Token and TlsDefaults members
    /// that every instance shares, which is why key and handler changes take Token.SyncLock.
    /// </summary>
    public sealed class TNLToken : Token, IDisposable
    {
        #region Variables

        /// <summary>
        /// Looks up, creates, renames and destroys labelled objects on the token. It is null until
        /// InitializeCryptoProvider runs, and the label, seed and activation helpers use it without
        /// a null check.
        /// </summary>
        TokenObjectManager tokenObjectManager = null;
        // Length of the checksum written at the end of a request
        private int checksumLength = 4;

        #endregion

        #region ctor

        /// <summary>
        /// Nothing is set up here; Init has to succeed before any compose or process method can
        /// work.
        /// </summary>
        public TNLToken() { }

        #endregion

        #region Init

        /// <summary>
        /// Synchronized locks this instance, so two Init calls on one object run one after the
        /// other; provider setup inside also takes the static Token.SyncLock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override TokenStatus Init()
        {
            try
            {
                // Provider setup runs before the state check, so a repeat Init on an initialized
                // instance still passes through it; it returns at once when the provider and this
                // instance's manager both exist. If another instance's marker is found there, the
                // process exits.
                InitializeCryptoProvider();

                // This flag is written into every packet's flag byte by BuildPacket and compared
                // with the flag byte inside key exchange responses, so it must not change between
                // a request and its response.
                TlsDefaults.IsEnabled = ProtocolHelper.IsFeatureEnabled();
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6442), 0, StringTable.Get(6439)));

                // Only an Uninitialized token goes on; in any other state the token is left as it
                // is and ALREADY_INITIALIZED is returned.
                if (State != TokenState.Uninitialized)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.ALREADY_INITIALIZED, StringTable.Get(6442), 1, StringTable.Get(6487), ""));
                    return TokenStatus.ALREADY_INITIALIZED;
                }

                // Open certificate
                string path_cer = ConfigurationManager.AppSettings[StringTable.Get(6507)] ?? Path.Combine(Environment.CurrentDirectory, StringTable.Get(6502));
                // Without the app setting, the certificate path is a fixed file name under the
                // current working directory, so it depends on where the process was started.
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6557), 2, StringTable.Get(6543) + path_cer));

                // Open key
                string path_key = ConfigurationManager.AppSettings[StringTable.Get(6576)] ?? StringTable.Get(6560);
                // The key path fallback is a StringTable value used as given, not combined with a
                // directory the way the certificate path is.
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6557), 2, StringTable.Get(6593) + path_key));

                #region Check Certificate
                // Both files are checked before a connection exists; a missing one returns
                // FILE_NOT_FOUND and leaves State Uninitialized, so Init can be called again
                // later.
                if (!File.Exists(path_cer))
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.FILE_NOT_FOUND, StringTable.Get(6557), 3, StringTable.Get(6645) + path_cer + StringTable.Get(6630), ""));
                    return TokenStatus.FILE_NOT_FOUND;
                }
                #endregion

                #region Check Private Key
                if (!File.Exists(path_key))
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.FILE_NOT_FOUND, StringTable.Get(6557), 3, StringTable.Get(6645) + path_key + StringTable.Get(6751), ""));
                    return TokenStatus.FILE_NOT_FOUND;
                }
                #endregion

                TokenStatus status;
                try
                {
                    // A non-success status from the host name check is returned unchanged; an
                    // exception from it is reported as EXCEPTION here instead of by the outer
                    // catch blocks.
                    status = Token.CheckConfiguredHostName();
                    if (status != TokenStatus.SUCCESS)
                    {
                        return status;
                    }
                }
                catch (Exception e)
                {
                    ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.EXCEPTION, StringTable.Get(6557), 2, StringTable.Get(6793), e.ToString()));
                    return TokenStatus.EXCEPTION;
                }

                // The label depends on TlsDefaults.Handler, which provider setup has just chosen:
                // in Enrollment it is the default signing key label, otherwise the cached name or
                // one freshly derived from the active seed.
                string keyLabel = GetSigningKeyLabel(false);

                // State becomes Logged only after the connection is built; ComposeRequest and both
                // writers refuse to run below Logged.
                Connection = new ManagedToken(GetClientIdentity(), keyLabel, path_cer, path_key);
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6442), 0, StringTable.Get(6836)));
                State = TokenState.Logged;
            }
            catch (TLSClientException tlse)
            {
                // A TLSClientException carries its own status, which is passed back; a failure
                // during provider setup arrives here after the provider has been released and
                // rethrown.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(tlse.Status, StringTable.Get(6557), 1, StringTable.Get(6867), tlse.ToString()));
                return tlse.Status;
            }
            catch (Exception e)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.EXCEPTION, StringTable.Get(6557), 1, StringTable.Get(6860), e.ToString()));
                return TokenStatus.EXCEPTION;
            }

            return TokenStatus.SUCCESS;
        }

        internal override void InitializeCryptoProvider()
        {
            // Fast path without the lock when this instance already has a manager over an existing
            // provider. The lock and the re-check below keep two threads from both building a
            // provider.
            if (Token.CryptoProvider != null && tokenObjectManager != null)
            {
                return;
            }

            lock (Token.SyncLock)
            {
                // Only the first caller to get here creates the shared provider; an instance that
                // finds a provider already in place takes the else branch and only attaches its
                // own manager.
                if (Token.CryptoProvider == null)
                {
                    try
                    {
                        Token.CryptoProvider = new CryptoServiceProvider(TokenConstants.ProviderModule, TokenConstants.ProviderSlot);
                        tokenObjectManager = new TokenObjectManager(Token.CryptoProvider);

                        // Another instance is already using the token
                        if (tokenObjectManager.CheckObjectExists(TokenConstants.InstanceMarkerLabel))
                        {
                            // The marker object is written at the end of a successful setup, so
                            // finding it means another instance already holds the token; the
                            // process stops with exit code 0 instead of returning an error status.
                            ManagedLogger.LogError(StringTable.Get(6890));
                            Token.ShutDownServices();
                            Environment.Exit(0);
                        }

                        TokenPublicInfo tokeninfo = Token.CryptoProvider.GetTokenPublicInfo();
                        // The token serial number becomes Label; GetSerialSeed derives the seed
                        // from it, and BuildPacket and the response checks send and compare it as
                        // ASCII bytes.
                        TlsDefaults.Label = tokeninfo.SerialNumber;
                        Token.LoadCertificates(tokeninfo.Certificates);

                        Token.ParseSubjectName();
                        // KeySize is kept in bytes: a 2048-bit certificate key gives 256.
                        Token.KeySize = Token.Certificate.PublicKey.Key.KeySize / 8;
                        // Login comes after the public info and certificates are read and before
                        // the key and object operations that follow.
                        Token.CryptoProvider.Login(GetClientIdentity());

                        // RsaPublicKey is assigned on both branches, so after setup it always
                        // reflects the current token's flag.
                        if (Token.IsFlagged)
                        {
                            Token.RsaPublicKey = Token.CryptoProvider.GetRSAPublicKey(TokenConstants.ReferenceKeyLabel);
                        }
                        else
                        {
                            Token.RsaPublicKey = null;
                        }

                        // The marker holds the current timestamp and is what the existence check
                        // above finds in any later setup. The handler is chosen only after the
                        // marker is written.
                        tokenObjectManager.CreateDataObject(TokenConstants.InstanceMarkerLabel, false, false, false, ProtocolHelper.GetTimestamp());
                        // DetermineHandler reads and decrypts token objects, so it needs the
                        // manager created above and the login done earlier.
                        TlsDefaults.Handler = DetermineHandler();
                    }
                    catch
                    {
                        // Released, so a later Init sets the provider up again.
                        Token.ReleaseCryptoProvider();
                        throw;
                    }
                }
                else if (tokenObjectManager == null)
                {
                    // The provider was built by another instance, so this one only needs a manager
                    // of its own over the shared provider.
                    tokenObjectManager = new TokenObjectManager(Token.CryptoProvider);
                }
            }
        }

        #endregion

        #region MethodRetype

        /// <summary>
        /// Synchronized on the instance, so concurrent compose calls on one object do not
        /// interleave their checksum writes and packet wraps.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public TokenStatus ComposeRequest(int authenticator, ref byte[] secureDataRequest, out byte[] tnlRequest, string userid, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            // The version is fixed at 1 for both writers.
            int version = 1;
            TokenStatus status = TokenStatus.EXCEPTION;

            tnlRequest = null;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6914), 0, StringTable.Get(6965)));

            // On this early return the out strings are emptied and tnlRequest stays null, so
            // callers always get defined values.
            if (State < TokenState.Logged)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.AUTHENTICATION_ERROR, StringTable.Get(6914), 1, StringTable.Get(6987), ""));
                ipAddress = location = sourceType = benchId = string.Empty;
                return TokenStatus.AUTHENTICATION_ERROR;
            }

            // Authenticator 1 selects the unsigned writer and 2 the signed one; any other value
            // returns UNSUPPORTED_VERSION with empty outputs.
            if (authenticator == 1)
            {
                status = ComposeUnsignedRequest(version, ref secureDataRequest, out tnlRequest, userid, out ipAddress, out location, out sourceType, out benchId);
            }
            else if (authenticator == 2)
            {
                status = ComposeSignedRequest(version, ref secureDataRequest, out tnlRequest, userid, out ipAddress, out location, out sourceType, out benchId);
            }
            else
            {
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6914), 0, StringTable.Get(7019)));
                benchId = sourceType = location = ipAddress = string.Empty;
                return TokenStatus.UNSUPPORTED_VERSION;
            }

            // On failure tnlRequest stays null, because both writers set it only when their status
            // is SUCCESS.
            if (status != TokenStatus.SUCCESS)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(status, StringTable.Get(6914), 0, StringTable.Get(7072), ""));
                return status;
            }

            // The writer has already wrapped once, but the packet is built again here from the
            // checksummed request and this one is returned. In Enrollment or Renewal each wrap
            // destroys the pending objects and generates a new pair, so the pair left on the token
            // is the one whose public key is in the returned packet.
            tnlRequest = WrapClearPackage(secureDataRequest);
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(6914), 0, StringTable.Get(7061)));

            return status;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public TokenStatus ComposeMPKISRequest(MPKISRequestHeader header, out byte[] secureDataRequest, out byte[] tnlRequest, string userId, out string ipAddress)
        {
            // Becomes true only for a V3 header; it picks the composer and the version text in the
            // final debug log.
            bool version3 = false;
            secureDataRequest = null;
            tnlRequest = null;
            ipAddress = string.Empty;

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7163), 0, StringTable.Get(7143)));

            // Check for token state
            if (State == TokenState.Uninitialized)
            {
                // Any state other than Uninitialized passes this check, unlike ComposeRequest,
                // which requires Logged.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.AUTHENTICATION_ERROR, StringTable.Get(7219), 1, StringTable.Get(6987), ""));
                return TokenStatus.AUTHENTICATION_ERROR;
            }

            // Check required parameters
            if (userId != null && userId.Length == 0)
            {
                // A null userId passes; only an empty string is rejected with INPUT_ERROR.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.INPUT_ERROR, StringTable.Get(7219), 1, StringTable.Get(7260), ""));
                return TokenStatus.INPUT_ERROR;
            }
            if (header == null)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.INPUT_ERROR, StringTable.Get(7219), 1, StringTable.Get(7236), ""));
                return TokenStatus.INPUT_ERROR;
            }

            try
            {
                // The host name check runs again on every call, with the same handling as in Init.
                TokenStatus status2 = Token.CheckConfiguredHostName();
                if (status2 != TokenStatus.SUCCESS)
                {
                    return status2;
                }
            }
            catch (Exception e)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.EXCEPTION, StringTable.Get(6557), 2, StringTable.Get(6793), e.ToString()));
                return TokenStatus.EXCEPTION;
            }

            try
            {
                // The header's runtime type picks the format: MPKISRequestHeaderV3 goes to the V3
                // composer and any other header is cast to V2 with as, which yields null when the
                // object is not a V2 header.
                if (header is MPKISRequestHeaderV3)
                {
                    version3 = true;
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7163), 1, StringTable.Get(7279)));
                }
                else
                {
                    ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7163), 1, StringTable.Get(7305)));
                }

                if (version3)
                {
                    // The connection fills secureDataRequest and ipAddress through ref; Connection
                    // is only assigned by a successful Init.
                    Connection.ComposeMPKISRequestV3(header as MPKISRequestHeaderV3, ref secureDataRequest, userId, ref ipAddress);
                }
                else
                {
                    Connection.ComposeMPKISRequestV2(header as MPKISRequestHeaderV2, ref secureDataRequest, userId, ref ipAddress);
                }

                // Wrapping follows the current handler exactly as in ComposeRequest; an exception
                // raised while wrapping is caught below like a composer failure.
                tnlRequest = WrapClearPackage(secureDataRequest);
            }
            catch (TLSClientException bindError)
            {
                // Before logging, every occurrence of one StringTable text in the exception text
                // is replaced with another; the exception's own status is returned unchanged.
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(bindError.Status, StringTable.Get(7163), 2, StringTable.Get(7339), bindError.ToString().Replace(StringTable.Get(7381), StringTable.Get(7371))));
                return bindError.Status;
            }
            catch (Exception e)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.EXCEPTION, StringTable.Get(7163), 2, StringTable.Get(6860), e.ToString().Replace(StringTable.Get(7381), StringTable.Get(7371))));
                return TokenStatus.EXCEPTION;
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7163), 0, string.Concat(
                StringTable.Get(7372),
                version3 ? StringTable.Get(7396) : StringTable.Get(7393),
                StringTable.Get(7451),
                ipAddress,
                StringTable.Get(7438))));

            return TokenStatus.SUCCESS;
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "secureDataResponse")]
        public TokenStatus ProcessResponse(byte[] tnlRequest, byte[] tnlResponse, byte[] secureDataRequest, byte[] secureDataResponse, out BindingResponseStatus tnlStatusCode)
        {
            // Not Synchronized; the only guard here is Token.SyncLock around the handler branches
            // that can change token objects.
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7436), 0, string.Format(StringTable.Get(7467), TlsDefaults.Handler)));

            // A handler outside the three known values leaves status at EXCEPTION and
            // tnlStatusCode at Failed.
            TokenStatus status = TokenStatus.EXCEPTION;
            tnlStatusCode = BindingResponseStatus.Failed;

            // Enrolled takes the fast path without the lock. Enrollment and Renewal re-check the
            // handler under the lock, because another thread may have finished an activation and
            // set Enrolled in the meantime; the response is then checked as a standard one.
            if (TlsDefaults.Handler == Handler.Enrolled)
            {
                status = ProcessStandardResponse(tnlRequest, secureDataRequest, tnlResponse, out tnlStatusCode);
            }
            else if (TlsDefaults.Handler == Handler.Enrollment || TlsDefaults.Handler == Handler.Renewal)
            {
                lock (Token.SyncLock)
                {
                    if (TlsDefaults.Handler == Handler.Enrolled)
                    {
                        status = ProcessStandardResponse(tnlRequest, secureDataRequest, tnlResponse, out tnlStatusCode);
                    }
                    else if (TlsDefaults.Handler == Handler.Enrollment)
                    {
                        // The pending pair becomes active only when every check passed. A failed
                        // key exchange leaves the pending objects and the handler as they were,
                        // and the next wrap destroys those objects and generates a fresh pending
                        // pair.
                        status = ProcessKeyExchangeResponse(tnlRequest, secureDataRequest, tnlResponse, out tnlStatusCode);
                        if (status == TokenStatus.SUCCESS)
                        {
                            ActivateNewKeyPair();
                        }
                    }
                    else if (TlsDefaults.Handler == Handler.Renewal)
                    {
                        // Renewal checks the same response layout as enrollment, but on success it
                        // swaps in the pending seed that was stored when the request was wrapped.
                        status = ProcessKeyExchangeResponse(tnlRequest, secureDataRequest, tnlResponse, out tnlStatusCode);
                        if (status == TokenStatus.SUCCESS)
                        {
                            ActivatePendingKeyPair();
                        }
                    }
                }
            }

            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7436), 0, string.Format(StringTable.Get(7490), status)));
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7436), 0, string.Format(StringTable.Get(7529), tnlStatusCode)));
            return status;
        }

        /// <summary>
        /// Writes the request body, overwrites its last checksumLength bytes with a checksum of
        /// everything before them, then wraps it. ComposeRequest wraps the result again and returns
        /// that second packet.
        /// </summary>
        private TokenStatus ComposeUnsignedRequest(int version, ref byte[] secureDataRequest, out byte[] tnlRequest, string userid, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            tnlRequest = null;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7556), 0, StringTable.Get(7584)));

            // Repeats the caller's state check, so this method can be called directly without
            // relying on ComposeRequest.
            if (State < TokenState.Logged)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.AUTHENTICATION_ERROR, StringTable.Get(7556), 1, StringTable.Get(6987), ""));
                ipAddress = location = sourceType = benchId = string.Empty;
                return TokenStatus.AUTHENTICATION_ERROR;
            }

            // The writer fills secureDataRequest and the four out strings and gets the current
            // signing key label.
            TokenStatus status = TokenWriterBase.WriteUnsignedToken(version, ref secureDataRequest, userid, out ipAddress, out location, out sourceType, out benchId, GetSigningKeyLabel(false));

            // The checksum is written before the status is looked at, so secureDataRequest must
            // hold at least checksumLength bytes even when the writer failed. Example: for a
            // 100-byte request, bytes 0 to 95 are checksummed and the result is copied over bytes
            // 96 to 99.
            byte[] checksum = Checksum.Compute(secureDataRequest.Take(secureDataRequest.Length - checksumLength).ToArray());
            Array.Copy(checksum, 0, secureDataRequest, secureDataRequest.Length - checksumLength, checksum.Length);

            if (status == TokenStatus.SUCCESS)
            {
                // The packet is built only for a successful write; on failure tnlRequest stays
                // null and the status is logged.
                tnlRequest = WrapClearPackage(secureDataRequest);
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(status, StringTable.Get(7556), 0, StringTable.Get(7670), ""));
            }

            return status;
        }

        /// <summary>
        /// Same flow as the unsigned path, with SignedTokenWriter producing the body.
        /// </summary>
        private TokenStatus ComposeSignedRequest(int version, ref byte[] secureDataRequest, out byte[] tnlRequest, string userid, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            tnlRequest = null;
            ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7556), 0, StringTable.Get(7740)));

            if (State < TokenState.Logged)
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(TokenStatus.AUTHENTICATION_ERROR, StringTable.Get(7746), 1, StringTable.Get(6987), ""));
                ipAddress = location = sourceType = benchId = string.Empty;
                return TokenStatus.AUTHENTICATION_ERROR;
            }

            TokenStatus status = SignedTokenWriter.WriteSignedToken(version, ref secureDataRequest, userid, out ipAddress, out location, out sourceType, out benchId, GetSigningKeyLabel(false));

            // The checksum runs after the signed writer, over every byte it produced except the
            // last checksumLength, which it then overwrites.
            byte[] checksum = Checksum.Compute(secureDataRequest.Take(secureDataRequest.Length - checksumLength).ToArray());
            Array.Copy(checksum, 0, secureDataRequest, secureDataRequest.Length - checksumLength, checksum.Length);

            if (status == TokenStatus.SUCCESS)
            {
                tnlRequest = WrapClearPackage(secureDataRequest);
                ManagedLogger.LogDebug(ManagedLogger.FormatDebugMessage(StringTable.Get(7746), 0, StringTable.Get(7790)));
            }
            else
            {
                ManagedLogger.LogError(ManagedLogger.FormatErrorMessage(status, StringTable.Get(7746), 0, StringTable.Get(7848), ""));
            }

            return status;
        }

        #endregion

        #region NotSupported

        /// <summary>
        /// Every override in this group throws NotSupportedException with the same StringTable
        /// message, so no socket, decrypt or send and receive operation is available through this
        /// type.
        /// </summary>
        public override TokenStatus GenExtendFieldType1(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus GenExtendFieldType2(int version, ref byte[] reqMsg, string userID, out string ipAddress, out string location, out string sourceType, out string benchId)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus OpenSocket(string serverIP, int serverPort)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus OpenSocket(string serverIP, int serverPort, int timeout)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus CloseSocket()
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Decrypt(byte[] cipherText, out byte[] clearText)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus SendRequestReceiveReply(byte[] request, out byte[] response)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus SendRequestReceiveReply(byte[] request, out byte[] response, ServerType serverType, int timeout)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Receive(out byte[] response)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Receive(out byte[] response, ServerType serverType)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Receive(out byte[] response, ServerType serverType, int timeout)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Send(byte[] request)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        public override TokenStatus Send(byte[] request, int timeout)
        {
            throw new NotSupportedException(StringTable.Get(7926));
        }

        protected override void Dispose(bool disposing)
        {
            // The object manager is disposed only on an explicit Dispose; base.Dispose then runs
            // with the same flag either way.
            if (disposing)
            {
                if (tokenObjectManager != null)
                {
                    tokenObjectManager.Dispose();
                }
            }

            // Call base
            base.Dispose(disposing);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Chooses the handler from what is stored on the token. The choice is kept in the static
        /// TlsDefaults.Handler, so every instance uses it.
        /// </summary>
        private Handler DetermineHandler()
        {
            lock (Token.SyncLock)
            {
                // Enrollment is chosen when the default signing key label still exists, or when
                // the active seed or active key is missing. After a successful enrollment the
                // default key has been renamed, so this branch is no longer taken.
                if (tokenObjectManager.CheckObjectExists(TokenConstants.DefaultSigningKeyLabel)
                    || !tokenObjectManager.CheckObjectExists(TokenConstants.ActiveSeedLabel)
                    || !tokenObjectManager.CheckObjectExists(TokenConstants.ActiveKeyLabel))
                {
                    return Handler.Enrollment;
                }

                byte[] seed = GetSerialSeed();
                // The stored seed was encrypted with the active key's public half, so decrypting
                // it with the active key should give back the serial seed.
                byte[] storedSeed = Token.CryptoProvider.RSADecrypt(TokenConstants.ActiveKeyLabel, tokenObjectManager.GetDataObjectValue(TokenConstants.ActiveSeedLabel));

                // A match means the active pair was made for this token's current seed, so plain
                // signed packets are enough.
                if (seed.SequenceEqual(storedSeed))
                {
                    return Handler.Enrolled;
                }

                // A stored seed that differs from the serial seed sends the token through Renewal,
                // which generates a new pair and a new seed object.
                return Handler.Renewal;
            }
        }

        internal byte[] GetSerialSeed()
        {
            // The seed is derived once from Label and cached in the static TlsDefaults.Key, so
            // every instance shares it and a later change to Label does not alter it. Label is set
            // during provider setup, so this must not be called before it.
            TlsDefaults.Key = TlsDefaults.Key ?? ProtocolHelper.DeriveSeed(TlsDefaults.Label);
            return TlsDefaults.Key;
        }

        private string GetSigningKeyLabel(bool refresh = false)
        {
            // Without refresh, Enrollment always uses the default label, and any other handler
            // reuses the cached name once it is set.
            if (!refresh)
            {
                if (TlsDefaults.Handler == Handler.Enrollment)
                {
                    return TokenConstants.DefaultSigningKeyLabel;
                }

                if (!string.IsNullOrEmpty(TlsDefaults.Name))
                {
                    return TlsDefaults.Name;
                }
            }

            // The name is derived from the active seed: it is decrypted with the active key, the
            // ASCII bytes of a StringTable entry are appended, and the result is hashed with
            // SHA-1. This needs both active objects on the token.
            byte[] encryptedSeed = tokenObjectManager.GetDataObjectValue(TokenConstants.ActiveSeedLabel);
            List<byte> data = new List<byte>(Token.CryptoProvider.RSADecrypt(TokenConstants.ActiveKeyLabel, encryptedSeed));
            data.AddRange(Encoding.ASCII.GetBytes(StringTable.Get(7965)));

            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
                byte[] hash = sha1.ComputeHash(data.ToArray());
                // On little-endian hosts the 20 hash bytes are reversed before formatting, so the
                // name's hex digits run from the last hash byte to the first.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(hash);
                }
                // The hyphenated hex text of the hash has every occurrence of StringTable entry
                // 7999 removed and the signing key suffix appended. The result is cached in
                // TlsDefaults.Name, which the non-refresh path returns on later calls.
                TlsDefaults.Name = BitConverter.ToString(hash).Replace(StringTable.Get(7999), string.Empty) + TokenConstants.SigningKeyLabelSuffix;
            }

            return TlsDefaults.Name;
        }

        #region Generation

        private byte[] WrapClearPackage(byte[] secureDataRequest)
        {
            // A double-checked lock: Enrolled needs no token changes and skips the lock. The other
            // handlers generate or destroy objects, so they run under Token.SyncLock, which
            // ProcessResponse also holds while it activates a pair.
            if (TlsDefaults.Handler != Handler.Enrolled)
            {
                lock (Token.SyncLock)
                {
                    // The handler is read again under the lock, because an activation on another
                    // thread may have set Enrolled since the first check.
                    if (TlsDefaults.Handler != Handler.Enrolled)
                    {
                        switch (TlsDefaults.Handler)
                        {
                            case Handler.Enrollment:
                                return WrapWithNewKeyPair(secureDataRequest);
                            case Handler.Enrolled:
                                return WrapWithoutKey(secureDataRequest);
                            case Handler.Renewal:
                                return WrapWithPendingKeyPair(secureDataRequest);
                            default:
                                // For an unknown handler the error is logged and null is returned.
                                // ComposeRequest then returns its writer's status with a null
                                // packet.
                                ManagedLogger.LogError(StringTable.Get(7997));
                                return null;
                        }
                    }
                }
            }

            // Reached when the handler was Enrolled at the first check, or when it became Enrolled
            // before the lock was taken; in both cases a packet without a key is built.
            if (TlsDefaults.Handler == Handler.Enrolled)
            {
                return WrapWithoutKey(secureDataRequest);
            }

            ManagedLogger.LogError(StringTable.Get(7997));
            return null;
        }

        /// <summary>
        /// Enrollment stores no seed object at wrap time. ActivateNewKeyPair encrypts the seed with
        /// the pending public key only after the response is accepted.
        /// </summary>
        private byte[] WrapWithNewKeyPair(byte[] secureDataRequest)
        {
            RSAPublicKey publicKey;

            lock (Token.SyncLock)
            {
                // Leftover pending objects from an earlier wrap are removed before the new pair is
                // generated under the same labels.
                DestroyPendingObjects();
                publicKey = GenerateKeyPair(TokenConstants.PendingCompanionKeyLabel, TokenConstants.PendingKeyLabel);
            }

            return BuildPacket(secureDataRequest, publicKey);
        }

        /// <summary>
        /// Runs under Token.SyncLock from WrapClearPackage; the nested lock in GenerateKeyPair
        /// reenters it because Monitor locks are reentrant on the same thread.
        /// </summary>
        private byte[] WrapWithPendingKeyPair(byte[] secureDataRequest)
        {
            DestroyPendingObjects();

            RSAPublicKey publicKey = GenerateKeyPair(TokenConstants.PendingCompanionKeyLabel, TokenConstants.PendingKeyLabel);
            // Unlike enrollment, the seed is encrypted with the new public key now and stored as
            // the pending seed, so activation only has to rename it.
            byte[] encryptedSeed = EncryptSeed(publicKey.Modulus, publicKey.PublicExponent);
            tokenObjectManager.CreateDataObject(TokenConstants.PendingSeedLabel, true, true, true, encryptedSeed);

            return BuildPacket(secureDataRequest, publicKey);
        }

        /// <summary>
        /// Used only in Enrolled, where BuildPacket leaves out the key field, so a null key is
        /// never encoded.
        /// </summary>
        private byte[] WrapWithoutKey(byte[] secureDataRequest)
        {
            return BuildPacket(secureDataRequest, null);
        }

        /// <summary>
        /// Builds the whole packet as nested tag, length and value fields: a message block followed
        /// by a signature block, both inside one outer packet field. The response checks and
        /// FindField read this layout back with four-byte tags and four-byte big-endian lengths.
        /// </summary>
        private byte[] BuildPacket(byte[] secureDataRequest, RSAPublicKey publicKey = null)
        {
            List<byte> packet = new List<byte>();
            List<byte> message = new List<byte>();
            List<byte> signatureBlock = new List<byte>();
            List<byte> certificates = new List<byte>();

            string signingKeyLabel;
            bool includeKey;

            // Enrollment signs with the default key and sends a key; Renewal signs with the
            // current active signing label and sends the pending key; Enrolled signs with the
            // active label and sends no key.
            switch (TlsDefaults.Handler)
            {
                case Handler.Enrollment:
                    signingKeyLabel = TokenConstants.DefaultSigningKeyLabel;
                    includeKey = true;
                    break;
                case Handler.Renewal:
                    signingKeyLabel = GetSigningKeyLabel(false);
                    includeKey = true;
                    break;
                case Handler.Enrolled:
                    signingKeyLabel = GetSigningKeyLabel(false);
                    includeKey = false;
                    break;
                default:
                    // Any other handler throws instead of producing an unsigned packet.
                    throw new Exception(StringTable.Get(8011));
            }

            #region Write the message header
            // Each header field is a tag, a fixed length constant and a fixed value, except the
            // message version, which depends on whether a key is sent.
            message.AddRange(FieldTags.ProtocolId);
            message.AddRange(TokenConstants.LengthEight);
            message.AddRange(TokenConstants.ProtocolId);

            message.AddRange(FieldTags.ProtocolVersion);
            message.AddRange(TokenConstants.LengthTwo);
            message.AddRange(TokenConstants.ProtocolVersion);

            message.AddRange(FieldTags.MessageVersion);
            message.AddRange(TokenConstants.LengthOne);
            message.AddRange(includeKey ? TokenConstants.KeyedRequestVersion : TokenConstants.RequestVersion);

            message.AddRange(FieldTags.MessageType);
            message.AddRange(TokenConstants.LengthOne);
            message.AddRange(TokenConstants.MessageType);

            message.AddRange(FieldTags.Options);
            message.AddRange(TokenConstants.LengthTwo);
            // The options value is a fixed two-byte field.
            message.AddRange(new byte[] { 0, 4 });
            #endregion

            #region Write the device
            // Nested blocks are filled child by child, then the length and the tag are each
            // inserted at index 0, giving tag, length, children in that order. The length covers
            // only the children: 30 bytes of children give the tag, the encoded 30 and those 30
            // bytes.
            List<byte> device = new List<byte>();
            device.AddRange(FieldTags.DeviceType);
            device.AddRange(TokenConstants.LengthTwo);
            device.AddRange(TokenConstants.DeviceType);
            device.AddRange(FieldTags.SerialNumber);
            // The serial number length counts ASCII bytes, matching the bytes written on the next
            // line and the bytes the response checks compare against.
            device.AddRange(ProtocolHelper.EncodeLength(Encoding.ASCII.GetByteCount(TlsDefaults.Label)));
            device.AddRange(Encoding.ASCII.GetBytes(TlsDefaults.Label));
            device.InsertRange(0, ProtocolHelper.EncodeLength(device.Count));
            device.InsertRange(0, FieldTags.Device);

            message.AddRange(device);
            #endregion

            message.AddRange(FieldTags.Timestamp);
            message.AddRange(TokenConstants.LengthEight);
            message.AddRange(ProtocolHelper.GetTimestamp());

            #region Write the identity
            List<byte> identity = new List<byte>();
            identity.AddRange(FieldTags.IdentityType);
            identity.AddRange(TokenConstants.LengthOne);
            identity.AddRange(TokenConstants.IdentityType);
            identity.AddRange(FieldTags.Seed);
            // GetSerialSeed returns the cached value, so the length and the bytes written come
            // from the same seed.
            identity.AddRange(ProtocolHelper.EncodeLength(GetSerialSeed().Length));
            identity.AddRange(GetSerialSeed());
            identity.InsertRange(0, ProtocolHelper.EncodeLength(identity.Count));
            identity.InsertRange(0, FieldTags.Identity);

            message.AddRange(identity);
            #endregion

            // When includeKey is true the caller has generated publicKey; Enrollment and Renewal
            // always pass one.
            if (includeKey)
            {
                message.AddRange(FieldTags.PublicKey);
                byte[] encodedKey = ProtocolHelper.EncodePublicKey(publicKey);
                message.AddRange(ProtocolHelper.EncodeLength(encodedKey.Length));
                message.AddRange(encodedKey);
            }

            message.AddRange(FieldTags.Flag);
            message.AddRange(TokenConstants.LengthOne);
            // The flag byte is 0 when the feature is enabled and 1 otherwise; a key exchange
            // response must carry the same byte after the seed and nonce in its encrypted block.
            message.Add((byte)(TlsDefaults.IsEnabled ? 0 : 1));

            message.AddRange(FieldTags.Nonce);
            message.AddRange(TokenConstants.NonceLength);
            // A fresh nonce goes into every packet. FindField later reads it back from the
            // request, and the response must return it, either as a plain field or inside the
            // encrypted block.
            message.AddRange(ProtocolHelper.CreateNonce());

            #region Write the request digest
            List<byte> requestInfo = new List<byte>();
            requestInfo.AddRange(FieldTags.IdentityType);
            requestInfo.AddRange(TokenConstants.LengthOne);
            requestInfo.AddRange(TokenConstants.IdentityType);
            requestInfo.AddRange(FieldTags.RequestDigest);
            requestInfo.AddRange(TokenConstants.DigestLength);
            // The digest covers secureDataRequest as passed in. The response must echo it, so
            // ProcessResponse has to receive the same checksummed bytes that were wrapped here.
            requestInfo.AddRange(ProtocolHelper.ComputeDigest(secureDataRequest));
            requestInfo.InsertRange(0, ProtocolHelper.EncodeLength(requestInfo.Count));
            requestInfo.InsertRange(0, FieldTags.RequestInfo);

            message.AddRange(requestInfo);
            #endregion

            // The message gets its own tag and length before signing, so the signature covers
            // those eight header bytes as well, the same span that response checks read with
            // includeHeader.
            message.InsertRange(0, ProtocolHelper.EncodeLength(message.Count));
            message.InsertRange(0, FieldTags.Message);
            packet.AddRange(message);

            #region Sign the message
            signatureBlock.AddRange(FieldTags.SignatureAlgorithm);
            signatureBlock.AddRange(TokenConstants.LengthTwo);
            signatureBlock.AddRange(TokenConstants.RequestSignatureAlgorithm);
            signatureBlock.AddRange(FieldTags.SignatureValue);

            // In Renewal the request is signed with the current active signing key, not the
            // pending key whose public half it carries.
            byte[] signature = SignData(signingKeyLabel, message.ToArray());
            signatureBlock.AddRange(ProtocolHelper.EncodeLength(signature.Length));
            signatureBlock.AddRange(signature);

            certificates.AddRange(FieldTags.IssuerCertificate);
            // The issuer certificate is the first candidate certificate and the signer certificate
            // comes from Token.GetCertificate; both are sent as raw certificate bytes.
            byte[] issuerCertificate = Token.CandidateCertificates[0].GetRawCertData();
            certificates.AddRange(ProtocolHelper.EncodeLength(issuerCertificate.Length));
            certificates.AddRange(issuerCertificate);

            certificates.AddRange(FieldTags.SignerCertificate);
            byte[] signerCertificate = Token.GetCertificate().GetRawCertData();
            certificates.AddRange(ProtocolHelper.EncodeLength(signerCertificate.Length));
            certificates.AddRange(signerCertificate);
            certificates.InsertRange(0, ProtocolHelper.EncodeLength(certificates.Count));
            certificates.InsertRange(0, FieldTags.Certificates);

            signatureBlock.AddRange(certificates);
            // The signature block holds the algorithm, the signature value and the nested
            // certificates block, and is wrapped like the other nested blocks.
            signatureBlock.InsertRange(0, ProtocolHelper.EncodeLength(signatureBlock.Count));
            signatureBlock.InsertRange(0, FieldTags.Signature);
            #endregion

            packet.AddRange(signatureBlock);
            // The outer packet is the packet tag, its length, the message block and the signature
            // block.
            packet.InsertRange(0, ProtocolHelper.EncodeLength(packet.Count));
            packet.InsertRange(0, FieldTags.Packet);

            return packet.ToArray();
        }

        private void ActivateNewKeyPair()
        {
            // The pending public key encrypts the seed before the pending pair is renamed, so the
            // stored active seed can be decrypted by the key that becomes active.
            RSAPublicKey publicKey = Token.CryptoProvider.GetRSAPublicKey(TokenConstants.PendingKeyLabel);
            byte[] encryptedSeed = EncryptSeed(publicKey.Modulus, publicKey.PublicExponent);

            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveSeedLabel))
            {
                // Any old active seed is destroyed first, so only the new object carries the
                // active seed label.
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveSeedLabel);
            }
            tokenObjectManager.CreateDataObject(TokenConstants.ActiveSeedLabel, true, true, false, encryptedSeed);

            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveKeyLabel);
            }
            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveCompanionKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveCompanionKeyLabel);
            }

            // The old active pair is already gone, so the pending pair takes over the active
            // labels.
            tokenObjectManager.ChangeLabel(TokenConstants.PendingKeyLabel, TokenConstants.ActiveKeyLabel);
            tokenObjectManager.ChangeLabel(TokenConstants.PendingCompanionKeyLabel, TokenConstants.ActiveCompanionKeyLabel);

            // Refresh derives the name from the new active seed and key, and the default signing
            // key is renamed to it. DetermineHandler then no longer finds the default label, so a
            // later setup chooses Enrolled or Renewal.
            string label = GetSigningKeyLabel(true);
            tokenObjectManager.ChangeLabel(TokenConstants.DefaultSigningKeyLabel, label);

            TlsDefaults.Handler = Handler.Enrolled;
        }

        private void ActivatePendingKeyPair()
        {
            // The current name is derived from the old active seed and key before they are
            // destroyed; the call also caches it in TlsDefaults.Name.
            string label = GetSigningKeyLabel(true);

            // If the active key or seed is missing, nothing is renamed and the handler stays
            // Renewal.
            if (!tokenObjectManager.CheckObjectExists(TokenConstants.ActiveKeyLabel))
            {
                return;
            }
            if (!tokenObjectManager.CheckObjectExists(TokenConstants.ActiveSeedLabel))
            {
                return;
            }

            // The current signing key goes back to the default label, so until the relabel below,
            // DetermineHandler would see the default label and choose Enrollment.
            tokenObjectManager.ChangeLabel(label, TokenConstants.DefaultSigningKeyLabel);

            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveKeyLabel);
            }
            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveCompanionKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveCompanionKeyLabel);
            }
            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveSeedLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.ActiveSeedLabel);
            }

            // The pending key, companion and seed all move to their active labels, replacing the
            // objects destroyed above.
            tokenObjectManager.ChangeLabel(TokenConstants.PendingKeyLabel, TokenConstants.ActiveKeyLabel);
            tokenObjectManager.ChangeLabel(TokenConstants.PendingCompanionKeyLabel, TokenConstants.ActiveCompanionKeyLabel);
            tokenObjectManager.ChangeLabel(TokenConstants.PendingSeedLabel, TokenConstants.ActiveSeedLabel);

            // Renewal was chosen because the old stored seed differed from the serial seed, while
            // the new seed is the serial seed encrypted at wrap time, so the name derived here
            // differs from the one used above.
            if (tokenObjectManager.CheckObjectExists(TokenConstants.ActiveKeyLabel) && tokenObjectManager.CheckObjectExists(TokenConstants.ActiveSeedLabel))
            {
                label = GetSigningKeyLabel(true);
                tokenObjectManager.ChangeLabel(TokenConstants.DefaultSigningKeyLabel, label);
            }

            TlsDefaults.Handler = Handler.Enrolled;
        }

        /// <summary>
        /// Encrypts the serial seed with a public key given as modulus and exponent. Passing false
        /// selects PKCS#1 v1.5 padding, and the result is as long as the modulus, 256 bytes for a
        /// 2048-bit key.
        /// </summary>
        private byte[] EncryptSeed(byte[] modulus, byte[] exponent)
        {
            byte[] seed = GetSerialSeed();

            RSAParameters parameters = new RSAParameters();
            parameters.Exponent = exponent;
            parameters.Modulus = modulus;

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(parameters);
                return rsa.Encrypt(seed, false);
            }
        }

        /// <summary>
        /// Generates a pair on the token under the two labels and returns the public half that goes
        /// into the request.
        /// </summary>
        private RSAPublicKey GenerateKeyPair(string firstLabel, string secondLabel)
        {
            lock (Token.SyncLock)
            {
                return Token.CryptoProvider.GenerateRSAKeyPair(firstLabel, secondLabel);
            }
        }

        /// <summary>
        /// Signs with SHA-256 and RSA using the key under the given label, holding the lock so it
        /// does not interleave with key changes.
        /// </summary>
        private static byte[] SignData(string label, byte[] data)
        {
            lock (Token.SyncLock)
            {
                return Token.CryptoProvider.SignSHA256RSAData(label, data);
            }
        }

        /// <summary>
        /// Each pending object is destroyed only if it exists, so this works whether zero, some or
        /// all of them are on the token.
        /// </summary>
        private void DestroyPendingObjects()
        {
            if (tokenObjectManager.CheckObjectExists(TokenConstants.PendingSeedLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.PendingSeedLabel);
            }
            if (tokenObjectManager.CheckObjectExists(TokenConstants.PendingKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.PendingKeyLabel);
            }
            if (tokenObjectManager.CheckObjectExists(TokenConstants.PendingCompanionKeyLabel))
            {
                tokenObjectManager.DestroyTokenObject(TokenConstants.PendingCompanionKeyLabel);
            }
        }

        #endregion

        #region Response

        /// <summary>
        /// Checks a key exchange reply in strict field order against the request, the token and the
        /// pending key, and reports the server status through tnlStatusCode.
        /// </summary>
        private TokenStatus ProcessKeyExchangeResponse(byte[] tnlRequest, byte[] secureDataRequest, byte[] tnlResponse, out BindingResponseStatus tnlStatusCode)
        {
            // Status starts at SUCCESS and each failed check overwrites it, so all mismatches are
            // logged in one pass. The last failing check decides the result: a bad signature gives
            // SIGNATURE_NOT_VALID unless the certificate check after it also fails.
            TokenStatus status = TokenStatus.SUCCESS;
            string decryptionKeyLabel;

            // The reply's seed block is encrypted for the pending key sent in the request. The
            // Enrolled case is not reached through ProcessResponse, which sends Enrolled to
            // ProcessStandardResponse.
            switch (TlsDefaults.Handler)
            {
                case Handler.Enrollment:
                case Handler.Renewal:
                    decryptionKeyLabel = TokenConstants.PendingKeyLabel;
                    break;
                case Handler.Enrolled:
                    decryptionKeyLabel = TokenConstants.ActiveKeyLabel;
                    break;
                default:
                    throw new Exception(StringTable.Get(8011));
            }

            int offset = 0;

            ExtractFieldFromTNL(tnlResponse, FieldTags.Packet, ref offset, true);
            // The message is read with its header, the span the signature covers, and the offset
            // stays at its first child. The offset is now 16, eight bytes each for the packet and
            // message headers, which is also where the request's first message field starts, since
            // BuildPacket nests the same way.
            byte[] message = ExtractFieldFromTNL(tnlResponse, FieldTags.Message, ref offset, true, true);
            // FindField walks only the request's message-level fields from that offset; if it
            // cannot find the nonce it returns null.
            byte[] requestNonce = FindField(tnlRequest, FieldTags.Nonce, offset);

            // A field whose tag does not match at the current offset comes back null without
            // moving the offset; SequenceEqual on null throws, and nothing in this method catches
            // it here.
            byte[] protocolId = ExtractFieldFromTNL(tnlResponse, FieldTags.ProtocolId, ref offset);
            if (!protocolId.SequenceEqual(TokenConstants.ProtocolId))
            {
                LogInvalidField(StringTable.Get(8052));
                LogMismatch(TokenConstants.ProtocolId, protocolId);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] protocolVersion = ExtractFieldFromTNL(tnlResponse, FieldTags.ProtocolVersion, ref offset);
            if (!protocolVersion.SequenceEqual(TokenConstants.ProtocolVersion))
            {
                LogInvalidField(StringTable.Get(8088));
                LogMismatch(TokenConstants.ProtocolVersion, protocolVersion);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] messageVersion = ExtractFieldFromTNL(tnlResponse, FieldTags.MessageVersion, ref offset);
            if (!messageVersion.SequenceEqual(TokenConstants.KeyExchangeResponseVersion))
            {
                LogInvalidField(StringTable.Get(8073));
                LogMismatch(TokenConstants.KeyExchangeResponseVersion, messageVersion);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The message type is read to move past it but is not compared; the device block is
            // entered so its two children are read next.
            ExtractFieldFromTNL(tnlResponse, FieldTags.MessageType, ref offset);
            ExtractFieldFromTNL(tnlResponse, FieldTags.Device, ref offset, true);

            byte[] deviceType = ExtractFieldFromTNL(tnlResponse, FieldTags.DeviceType, ref offset);
            if (!deviceType.SequenceEqual(TokenConstants.DeviceType))
            {
                LogInvalidField(StringTable.Get(8122));
                LogMismatch(TokenConstants.DeviceType, deviceType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] serialNumber = ExtractFieldFromTNL(tnlResponse, FieldTags.SerialNumber, ref offset);
            if (!serialNumber.SequenceEqual(Encoding.ASCII.GetBytes(TlsDefaults.Label)))
            {
                LogInvalidField(StringTable.Get(8116));
                LogMismatch(Encoding.ASCII.GetBytes(TlsDefaults.Label), serialNumber);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] statusBytes = ExtractFieldFromTNL(tnlResponse, FieldTags.Status, ref offset);
            // tnlStatusCode is set from the reply even when other checks fail, so the caller sees
            // the server status alongside the token status.
            tnlStatusCode = (BindingResponseStatus)ProtocolHelper.DecodeStatus(statusBytes);
            if (tnlStatusCode != BindingResponseStatus.Succeeded)
            {
                LogInvalidField(StringTable.Get(8103));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] timestamp = ExtractFieldFromTNL(tnlResponse, FieldTags.Timestamp, ref offset);
            if (!ProtocolHelper.IsTimestampValid(timestamp))
            {
                LogInvalidField(StringTable.Get(8147));
                // The mismatch log shows the current UTC ticks as the expected value.
                LogMismatch(BitConverter.GetBytes(DateTime.UtcNow.Ticks), timestamp);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The result block is entered; its type, identity, subtype and encrypted seed follow
            // in that order.
            ExtractFieldFromTNL(tnlResponse, FieldTags.Result, ref offset, true);

            byte[] resultType = ExtractFieldFromTNL(tnlResponse, FieldTags.ResultType, ref offset);
            if (!resultType.SequenceEqual(TokenConstants.ResponseType))
            {
                LogInvalidField(StringTable.Get(8137));
                LogMismatch(TokenConstants.ResponseType, resultType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] identityType = ExtractFieldFromTNL(tnlResponse, FieldTags.IdentityType, ref offset);
            if (!identityType.SequenceEqual(TokenConstants.IdentityType))
            {
                LogInvalidField(StringTable.Get(8178));
                LogMismatch(TokenConstants.IdentityType, identityType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] resultSubtype = ExtractFieldFromTNL(tnlResponse, FieldTags.ResultSubtype, ref offset);
            if (!resultSubtype.SequenceEqual(TokenConstants.ResponseSubtype))
            {
                LogInvalidField(StringTable.Get(8173));
                LogMismatch(TokenConstants.ResponseSubtype, resultSubtype);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The decrypted block is the serial seed, then the request nonce, then one flag byte.
            // With a 20-byte seed and a 16-byte nonce, the nonce sits at bytes 20 to 35 and the
            // flag at byte 36.
            byte[] encryptedSeed = ExtractFieldFromTNL(tnlResponse, FieldTags.EncryptedSeed, ref offset);
            try
            {
                byte[] decrypted;
                lock (Token.SyncLock)
                {
                    // OAEP decryption for this server-sent block, unlike the PKCS#1 v1.5
                    // encryption the client uses for its own stored seeds.
                    decrypted = Token.CryptoProvider.RSAOAEPDecrypt(decryptionKeyLabel, encryptedSeed);
                }

                int position = GetSerialSeed().Length;
                if (!GetSerialSeed().SequenceEqual(decrypted.Take(position)))
                {
                    LogInvalidField(StringTable.Get(8161));
                    LogMismatch(GetSerialSeed(), decrypted.Take(position).ToArray());
                    status = TokenStatus.RESPONSE_NOT_VALID;
                }

                // If requestNonce is null, this comparison throws and the catch below marks the
                // response not valid.
                if (!requestNonce.SequenceEqual(decrypted.Skip(position).Take(requestNonce.Length)))
                {
                    LogInvalidField(StringTable.Get(4118));
                    LogMismatch(requestNonce, decrypted.Skip(position).Take(requestNonce.Length).ToArray());
                    status = TokenStatus.RESPONSE_NOT_VALID;
                }
                position += requestNonce.Length;

                byte flag = (byte)(TlsDefaults.IsEnabled ? 0 : 1);
                // decrypted[position] throws if the block ends at the nonce. That exception is
                // caught below, logged, and the response is marked not valid.
                if (!flag.Equals(decrypted[position]))
                {
                    LogInvalidField(StringTable.Get(4104));
                    LogMismatch(new byte[] { flag }, new byte[] { decrypted[position] });
                    status = TokenStatus.RESPONSE_NOT_VALID;
                }
            }
            catch (Exception e)
            {
                ManagedLogger.LogError(StringTable.Get(4108));
                ManagedLogger.LogDebug(e.ToString());
                // Any decryption or comparison failure makes the response invalid, but the
                // remaining fields are still read and checked.
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The request info block is entered so its identity type and digest can be compared
            // with what BuildPacket sent.
            ExtractFieldFromTNL(tnlResponse, FieldTags.RequestInfo, ref offset, true);

            identityType = ExtractFieldFromTNL(tnlResponse, FieldTags.IdentityType, ref offset);
            if (!identityType.SequenceEqual(TokenConstants.IdentityType))
            {
                LogInvalidField(StringTable.Get(8178));
                LogMismatch(TokenConstants.IdentityType, identityType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] requestDigest = ExtractFieldFromTNL(tnlResponse, FieldTags.RequestDigest, ref offset);
            // The digest must equal one computed again from secureDataRequest, tying this reply to
            // that exact request body.
            if (!requestDigest.SequenceEqual(ProtocolHelper.ComputeDigest(secureDataRequest)))
            {
                LogInvalidField(StringTable.Get(4135));
                LogMismatch(ProtocolHelper.ComputeDigest(secureDataRequest), requestDigest);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            ExtractFieldFromTNL(tnlResponse, FieldTags.Signature, ref offset, true);

            byte[] signatureAlgorithm = ExtractFieldFromTNL(tnlResponse, FieldTags.SignatureAlgorithm, ref offset);
            if (!signatureAlgorithm.SequenceEqual(TokenConstants.ResponseSignatureAlgorithm))
            {
                LogInvalidField(StringTable.Get(4178));
                LogMismatch(TokenConstants.ResponseSignatureAlgorithm, signatureAlgorithm);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] signature = ExtractFieldFromTNL(tnlResponse, FieldTags.SignatureValue, ref offset);
            // The certificates block is entered so both certificates are read as its children.
            ExtractFieldFromTNL(tnlResponse, FieldTags.Certificates, ref offset, true);
            byte[] issuerCertificate = ExtractFieldFromTNL(tnlResponse, FieldTags.IssuerCertificate, ref offset);
            byte[] signerCertificate = ExtractFieldFromTNL(tnlResponse, FieldTags.SignerCertificate, ref offset);

            // Every field is read in order, so an offset short of the end means trailing bytes,
            // and an offset past it means a length ran beyond the data.
            if (offset != tnlResponse.Length)
            {
                LogInvalidField(StringTable.Get(4166));
                LogMismatch(BitConverter.GetBytes(offset), BitConverter.GetBytes(tnlResponse.Length));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The signature is checked over the message bytes including their tag and length, with
            // the key from the signer certificate.
            if (!ProtocolHelper.VerifySignature(signature, message, signerCertificate))
            {
                LogInvalidField(StringTable.Get(4217));
                status = TokenStatus.SIGNATURE_NOT_VALID;
            }

            // The signer certificate must chain through the issuer certificate to the built-in
            // root certificate.
            if (!ProtocolHelper.VerifyCertificate(signerCertificate, issuerCertificate, TokenConstants.RootCertificate))
            {
                LogInvalidField(StringTable.Get(4215));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            return status;
        }

        /// <summary>
        /// Same walk and rules as the key exchange check, except that it expects the standard
        /// response version, reads the nonce as a plain field after the timestamp, and has no
        /// result block or encrypted seed.
        /// </summary>
        private TokenStatus ProcessStandardResponse(byte[] tnlRequest, byte[] secureDataRequest, byte[] tnlResponse, out BindingResponseStatus tnlStatusCode)
        {
            TokenStatus status = TokenStatus.SUCCESS;
            int offset = 0;

            ExtractFieldFromTNL(tnlResponse, FieldTags.Packet, ref offset, true);
            byte[] message = ExtractFieldFromTNL(tnlResponse, FieldTags.Message, ref offset, true, true);
            // As in the key exchange check, the offset is 16 here, so the nonce lookup starts at
            // the request's first message field.
            byte[] requestNonce = FindField(tnlRequest, FieldTags.Nonce, offset);

            byte[] protocolId = ExtractFieldFromTNL(tnlResponse, FieldTags.ProtocolId, ref offset);
            if (!protocolId.SequenceEqual(TokenConstants.ProtocolId))
            {
                LogInvalidField(StringTable.Get(8052));
                LogMismatch(TokenConstants.ProtocolId, protocolId);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] protocolVersion = ExtractFieldFromTNL(tnlResponse, FieldTags.ProtocolVersion, ref offset);
            if (!protocolVersion.SequenceEqual(TokenConstants.ProtocolVersion))
            {
                LogInvalidField(StringTable.Get(8088));
                LogMismatch(TokenConstants.ProtocolVersion, protocolVersion);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] messageVersion = ExtractFieldFromTNL(tnlResponse, FieldTags.MessageVersion, ref offset);
            if (!messageVersion.SequenceEqual(TokenConstants.ResponseVersion))
            {
                LogInvalidField(StringTable.Get(8073));
                LogMismatch(TokenConstants.ResponseVersion, messageVersion);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            ExtractFieldFromTNL(tnlResponse, FieldTags.MessageType, ref offset);
            ExtractFieldFromTNL(tnlResponse, FieldTags.Device, ref offset, true);

            byte[] deviceType = ExtractFieldFromTNL(tnlResponse, FieldTags.DeviceType, ref offset);
            if (!deviceType.SequenceEqual(TokenConstants.DeviceType))
            {
                LogInvalidField(StringTable.Get(8122));
                LogMismatch(TokenConstants.DeviceType, deviceType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] serialNumber = ExtractFieldFromTNL(tnlResponse, FieldTags.SerialNumber, ref offset);
            if (!serialNumber.SequenceEqual(Encoding.ASCII.GetBytes(TlsDefaults.Label)))
            {
                LogInvalidField(StringTable.Get(8116));
                LogMismatch(Encoding.ASCII.GetBytes(TlsDefaults.Label), serialNumber);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] statusBytes = ExtractFieldFromTNL(tnlResponse, FieldTags.Status, ref offset);
            tnlStatusCode = (BindingResponseStatus)ProtocolHelper.DecodeStatus(statusBytes);
            if (tnlStatusCode != BindingResponseStatus.Succeeded)
            {
                LogInvalidField(StringTable.Get(8103));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] timestamp = ExtractFieldFromTNL(tnlResponse, FieldTags.Timestamp, ref offset);
            if (!ProtocolHelper.IsTimestampValid(timestamp))
            {
                LogInvalidField(StringTable.Get(8147));
                LogMismatch(BitConverter.GetBytes(DateTime.UtcNow.Ticks), timestamp);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            // The nonce must match the one sent in the request; if FindField returned null, this
            // comparison throws instead of logging a mismatch.
            byte[] nonce = ExtractFieldFromTNL(tnlResponse, FieldTags.Nonce, ref offset);
            if (!requestNonce.SequenceEqual(nonce))
            {
                LogInvalidField(StringTable.Get(4118));
                LogMismatch(requestNonce, nonce);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            ExtractFieldFromTNL(tnlResponse, FieldTags.RequestInfo, ref offset, true);

            byte[] identityType = ExtractFieldFromTNL(tnlResponse, FieldTags.IdentityType, ref offset);
            if (!identityType.SequenceEqual(TokenConstants.IdentityType))
            {
                LogInvalidField(StringTable.Get(8178));
                LogMismatch(TokenConstants.IdentityType, identityType);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] requestDigest = ExtractFieldFromTNL(tnlResponse, FieldTags.RequestDigest, ref offset);
            if (!requestDigest.SequenceEqual(ProtocolHelper.ComputeDigest(secureDataRequest)))
            {
                LogInvalidField(StringTable.Get(4135));
                LogMismatch(ProtocolHelper.ComputeDigest(secureDataRequest), requestDigest);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            ExtractFieldFromTNL(tnlResponse, FieldTags.Signature, ref offset, true);

            byte[] signatureAlgorithm = ExtractFieldFromTNL(tnlResponse, FieldTags.SignatureAlgorithm, ref offset);
            if (!signatureAlgorithm.SequenceEqual(TokenConstants.ResponseSignatureAlgorithm))
            {
                LogInvalidField(StringTable.Get(4178));
                LogMismatch(TokenConstants.ResponseSignatureAlgorithm, signatureAlgorithm);
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            byte[] signature = ExtractFieldFromTNL(tnlResponse, FieldTags.SignatureValue, ref offset);
            ExtractFieldFromTNL(tnlResponse, FieldTags.Certificates, ref offset, true);
            byte[] issuerCertificate = ExtractFieldFromTNL(tnlResponse, FieldTags.IssuerCertificate, ref offset);
            byte[] signerCertificate = ExtractFieldFromTNL(tnlResponse, FieldTags.SignerCertificate, ref offset);

            // Trailing bytes, or a field length that runs past the end, make the response not
            // valid.
            if (offset != tnlResponse.Length)
            {
                LogInvalidField(StringTable.Get(4166));
                LogMismatch(BitConverter.GetBytes(offset), BitConverter.GetBytes(tnlResponse.Length));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            if (!ProtocolHelper.VerifySignature(signature, message, signerCertificate))
            {
                LogInvalidField(StringTable.Get(4217));
                status = TokenStatus.SIGNATURE_NOT_VALID;
            }

            if (!ProtocolHelper.VerifyCertificate(signerCertificate, issuerCertificate, TokenConstants.RootCertificate))
            {
                LogInvalidField(StringTable.Get(4215));
                status = TokenStatus.RESPONSE_NOT_VALID;
            }

            return status;
        }

        #endregion

        #region ExtractTNL

        // Walks the fields from the given offset until the tag is found and returns its value
        private byte[] FindField(IEnumerable<byte> source, byte[] tag, int offset)
        {
            // The walk is flat: a nested block is skipped whole, so the tag must be a sibling at
            // the level where the offset starts.
            byte[] lengthBytes = new byte[4];
            int length;

            try
            {
                while (!source.Skip(offset).Take(4).SequenceEqual(tag))
                {
                    // Example: starting at 16 with a non-matching field of length 6, the offset
                    // moves to 20, reads the length, then jumps to 30, the next tag.
                    offset = offset + 4;
                    Array.Copy(source.Skip(offset).Take(4).ToArray(), lengthBytes, 4);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(lengthBytes);
                    }
                    length = BitConverter.ToInt32(lengthBytes, 0);
                    offset += 4 + length;
                }

                // On a match, the offset moves past the tag, the length is read big-endian, and
                // the value is returned from the byte after the length.
                offset += 4;
                Array.Copy(source.Skip(offset).Take(4).ToArray(), lengthBytes, 4);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(lengthBytes);
                }
                length = BitConverter.ToInt32(lengthBytes, 0);

                return source.Skip(offset + 4).Take(length).ToArray();
            }
            catch { }

            // Any exception during the walk lands here with null; for example, running past the
            // end gives Array.Copy fewer than four bytes.
            return null;
        }

        /// <summary>
        /// Reads one field at offset: the four-byte tag must match, then a four-byte big-endian
        /// length follows. Example: at offset 0 with length 10, includeHeader returns bytes 0 to
        /// 17; otherwise it returns bytes 8 to 17. The offset ends at 8 when entering and at 18
        /// otherwise.
        /// </summary>
        private byte[] ExtractFieldFromTNL(IEnumerable<byte> source, byte[] tag, ref int offset, bool enter = false, bool includeHeader = false)
        {
            if (!source.Skip(offset).Take(4).SequenceEqual(tag))
            {
                // On a tag mismatch, null is returned and the offset is left unchanged, so later
                // reads start from the same place.
                return null;
            }
            offset = offset + 4;

            // Length is written big-endian after the tag
            byte[] lengthBytes = new byte[4];
            Array.Copy(source.Skip(offset).Take(4).ToArray(), lengthBytes, 4);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(lengthBytes);
            }
            int length = BitConverter.ToInt32(lengthBytes, 0);

            byte[] data = null;
            if (includeHeader)
            {
                // The header span starts at the tag, four bytes before the current offset, and
                // covers the tag, the length and the value.
                data = source.Skip(offset - 4).Take(length + 8).ToArray();
            }
            offset = offset + 4;
            if (!includeHeader)
            {
                data = source.Skip(offset).Take(length).ToArray();
            }

            // Entering a field leaves the offset at its first child
            if (!enter)
            {
                // Without enter the offset moves past the value to the next sibling field.
                offset = offset + length;
            }

            return data;
        }

        #endregion

        private void LogInvalidField(string field)
        {
            // Logs the field name between two fixed StringTable texts as an error; the checks call
            // it before any LogMismatch details.
            ManagedLogger.LogError(StringTable.Get(4197) + field + StringTable.Get(4233));
        }

        private void LogMismatch(byte[] expectedValue, byte[] receivedValue)
        {
            // Logs the expected and received bytes as hex text at debug level, with every
            // occurrence of StringTable entry 7999 removed from each.
            ManagedLogger.LogDebug(StringTable.Get(4287) + BitConverter.ToString(expectedValue).Replace(StringTable.Get(7999), string.Empty) + StringTable.Get(4267) + BitConverter.ToString(receivedValue).Replace(StringTable.Get(7999), string.Empty));
        }

        #endregion
    }
}
