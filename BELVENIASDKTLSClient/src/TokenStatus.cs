/*
 * Defines the integer status codes that token, cryptographic and TLS operations report. The codes
 * are grouped into numeric ranges, with 0 meaning success. The later members are aliases that
 * reuse existing values, so several names compare equal.
 */
namespace BELVENIA.SDK.TLSClient
{
	public enum TokenStatus
	{
		Success = 0,
		/// <summary>
		/// Among the named codes, this is the only negative value, and several generic error
		/// aliases below map onto it.
		/// </summary>
		TokenInternalError = -1,
		TokenNotInitialized = 1,
		TokenAlreadyInitialized = 2,
		TokenOpenFailed = 3,
		TokenMultipleFound = 4,
		TokenNotPresent = 5,
		TokenIdMismatch = 6,
		TokenKeyNotFound = 7,
		TokenCertNotFound = 8,
		TokenClientCertVerifyFailed = 9,

		/// <summary>
		/// Values 20 to 26 cover signing, decryption and data-block handling.
		/// </summary>
		TokenSignatureError = 20,
		TokenDecryptFailed = 21,
		TokenExponentTooLarge = 22,
		TokenBlockWrongSize = 23,
		TokenGeneratingDataBlockFailed = 24,
		TokenTooManyDatablocks = 25,
		TokenWrongDatablockType = 26,

		/// <summary>
		/// Values 30 to 36 are TLS socket, timeout and server-certificate failures.
		/// </summary>
		TLSSocketNotOpen = 30,
		TLSServerRefusedConnection = 31,
		TLSCommunicationFailed = 32,
		TLServerCertNotProvided = 33,
		TLSServerCertChainVerifyFailed = 34,
		TLSTimeout = 35,
		TLSSocketConfigurationFailed = 36,
	
		InvalidVersion = 40,
		InvalidMessageFormat = 41,
		InvalidUserId = 42,

		DeviceCertUpdateFailed = 50,
		DeviceCertIsNotExpired = 51,
		/// <summary>
		/// This code sits in the 50 range although it describes socket state, and
		/// ConnectionErrorLocal aliases it.
		/// </summary>
		TLSSocketAlreadyConnectedToServer = 52,

		SDKConfigurationError = 98,
		UnauthorizedFunctionCall = 99,
		ArgumentError = 100,
		TNLError = 200,

		// The same codes as Token.cs (PascalCase) and TNLToken.cs (UPPER_CASE) name them.
		SUCCESS = Success,
		InternalError = TokenInternalError,
		GeneralError = TokenInternalError,
		EXCEPTION = TokenInternalError,
		MemoryError = TokenNotInitialized,
		AUTHENTICATION_ERROR = TokenNotInitialized,
		InvalidState = TokenAlreadyInitialized,
		ALREADY_INITIALIZED = TokenAlreadyInitialized,
		FILE_NOT_FOUND = TokenCertNotFound,
		InvalidCertificateFallback = TokenClientCertVerifyFailed,
		SIGNATURE_NOT_VALID = TokenSignatureError,
		TokenNotAttachedException = TLSSocketNotOpen,
		NoDataReceived = TLSCommunicationFailed,
		UNSUPPORTED_VERSION = InvalidVersion,
		RESPONSE_NOT_VALID = InvalidMessageFormat,
		ApplicationException = DeviceCertUpdateFailed,
		ApplicationError = DeviceCertUpdateFailed,
		ConnectionErrorLocal = TLSSocketAlreadyConnectedToServer,
		ArgumentException = ArgumentError,
		INPUT_ERROR = ArgumentError,
	}
}
