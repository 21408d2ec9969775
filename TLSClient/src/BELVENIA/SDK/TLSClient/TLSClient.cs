using System.Security;
using Seltalin.FieldApps.PKCS11;
using Seltalin.FieldApps.TokenUpdateHandler;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace BELVENIA.SDK.TLSClient
{
	/// <summary>
	/// Values are 16-bit codes read from a binding response, so any new member must fit in a ushort
	/// and match the server's numbering. The gaps (0x0004, 0x0007 to 0x000b, 0x000e to 0x003f) are
	/// left unassigned, so casting an unlisted code yields an unnamed value rather than an error.
	/// </summary>
	public enum BindingResponseStatus : ushort
	{
		/// <summary>
		/// Operation successful
		/// </summary>
		NORMAL = 0x0000,

		/// <summary>
		/// The requesting entity attempted to use protocol options which the remote server didn't recognize
		/// </summary>
		PROTOCOL_NOT_SUPPORTED = 0x0001,

		/// <summary>
		/// The requesting entity attempted to use a protocol version which the remote server
		/// doesn't support, so a protocol version negotiation is needed
		/// </summary>
		PROTOCOL_VERSION_MISMATCH = 0x0002,

		/// <summary>
		/// The requesting entity attempted to send a malformed or unrecognized message.
		/// This error code should only be used in response to UPDATE messages that are not
		/// Token Messages.
		/// </summary>
		FORMAT_ERROR = 0x0003,

		/// <summary>
		/// The server encountered an internal error while trying to process the
		/// requesting entity’s operation, but the error was not due to the requesting
		/// entity’s usage of the protocol.
		/// </summary>
		INTERNAL_ERROR = 0x0005,

		/// <summary>
		/// The client attempted to send an unrecognized message.
		/// This code is not returned in response to Token Messages.
		/// </summary>
		UNDEFINED_MSG_TYPE = 0x0006,

		/// <summary>
		/// server detected an invalid serial number specified in the update request
		/// </summary>
		INVALID_SERIAL_NUMBER = 0x000c,

		/// <summary>
		/// The server encountered an error when retrieving data requested by the client
		/// (example: error occurred during Certificate Server retrieval)
		/// </summary>
		DATA_REQUEST_FAILED = 0x000d,

		/// <summary>
		/// Server couldn't authenticate the client
		/// </summary>
		AUTH_ERROR = 0x0040,

		/// <summary>
		/// Client couldn't bind with the server, this means that provided administration certificate not valid
		/// </summary>
		BINDING_FAILURE = 0x0041,

		/// <summary>
		/// Key id that was inserted into HPSM and action definition file don't match
		/// </summary>
		FINGERPRINT_FAILURE = 0x0042,

		/// <summary>
		/// there was a timeout
		/// </summary>
		APPLICATION_SERVER_TIMEOUT = 0x0043,

		// The names TNLToken gives these codes.
		Succeeded = NORMAL,
		Failed = BINDING_FAILURE
	}

	/// <summary>
	/// Members take implicit values 0 to 3 in declaration order, so reordering or inserting changes
	/// any stored or compared numeric state. A session moves forward only: New, Initialized,
	/// Connected, Closed. A closed session is not reopened; a new one is created for another
	/// attempt.
	/// </summary>
	public enum TokenState
	{
		/// <summary>
		/// Newly created token session, it is not initialized yet
		/// </summary>
		New,
		/// <summary>
		/// Token session is initialized (always call Initialize() after creation)
		/// </summary>
		Initialized,
		/// <summary>
		/// Token session is started and connected (after SendClientHello() call)
		/// </summary>
		Connected,
		/// <summary>
		/// Token session is closed (no connection, should recreate token session for new connection attempt)
		/// </summary>
		Closed,

		// The names Token and TNLToken give these states.
		Uninitialized = New,
		Logged = Initialized,
		Open = Connected
	}
}
