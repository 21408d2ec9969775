using System.IO;
using System.Runtime.InteropServices;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// The GUID is the standard COM IDispatch identifier, so the method order below must match its
    /// vtable exactly.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00020400-0000-0000-C000-000000000046")]
    internal interface IDispatch
    {
        /// <summary>
        /// PreserveSig returns the raw HRESULT to the caller instead of throwing on failure.
        /// </summary>
        [PreserveSig]
        int GetTypeInfoCount(out int Count);
        [PreserveSig]
        int GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid, out System.Runtime.InteropServices.ComTypes.ITypeInfo typeInfo);
        /// <summary>
        /// rgDispId must be sized to cNames, since one dispatch id is written per name.
        /// </summary>
        [PreserveSig]
        int GetIDsOfNames(ref System.Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.LPWStr)] string[] rgsNames, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);
        /// <summary>
        /// pExcepInfo points to an EXCEPINFO, passed as raw memory since Mono cannot marshal its
        /// BSTR fields.
        /// </summary>
        [PreserveSig]
        int Invoke(int dispIdMember, ref System.Guid riid, uint lcid, ushort wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, out object pVarResult, System.IntPtr pExcepInfo, out uint pArgErr);
    }

    /// <summary>
    /// Implementations give each path a key number and can write themselves as one XML entry.
    /// </summary>
    public interface INumberedPath
    {
        /// <summary>
        /// Gets the key number for this path.
        /// </summary>
        int GetNumber();
        /// <summary>
        /// Writes this specific NumberedPath to the xmlFile at the given indentLevel.
        /// </summary>
        /// <param name="writer">The open file to append to.</param>
        /// <param name="indentLevel">How far to indent this entry.</param>
        void ToXmlfile(StreamWriter writer, int indentLevel);
    }

    /// <summary>
    /// Codes count down from -799999 and stay negative, apart from the positioner error range.
    /// </summary>
    enum QcQiaInterfaceErrorCode
    {
        // Several commands can return this error code.
        UnhandledException = -799999,
        EvalAndLogResultsDelegateNotProvided = -799998,
        XttFileNotFound = -799997,
        InvalidXttFile = -799996,
    }
}
