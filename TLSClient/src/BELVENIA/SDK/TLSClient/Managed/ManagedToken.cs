using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace BELVENIA.SDK.TLSClient.Managed
{
    public enum ServerType
    {
        TLSServerExtension,
    }

    /// <summary>Header of an MPKIS request; V3 takes the default address, V2 the address of the certificate.</summary>
    public abstract class MPKISRequestHeader
    {
    }

    public class MPKISRequestHeaderV2 : MPKISRequestHeader
    {
    }

    public class MPKISRequestHeaderV3 : MPKISRequestHeader
    {
    }

    /// <summary>
    /// One TLS connection of a token session. The server must present a certificate that chains to the CA file;
    /// the client certificate file is offered for client authentication.
    /// </summary>
    public class ManagedToken : IDisposable
    {
        private readonly string clientIdentity;
        private readonly string keyLabel;
        private readonly X509Certificate2 clientCertificate;
        private readonly X509Certificate2 caCertificate;
        private TcpClient client;
        private SslStream stream;

        public ManagedToken(string clientIdentity, string keyLabel, string certPath, string caPath)
        {
            this.clientIdentity = clientIdentity;
            this.keyLabel = keyLabel;
            clientCertificate = new X509Certificate2(certPath);
            caCertificate = new X509Certificate2(caPath);
        }

        public string Target { get; private set; }

        public static void SetOperationMode(string mode)
        {
            ManagedLogger.DebugEnabled = mode.StartsWith("LD", StringComparison.Ordinal);
        }

        public static void ShutDown()
        {
            ManagedLogger.ShutDown();
        }

        public void Connect(string server, int port, int timeout)
        {
            if (stream != null)
            {
                throw new TLSClientException("already connected to " + Target, TokenStatus.TLSSocketAlreadyConnectedToServer);
            }
            Target = server + ":" + port;
            client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(server, port).Wait(TimeSpan.FromSeconds(timeout)))
                {
                    throw new TLSClientException("connection timed out", TokenStatus.TLSTimeout);
                }
                stream = new SslStream(client.GetStream(), false, ValidateServerCertificate);
                stream.ReadTimeout = stream.WriteTimeout = timeout * 1000;
                stream.AuthenticateAsClient(server, new X509CertificateCollection { clientCertificate }, SslProtocols.Tls12, false);
            }
            catch (AuthenticationException ex)
            {
                CloseConnection();
                throw new TLSClientException(ex.Message, TokenStatus.TLSServerCertChainVerifyFailed);
            }
            catch (Exception ex) when (!(ex is TLSClientException))
            {
                CloseConnection();
                throw new TLSClientException(ex.Message, TokenStatus.TLSServerRefusedConnection);
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain ignored, SslPolicyErrors errors)
        {
            if (certificate == null)
            {
                return false;
            }
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                chain.ChainPolicy.ExtraStore.Add(caCertificate);
                return chain.Build(new X509Certificate2(certificate))
                    && chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint == caCertificate.Thumbprint;
            }
        }

        public void Send(byte[] data, int timeout)
        {
            Stream().WriteTimeout = timeout * 1000;
            try
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
            catch (IOException ex)
            {
                throw new TLSClientException(ex.Message, TokenStatus.TLSCommunicationFailed);
            }
        }

        /// <summary>Returns what the server sends in one record (empty when it closed the connection).</summary>
        public byte[] Receive(ServerType serverType, int timeout)
        {
            Stream().ReadTimeout = timeout * 1000;
            byte[] buffer = new byte[65536];
            try
            {
                int read = stream.Read(buffer, 0, buffer.Length);
                Array.Resize(ref buffer, read);
                return buffer;
            }
            catch (IOException ex)
            {
                throw new TLSClientException(ex.Message, TokenStatus.TLSTimeout);
            }
        }

        public void ComposeMPKISRequestV2(MPKISRequestHeaderV2 header, ref byte[] request, string userId, ref string certIPAddress)
        {
            throw new TLSClientException("the MPKIS request layout is not part of the project", TokenStatus.InvalidMessageFormat);
        }

        public void ComposeMPKISRequestV3(MPKISRequestHeaderV3 header, ref byte[] request, string userId, ref string certIPAddress)
        {
            throw new TLSClientException("the MPKIS request layout is not part of the project", TokenStatus.InvalidMessageFormat);
        }

        private SslStream Stream()
        {
            if (stream == null)
            {
                throw new TLSClientException("socket is not open", TokenStatus.TLSSocketNotOpen);
            }
            return stream;
        }

        public void CloseConnection()
        {
            if (stream != null)
            {
                stream.Dispose();
                stream = null;
            }
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }

        public void Dispose()
        {
            CloseConnection();
        }
    }
}
