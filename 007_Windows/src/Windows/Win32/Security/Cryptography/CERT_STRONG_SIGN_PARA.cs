/*
 * Parameter block for strong-signature checking. cbSize holds a byte count, dwInfoChoice selects
 * which union member is meaningful, and the union holds that single pointer.
 */
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Fields are laid out in declaration order, so they match the native struct only while their order
/// and types stay as declared.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CERT_STRONG_SIGN_PARA
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.cbSize"]/*' />
    public uint cbSize;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.dwInfoChoice"]/*' />
    public uint dwInfoChoice;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.Anonymous"]/*' />
    public _Anonymous_e__Union Anonymous;

    /// <summary>
    /// All three members sit at offset 0 and share one pointer-sized slot, so writing one
    /// overwrites the others and only the member matching dwInfoChoice should be read.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    internal unsafe struct _Anonymous_e__Union
    {
        /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.Anonymous.pvInfo"]/*' />
        [FieldOffset(0)]
        public void* pvInfo;

        /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.Anonymous.pSerializedInfo"]/*' />
        [FieldOffset(0)]
        public CERT_STRONG_SIGN_SERIALIZED_INFO* pSerializedInfo;

        /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_PARA.Anonymous.pszOID"]/*' />
        [FieldOffset(0)]
        public PSTR pszOID;
    }
}
