using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Seltalin.FieldApps.PKCS11;

namespace Tests.TokenClient
{
    /// <summary>A softhsm2 token in a temporary folder, shared by the tests, and certificates made for them.</summary>
    internal static class SoftToken
    {
        internal const string Library = "/usr/lib/softhsm/libsofthsm2.so";
        // Token.Init logs in with the identity that the certificate subject selects (MARKER_1).
        internal const string Pin = "IDENTITY_1";
        internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "softtoken-" + Guid.NewGuid().ToString("N"));
        internal static readonly long SlotId;
        internal static readonly CryptoServiceProvider Provider;
        internal static readonly X509Certificate2 Ca;

        static SoftToken()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "tokens"));
            File.WriteAllText(Path.Combine(Dir, "softhsm2.conf"), "directories.tokendir = " + Dir + "/tokens\nobjectstore.backend = file\n");
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Path.Combine(Dir, "softhsm2.conf"));
            var start = new ProcessStartInfo("softhsm2-util", "--init-token --free --label tc --so-pin 0000 --pin " + Pin) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(start))
            {
                SlotId = long.Parse(Regex.Match(p.StandardOutput.ReadToEnd(), @"slot (\d+)").Groups[1].Value);
                p.WaitForExit();
            }
            Provider = new CryptoServiceProvider(Library, "tc");
            Ca = MakeCert("CN=Station Test CA", 365, null);
            Set("CryptokiLibrary", Library);
            Set("libfile", Library);
            Set("tokenslot", SlotId.ToString());
            Set("password", Pin);
        }

        /// <summary>An app setting for this test run, put into the configuration that Mono has loaded.</summary>
        internal static void Set(string key, string value)
        {
            ConfigurationManager.GetSection("appSettings");
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var loaded = (Configuration)system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            loaded.AppSettings.Settings.Remove(key);
            loaded.AppSettings.Settings.Add(key, value);
        }

        /// <summary>An RSA certificate made by openssl, valid from now for the days; self-signed without an issuer.</summary>
        internal static X509Certificate2 MakeCert(string subject, int days, X509Certificate2 issuer)
        {
            string name = Path.Combine(Dir, Guid.NewGuid().ToString("N"));
            if (issuer == null)
            {
                Run("req -x509 -newkey rsa:2048 -nodes -keyout " + name + ".key -out " + name + ".pem -days " + days + " -subj \"/" + subject + "\"");
                if (Ca == null)
                {   // the first is the tests' CA
                    File.Copy(name + ".key", Path.Combine(Dir, "ca.key"), true);
                    File.Copy(name + ".pem", Path.Combine(Dir, "ca.pem"), true);
                }
            }
            else
            {
                Run("req -new -newkey rsa:2048 -nodes -keyout " + name + ".key -out " + name + ".csr -subj /" + subject);
                Run("x509 -req -in " + name + ".csr -CA " + Dir + "/ca.pem -CAkey " + Dir + "/ca.key -set_serial 1 -days " + days + " -out " + name + ".pem");
            }
            Run("x509 -in " + name + ".pem -outform DER -out " + name + ".der");
            return new X509Certificate2(name + ".der");
        }

        private static void Run(string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>Leaves on the token only these certificates, by label.</summary>
        internal static void Holds(string label, X509Certificate2 cert, string label2 = null, X509Certificate2 cert2 = null)
        {
            var objects = new TokenCertificateRenewer(Provider);
            foreach (string old in Provider.GetTokenPublicInfo().Certificates.Keys)
            {
                objects.DeleteObject(old);
            }
            objects.LoadCertificate(label, cert.RawData);
            if (label2 != null)
            {
                objects.LoadCertificate(label2, cert2.RawData);
            }
        }
    }
}
