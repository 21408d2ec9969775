// Stand-in for the vendor's PKCS#11 token wrapper (Seltalin.FieldApps.PKCS11, normally over eTPKCS11.dll and a
// hardware token). Only the members that the project calls; the work is handed on to Pkcs11Interop, so any
// PKCS#11 module (for instance softhsm2's libsofthsm2.so) serves as the token.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace Seltalin.FieldApps.PKCS11
{
    public class RSAPublicKey
    {
        public byte[] Modulus { get; set; }
        public byte[] PublicExponent { get; set; }
    }

    public class TokenPublicInfo
    {
        public string SerialNumber { get; set; }
        /// <summary>Certificates on the token by label; the value is the DER encoding.</summary>
        public CertificateTable Certificates { get; set; }
    }

    /// <summary>A label that the token does not hold reads as null, as RenewalHandler tests for.</summary>
    public class CertificateTable : Dictionary<string, byte[]>
    {
        public new byte[] this[string label]
        {
            get
            {
                byte[] value;
                TryGetValue(label, out value);
                return value;
            }
            set { base[label] = value; }
        }
    }

    /// <summary>One read-write session on the first token of a PKCS#11 module (or the token with the given label).</summary>
    public class CryptoServiceProvider : IDisposable
    {
        internal static readonly Pkcs11InteropFactories Factories = new Pkcs11InteropFactories();
        private readonly IPkcs11Library library;
        internal readonly ISlot Slot;
        internal readonly ISession Session;

        public CryptoServiceProvider(string libraryPath, string tokenLabel)
            : this(libraryPath, s => string.IsNullOrEmpty(tokenLabel) || s.GetTokenInfo().Label.Trim() == tokenLabel)
        {
        }

        internal CryptoServiceProvider(string libraryPath, Func<ISlot, bool> select)
        {
            library = Factories.Pkcs11LibraryFactory.LoadPkcs11Library(Factories, libraryPath, AppType.MultiThreaded);
            Slot = library.GetSlotList(SlotsType.WithTokenPresent).FirstOrDefault(select);
            if (Slot == null)
            {
                library.Dispose();
                throw new Pkcs11Exception("C_GetSlotList", CKR.CKR_TOKEN_NOT_PRESENT);
            }
            Session = Slot.OpenSession(SessionType.ReadWrite);
        }

        /// <summary>A token already logged in by another session of this program stays so.</summary>
        public void Login(string pin)
        {
            try
            {
                Session.Login(CKU.CKU_USER, pin);
            }
            catch (Pkcs11Exception ex) when (ex.RV == CKR.CKR_USER_ALREADY_LOGGED_IN)
            {
            }
        }

        public TokenPublicInfo GetTokenPublicInfo()
        {
            var certificates = new CertificateTable();
            foreach (IObjectHandle handle in Find(CKO.CKO_CERTIFICATE, null))
            {
                List<IObjectAttribute> values = Session.GetAttributeValue(handle, new List<CKA> { CKA.CKA_LABEL, CKA.CKA_VALUE });
                certificates[values[0].GetValueAsString()] = values[1].GetValueAsByteArray();
            }
            return new TokenPublicInfo { SerialNumber = Slot.GetTokenInfo().SerialNumber.Trim(), Certificates = certificates };
        }

        public RSAPublicKey GetRSAPublicKey(string label)
        {
            IObjectHandle key = Find(CKO.CKO_PUBLIC_KEY, label).Concat(Find(CKO.CKO_PRIVATE_KEY, label)).First();
            List<IObjectAttribute> values = Session.GetAttributeValue(key, new List<CKA> { CKA.CKA_MODULUS, CKA.CKA_PUBLIC_EXPONENT });
            return new RSAPublicKey { Modulus = values[0].GetValueAsByteArray(), PublicExponent = values[1].GetValueAsByteArray() };
        }

        /// <summary>Raw PKCS#1 v1.5 signature with the private key of that label.</summary>
        public byte[] MediaCipherSign(string label, byte[] data)
        {
            return Session.Sign(Factories.MechanismFactory.Create(CKM.CKM_RSA_PKCS), PrivateKey(label), data);
        }

        public byte[] SignSHA256RSAData(string label, byte[] data)
        {
            return Session.Sign(Factories.MechanismFactory.Create(CKM.CKM_SHA256_RSA_PKCS), PrivateKey(label), data);
        }

        public byte[] RSADecrypt(string label, byte[] data)
        {
            return Session.Decrypt(Factories.MechanismFactory.Create(CKM.CKM_RSA_PKCS), PrivateKey(label), data);
        }

        public byte[] RSAOAEPDecrypt(string label, byte[] data)
        {
            var oaep = Factories.MechanismParamsFactory.CreateCkRsaPkcsOaepParams(ConvertUtils.UInt64FromCKM(CKM.CKM_SHA_1),
                ConvertUtils.UInt64FromCKG(CKG.CKG_MGF1_SHA1), ConvertUtils.UInt64FromUInt32(CKZ.CKZ_DATA_SPECIFIED), null);
            return Session.Decrypt(Factories.MechanismFactory.Create(CKM.CKM_RSA_PKCS_OAEP, oaep), PrivateKey(label), data);
        }

        /// <summary>A 2048-bit RSA pair on the token: the public key is labelled publicLabel, the private key privateLabel.</summary>
        public RSAPublicKey GenerateRSAKeyPair(string publicLabel, string privateLabel)
        {
            var f = Factories.ObjectAttributeFactory;
            var pub = new List<IObjectAttribute> { f.Create(CKA.CKA_TOKEN, true), f.Create(CKA.CKA_LABEL, publicLabel), f.Create(CKA.CKA_ENCRYPT, true),
                f.Create(CKA.CKA_VERIFY, true), f.Create(CKA.CKA_MODULUS_BITS, 2048UL), f.Create(CKA.CKA_PUBLIC_EXPONENT, new byte[] { 1, 0, 1 }) };
            var priv = new List<IObjectAttribute> { f.Create(CKA.CKA_TOKEN, true), f.Create(CKA.CKA_LABEL, privateLabel), f.Create(CKA.CKA_PRIVATE, true),
                f.Create(CKA.CKA_SENSITIVE, true), f.Create(CKA.CKA_DECRYPT, true), f.Create(CKA.CKA_SIGN, true) };
            IObjectHandle pubHandle, privHandle;
            Session.GenerateKeyPair(Factories.MechanismFactory.Create(CKM.CKM_RSA_PKCS_KEY_PAIR_GEN), pub, priv, out pubHandle, out privHandle);
            return GetRSAPublicKey(publicLabel);
        }

        internal List<IObjectHandle> Find(CKO? objectClass, string label)
        {
            var f = Factories.ObjectAttributeFactory;
            var template = new List<IObjectAttribute>();
            if (objectClass.HasValue) template.Add(f.Create(CKA.CKA_CLASS, objectClass.Value));
            if (label != null) template.Add(f.Create(CKA.CKA_LABEL, label));
            return Session.FindAllObjects(template);
        }

        private IObjectHandle PrivateKey(string label)
        {
            IObjectHandle key = Find(CKO.CKO_PRIVATE_KEY, label).FirstOrDefault();
            if (key == null) throw new Pkcs11Exception("C_FindObjects", CKR.CKR_KEY_HANDLE_INVALID);
            return key;
        }

        internal IObjectHandle Single(string label)
        {
            IObjectHandle handle = Find(null, label).FirstOrDefault();
            if (handle == null) throw new Pkcs11Exception("C_FindObjects", CKR.CKR_OBJECT_HANDLE_INVALID);
            return handle;
        }

        internal void ChangeLabel(string oldLabel, string newLabel)
        {
            foreach (IObjectHandle handle in Find(null, oldLabel))
            {
                Session.SetAttributeValue(handle, new List<IObjectAttribute> { Factories.ObjectAttributeFactory.Create(CKA.CKA_LABEL, newLabel) });
            }
        }

        internal void Destroy(string label)
        {
            foreach (IObjectHandle handle in Find(null, label))
            {
                Session.DestroyObject(handle);
            }
        }

        internal void CreateCertificate(string label, byte[] der)
        {
            var f = Factories.ObjectAttributeFactory;
            var cert = new X509Certificate2(der);
            Session.CreateObject(new List<IObjectAttribute> { f.Create(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE), f.Create(CKA.CKA_CERTIFICATE_TYPE, CKC.CKC_X_509),
                f.Create(CKA.CKA_TOKEN, true), f.Create(CKA.CKA_LABEL, label), f.Create(CKA.CKA_SUBJECT, cert.SubjectName.RawData),
                f.Create(CKA.CKA_ISSUER, cert.IssuerName.RawData), f.Create(CKA.CKA_VALUE, der) });
        }

        public void Dispose()
        {
            Session.Dispose();
            library.Dispose();
        }
    }

    /// <summary>Data objects and labels on the token of a provider.</summary>
    public class TokenObjectManager : IDisposable
    {
        private readonly CryptoServiceProvider provider;

        public TokenObjectManager(CryptoServiceProvider provider)
        {
            this.provider = provider;
        }

        public bool CheckObjectExists(string label)
        {
            return provider.Find(null, label).Count > 0;
        }

        public void CreateDataObject(string label, bool onToken, bool isPrivate, bool modifiable, byte[] value)
        {
            var f = CryptoServiceProvider.Factories.ObjectAttributeFactory;
            provider.Session.CreateObject(new List<IObjectAttribute> { f.Create(CKA.CKA_CLASS, CKO.CKO_DATA), f.Create(CKA.CKA_TOKEN, onToken),
                f.Create(CKA.CKA_PRIVATE, isPrivate), f.Create(CKA.CKA_MODIFIABLE, modifiable), f.Create(CKA.CKA_LABEL, label), f.Create(CKA.CKA_VALUE, value) });
        }

        public byte[] GetDataObjectValue(string label)
        {
            return provider.Session.GetAttributeValue(provider.Single(label), new List<CKA> { CKA.CKA_VALUE })[0].GetValueAsByteArray();
        }

        public void DestroyTokenObject(string label)
        {
            provider.Destroy(label);
        }

        public void ChangeLabel(string oldLabel, string newLabel)
        {
            provider.ChangeLabel(oldLabel, newLabel);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Certificate objects on the token, for the renewal: over a given provider, or over its own.</summary>
    public class TokenCertificateRenewer : IDisposable
    {
        private readonly CryptoServiceProvider provider;
        private readonly bool ownsProvider;

        public TokenCertificateRenewer(CryptoServiceProvider provider)
        {
            this.provider = provider;
        }

        public TokenCertificateRenewer(string applicationName, string libraryPath)
        {
            provider = new CryptoServiceProvider(libraryPath, (string)null);
            ownsProvider = true;
        }

        public TokenPublicInfo GetTokenPublicInfo() { return provider.GetTokenPublicInfo(); }
        public void Login(string pin) { provider.Login(pin); }
        public void ChangeLabel(string oldLabel, string newLabel) { provider.ChangeLabel(oldLabel, newLabel); }
        public void LoadCertificate(string label, byte[] der) { provider.CreateCertificate(label, der); }
        public void DeleteObject(string label) { provider.Destroy(label); }

        public void Dispose()
        {
            if (ownsProvider) provider.Dispose();
        }
    }

    /// <summary>The token in one slot, logged in with the PIN.</summary>
    public class Crypto_PKCS11 : IDisposable
    {
        private readonly CryptoServiceProvider provider;

        public Crypto_PKCS11(string libraryPath, string pin, long slotId)
        {
            provider = new CryptoServiceProvider(libraryPath, s => s.SlotId == (ulong)slotId);
            provider.Login(pin);
        }

        public X509Certificate2Collection GetX509Certificates()
        {
            var list = new X509Certificate2Collection();
            foreach (byte[] der in provider.GetTokenPublicInfo().Certificates.Values)
            {
                list.Add(new X509Certificate2(der));
            }
            return list;
        }

        /// <summary>Writes the certificate to the token under its subject as label (password and flags concern only a PFX).</summary>
        public void ImportX509Certificate(X509Certificate2 certificate, string password, X509KeyStorageFlags flags)
        {
            provider.CreateCertificate(certificate.Subject, certificate.RawData);
        }

        public void Dispose()
        {
            provider.Dispose();
        }
    }
}
