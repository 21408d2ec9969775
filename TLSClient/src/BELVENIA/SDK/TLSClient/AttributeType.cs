/*
 * Numbers the kinds of name attributes from 1 to 18 and gives some kinds a second name, which
 * shares its kind's number so both compare equal.
 */
namespace BELVENIA.SDK.TLSClient
{
	internal enum AttributeType : int
	{
		Country = 1,
		Organization = 2,
		OrganizationalUnit = 3,
		DistinguishedNameQualifier = 4,
		StateOrProvinceName = 5,
		CommonName = 6,
		SerialNumber = 7,
		Locality = 8,
		Title = 9,
		Surname = 10,
		GivenName = 11,
		Initials = 12,
		Pseudonym = 13,
		GenerationQualifier = 14,
		DomainComponent = 15,
		Email = 16,
		Street = 17,
		PostalCode = 18,

		// The names NameComponent gives these kinds.
		Organisation = Organization,
		/// <summary>
		/// Since an alias holds its kind's value, ToString on such a value may print either name.
		/// </summary>
		OrganisationalUnit = OrganizationalUnit,
		COmmonName = CommonName,
		StateProvince = StateOrProvinceName,
		EMailAddress = Email,
		DomaninComponent = DomainComponent,
		Generation = GenerationQualifier,
		DistinguishedName = DistinguishedNameQualifier
	}
}
