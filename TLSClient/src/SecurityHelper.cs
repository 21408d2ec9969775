/*
 * Provides SHA-256 hashing, random bytes, certificate-chain and RSA signature checks through the
 * Seltalin OpenSSL managed wrapper, big-endian integer conversions, length-prefix parsing and
 * encoding, Unix timestamps, a domain group-membership test and a machine fingerprint. The static
 * constructor creates the hash provider and random generator before any member runs. The
 * fingerprint reads values from WMI classes, concatenates them in a fixed order and hashes the
 * result, keeping it in Entropy.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Seltalin.OpenSSL.Managed;

static class SecurityHelper
{
    static byte[] Entropy;
    static SHA256CryptoServiceProvider SHA256Provider;

    static RandomNumberGenerator random;
    static byte[] datarand;

    static SecurityHelper()
    {
        Init();
    }

    static void Init()
    {
        SHA256Provider = new SHA256CryptoServiceProvider();
        random = RandomNumberGenerator.Create();
        datarand = new byte[Codes.lk(29)];
    }

    internal static byte[] NextRandomBytes()
    {
        // The same array is refilled and returned on every call, so a caller must copy it before
        // the next call overwrites it.
        random.GetBytes(datarand);
        return datarand;
    }

    internal static byte[] ComputeSha256(byte[] data)
    {
        return SHA256Provider.ComputeHash(data);
    }

    /// <summary>
    /// Two-step check: signature is first validated as a certificate against cert. Only if that
    /// passes is data validated against the list [signature (Index 1), cert (Index 0)].
    /// </summary>
    internal static bool ValidateCertificateChain(byte[] data, byte[] signature, byte[] cert)
    {
        List<CertificateObject> CAList = new List<CertificateObject>();
        CertificateObject CertObj = new CertificateObject();
        CertObj.Index = 0;
        CertObj.Value = cert;

        CAList.Insert(0, CertObj);

        if (Seltalin_OpenSSL_Managed.ValidateCertificateChain(signature, CAList.ToArray()))
        {
            CAList.Insert(0, new CertificateObject() { Index = 1, Value = signature });
            return Seltalin_OpenSSL_Managed.ValidateCertificateChain(data, CAList.ToArray());
        }
        else
            return false;
    }

    internal static bool VerifyRsaSignature(byte[] data, byte[] signature, byte[] certificate)
    {
        return Seltalin_OpenSSL_Managed.VerifySignature_RSACertificate(data, signature, certificate, SignatureAlgorithm.SHA256);
    }

    /// <summary>
    /// The tag byte at index is not inspected. The byte at index+1 is the length. With the high bit
    /// clear, its low seven bits are the content length and content starts at index+2. With the
    /// high bit set, those bits count the following big-endian length bytes, e.g. 30 82 01 0F gives
    /// length 271 starting at index+4. When returnSequence is true, nextindex stays at the content
    /// start for descending into it; otherwise it moves past the content.
    /// </summary>
    static byte[] ParseTLV(IEnumerable<byte> data, int index, out int nextindex, bool returnSequence = false)
    {
        byte[] dataBytes;

        nextindex = 0;

        byte length = data.Skip(index + 1).Take(1).Single();

        int dataLength = Convert.ToInt32(length & 0x7F);

        int lengthType = length >> 7;

        switch (lengthType)
        {
            case 1:

                byte[] dataBytestemp = data.Skip(index + 2).Take(dataLength).ToArray();

                dataBytes = new byte[4];

                // Right-aligns up to four length bytes in a four-byte buffer; more than four makes
                // the destination offset negative and Array.Copy throws.
                Array.Copy(dataBytestemp, 0, dataBytes, dataBytes.Length - dataBytestemp.Length, dataBytestemp.Length);

                if (BitConverter.IsLittleEndian)
                    Array.Reverse(dataBytes);

                int seqLength = BitConverter.ToInt32(dataBytes, 0);

                nextindex = index + 2 + dataLength;

                byte[] data_temp = data.Skip(nextindex).Take(seqLength).ToArray();

                if (!returnSequence)
                    nextindex += seqLength;

                return data_temp;
            default:
                nextindex = index + 2;
                break;
        }

        byte[] ret = data.Skip(nextindex).Take(dataLength).ToArray();

        if (!returnSequence)
            nextindex += dataLength;

        return ret;
    }

    /// <summary>
    /// Values under 128 come back as one byte. Larger values get a 0x80|count prefix, e.g. 300
    /// gives 82 01 2C and 200 gives 81 C8. Zero gives the single byte 00.
    /// </summary>
    static byte[] EncodeLength(int length)
    {
        byte[] lengthBytes = GetBytes(length);

        if (lengthBytes.Length > 1 || (lengthBytes[0] >> 7 & 0x01) == 0x01)
        {
            byte[] countBytes = GetBytes(lengthBytes.Length);

            if (countBytes.Length > 1 || (countBytes[0] >> 7 & 0x01) == 0x01)
                throw new OverflowException(string.Format(StringTable.lg(4262), length));

            List<byte> encoded = new List<byte>() { (byte)(0x80 | countBytes[0]) };
            encoded.AddRange(lengthBytes);
            return encoded.ToArray();
        }

        return lengthBytes;
    }

    /// <summary>
    /// Big-endian bytes with leading zero bytes dropped but at least one kept, so 256 gives 01 00
    /// and 0 gives 00.
    /// </summary>
    static byte[] GetBytes(int value)
    {
        byte[] valuebytes = BitConverter.GetBytes(value);

        if (BitConverter.IsLittleEndian)
            Array.Reverse(valuebytes);

        List<byte> result = new List<byte>(valuebytes);

        while (result.Count > 1)
        {
            if (result[0] != 0)
                break;

            result.RemoveAt(0);
        }

        return result.ToArray();
    }

    internal static byte[] GetBigEndianBytes(int value)
    {
        byte[] returnValue = BitConverter.GetBytes(value);

        if (BitConverter.IsLittleEndian)
            Array.Reverse(returnValue);

        return returnValue;
    }

    /// <summary>
    /// Reads the first two bytes as a big-endian value. Copying to a new array keeps the caller's
    /// array unreversed; fewer than two bytes throws.
    /// </summary>
    internal static UInt16 ToUInt16BigEndian(this byte[] value)
    {
        if (!BitConverter.IsLittleEndian)
            return BitConverter.ToUInt16(value, 0);

        byte[] valuearray = new byte[2];

        Array.Copy(value, valuearray, valuearray.Length);

        Array.Reverse(valuearray);

        return BitConverter.ToUInt16(valuearray, 0);
    }

    internal static byte[] GetUnixTimeBytes()
    {
        var now = DateTime.UtcNow - new DateTime(1970, 1, 1);

        // Convert.ToUInt32 rounds the seconds, and throws OverflowException outside the unsigned
        // 32-bit range.
        byte[] array = BitConverter.GetBytes(Convert.ToUInt32(now.TotalSeconds));

        if (BitConverter.IsLittleEndian)
            Array.Reverse(array);

        return array;
    }

    internal static bool IsTimestampStale(byte[] value)
    {
        // Reverses the caller's array in place on little-endian hosts, so passing the same array
        // twice reads a different value the second time.
        if (BitConverter.IsLittleEndian)
            Array.Reverse(value);
        uint element = BitConverter.ToUInt32(value, 0);

        var datenow = DateTime.UtcNow;

        var datereference = new DateTime(1970, 1, 1).AddSeconds(element);

        var elapsed = datenow - datereference;
        // Returns false when more minutes than Codes.ln(0) have passed, true otherwise, including
        // timestamps in the future where the elapsed time is negative.
        if (elapsed.TotalMinutes > Codes.ln(0))
            return false;
        else
            return true;
    }

    internal static byte[] BuildMachineFingerprint(string method)
    {
        // The order of the parts is fixed; reordering or changing any part changes the hash. ASCII
        // encoding turns non-ASCII characters into '?'.
        method = method + FilteredPart() + SerialPart() + DevicePartA() + DevicePartB() + DevicePartC() + CombinedPart() + SinglePart();

        Entropy = ComputeSha256(Encoding.ASCII.GetBytes(method));

        // Returns the same array that is stored in Entropy, not a copy.
        return Entropy;
    }

    internal static bool IsCurrentUserInGroups()
    {
        string userName = WindowsIdentity.GetCurrent().Name;

        string[] groups = new string[] { StringTable.lg(4320) };

        // The lookup is made in the current user's domain; a user not found there counts as not in
        // any group.
        using (PrincipalContext fullDomain = new PrincipalContext(ContextType.Domain, Environment.UserDomainName))
        {
            using (UserPrincipal currentUser = UserPrincipal.FindByIdentity(fullDomain, userName))
            {
                if (currentUser == null)
                    return false;

                // Only authorization groups with a Guid are kept. Their SIDs are translated to
                // account names and compared against the list case-insensitively.
                HashSet<string> membership = new HashSet<string>(currentUser.GetAuthorizationGroups().Where(g => g.Guid.HasValue == true).Select(g => g.Sid.Translate(typeof(NTAccount)).ToString()), StringComparer.OrdinalIgnoreCase);

                membership.IntersectWith(groups);

                return membership.Count > 0;
            }
        }
    }
    #region Fingerprint
    static string FilteredPart()
    {
        return GetFilteredElement(StringTable.lg(4365), StringTable.lg(4387), StringTable.lg(4446));
    }

    static string SerialPart()
    {
        // Tries three properties in turn and returns the first non-empty value. If all are empty,
        // a fourth property, or a fifth when that is empty, is combined with a sixth.
        string result = GetElement(StringTable.lg(4436), StringTable.lg(4420));

        if (result != "")
            return result;

        result = GetElement(StringTable.lg(4436), StringTable.lg(4477));

        if (result != "")
            return result;

        result = GetElement(StringTable.lg(4436), StringTable.lg(4457));

        result = result == "" ? GetElement(StringTable.lg(4436), StringTable.lg(4450)) : result;

        result += GetElement(StringTable.lg(4436), StringTable.lg(4511));

        return result;
    }

    static string DevicePartA()
    {
        return string.Concat(new string[]
        {
            StringTable.lg(4489),
            GetElement(StringTable.lg(4536), StringTable.lg(4450)),
            StringTable.lg(4535),
            GetElement(StringTable.lg(4536), StringTable.lg(4574)),
            StringTable.lg(4557),
            GetElement(StringTable.lg(4536), StringTable.lg(4594))
        });
    }

    static string DevicePartB()
    {
        return string.Concat(new string[]
        {
            StringTable.lg(4489),
            GetElement(StringTable.lg(4591), StringTable.lg(4450)),
            StringTable.lg(4639),
            GetElement(StringTable.lg(4591), StringTable.lg(4628)),
            StringTable.lg(4622),
            GetElement(StringTable.lg(4591), StringTable.lg(4665)),
            StringTable.lg(4557),
            GetElement(StringTable.lg(4660), StringTable.lg(4594)),
            StringTable.lg(4696),
            GetElement(StringTable.lg(4591), StringTable.lg(4217))
        });
    }

    static string DevicePartC()
    {
        return string.Concat(new string[]
        {
            StringTable.lg(4489),
            GetElement(StringTable.lg(4693), StringTable.lg(4450)),
            StringTable.lg(4639),
            GetElement(StringTable.lg(4693), StringTable.lg(4628)),
            StringTable.lg(4557),
            GetElement(StringTable.lg(4693), StringTable.lg(4594))
        });
    }

    static string CombinedPart()
    {
        return StringTable.lg(4677) + GetElement(StringTable.lg(4732), StringTable.lg(4457)) + StringTable.lg(4710) + GetElement(StringTable.lg(4732), StringTable.lg(4755));
    }

    static string SinglePart()
    {
        return GetElement(StringTable.lg(4738), StringTable.lg(4790));
    }

    /// <summary>
    /// Returns the property from the first instance whose value reads without throwing and is not
    /// empty, or an empty string. A null property throws on ToString, is caught and skipped. Errors
    /// from opening the class are not caught.
    /// </summary>
    static string GetElement(string str, string element)
    {
        string ret = "";

        using (ManagementClass m = new ManagementClass(str))
        {
            foreach (ManagementObject ob in m.GetInstances())
            {
                if (ret == "")
                {
                    try
                    {
                        ret = ob[element].ToString();
                        break;
                    }
                    catch { };
                }
            }
        }

        return ret;
    }

    static string GetFilteredElement(string str, string element, string filterElement)
    {
        string ret = "";

        using (ManagementClass m = new ManagementClass(str))
        {
            foreach (ManagementObject ob in m.GetInstances())
            {
                // The filter property is read outside the try block, so a null filter value throws
                // out of the method; only instances matching the fixed string are considered.
                if (ob[filterElement].ToString() == StringTable.lg(4783))
                {
                    if (ret == "")
                    {
                        try
                        {
                            ret = ob[element].ToString();
                            break;
                        }
                        catch { };
                    }
                }
            }
        }

        return ret;
    }
    #endregion
}
