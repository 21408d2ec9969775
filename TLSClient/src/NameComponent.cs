/*
 * Parses one attribute of a comma-separated distinguished name string and returns it as a type and
 * value pair. Parse takes the name by reference: it reads the leading "KEY=value" part, maps the
 * key through ParseType, and cuts the consumed text off the caller's string. A caller can then
 * call Parse again on what is left. The private constructor means instances come only from Parse.
 */
using System;
using System.Text;
using BELVENIA.SDK.TLSClient;
using BELVENIA.SDK.TLSClient.Managed;

internal sealed class NameComponent
{
    /// <summary>
    /// Attribute keys recognised by ParseType; a string switch compares ordinally, so "cn" is not
    /// matched.
    /// </summary>
    private const string C = "C";
    private const string O = "O";
    private const string OU = "OU";
    private const string CN = "CN";
    private const string T = "T";
    private const string STREET = "STREET";
    private const string SERIALNUMBER = "SERIALNUMBER";
    private const string L = "L";
    private const string ST = "ST";
    private const string E = "E";
    private const string DC = "DC";
    private const string SURNAME = "SURNAME";
    private const string GIVENNAME = "GIVENNAME";
    private const string INITIALS = "INITIALS";
    private const string GENERATION = "GENERATION";
    private const string DN = "DN";
    private const string Pseudonym = "Pseudonym";
    private const string PostalCode = "PostalCode";
    private AttributeType attributeType;
    private string attributeValue;

    internal AttributeType Type
    {
        get { return attributeType; }
        set { attributeType = value; }
    }

    internal string Value
    {
        get { return attributeValue; }
        set { attributeValue = value; }
    }

    private NameComponent(AttributeType attributeType, string attributeValue)
    {
        Type = attributeType;
        Value = attributeValue;
    }

    /// <summary>
    /// Returns the first attribute of name and shortens name in place. Throws TLSClientException
    /// when no value text is collected, and NotSupportedException for an unknown key.
    /// </summary>
    internal static NameComponent Parse(ref string name)
    {
        // With no '=' this is -1, and Substring(0, -1) throws ArgumentOutOfRangeException.
        var index = name.IndexOf('=');
        var type = ParseType(name.Substring(0, index));
        // RemoveEmptyEntries drops empty pieces between doubled commas, so those commas are not
        // counted back into the value.
        var strArray = name.Substring(index + 1).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        var stringBuilder = new StringBuilder();
        // Pieces without a backslash are joined back with commas. For "CN=Alice, O=Acme" the value
        // becomes "Alice, O=Acme" and name is emptied.
        foreach (var str2 in strArray)
        {
            try
            {
                // A piece containing a backslash ends the value and is not appended.
                if (str2.Contains(@"\"))
                {
                    ParseType(name.Substring(0, name.IndexOf('=')));
                    break;
                }
                if (stringBuilder.Length > 0)
                    stringBuilder.Append(",");
                stringBuilder.Append(str2);
            }
            catch (NotSupportedException)
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.Append(",");
                stringBuilder.Append(str2);
            }
        }
        // This is reached, for example, when the first piece already holds a backslash.
        if (stringBuilder.Length == 0)
        {
            throw new TLSClientException(string.Format("Unable to parse {0} for Attribute Type {1}", name, type));
        }
        // Skips the key, '=', the value and a two-character separator. For "CN=x, E=a\b" the value
        // is "x", length is 3+1+2=6, and name becomes "E=a\b".
        var length = index + 1 + stringBuilder.Length;
        if (name.Length > length)
            length += 2;
        name = name.Substring(length);
        return new NameComponent(type, stringBuilder.ToString());
    }

    private static AttributeType ParseType(string type)
    {
        switch (type)
        {
            case C:
                return AttributeType.Country;
            case O:
                return AttributeType.Organisation;
            case OU:
                return AttributeType.OrganisationalUnit;
            case CN:
                return AttributeType.COmmonName;
            case T:
                return AttributeType.Title;
            case STREET:
                return AttributeType.Street;
            case SERIALNUMBER:
                return AttributeType.SerialNumber;
            case L:
                return AttributeType.Locality;
            case ST:
                return AttributeType.StateProvince;
            case E:
                return AttributeType.EMailAddress;
            case DC:
                return AttributeType.DomaninComponent;
            case SURNAME:
                return AttributeType.Surname;
            case GIVENNAME:
                return AttributeType.GivenName;
            case INITIALS:
                return AttributeType.Initials;
            case GENERATION:
                return AttributeType.Generation;
            case DN:
                return AttributeType.DistinguishedName;
            case Pseudonym:
                return AttributeType.Pseudonym;
            case PostalCode:
                return AttributeType.PostalCode;
            default:
                throw new NotSupportedException("Unknown Attribute Type " + type + " detected in the name.");
        }
    }
}
