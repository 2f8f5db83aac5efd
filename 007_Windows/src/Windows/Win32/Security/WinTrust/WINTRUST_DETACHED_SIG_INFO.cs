/*
 * Wraps a detached-signature subject. dwUnionChoice chooses between the file-handle form and the
 * in-memory blob form, and the union holds a pointer to whichever was chosen. WINTRUST_DATA
 * reaches this struct through its pDetachedSig member.
 */
using System.Runtime.InteropServices;

namespace Windows.Win32.Security.WinTrust;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_DETACHED_SIG_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_INFO.dwUnionChoice"]/*' />
    public uint dwUnionChoice;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_INFO.Anonymous"]/*' />
    public _Anonymous_e__Union Anonymous;

    /// <summary>
    /// Both pointers share offset 0, so only the one matching dwUnionChoice is meaningful. Since
    /// dwUnionChoice is a plain uint rather than an enum, none of its values are checked by type.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    internal unsafe struct _Anonymous_e__Union
    {
        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_INFO.Anonymous.pDetachedSigHandles"]/*' />
        [FieldOffset(0)]
        public WINTRUST_DETACHED_SIG_FILE_HANDLES* pDetachedSigHandles;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_INFO.Anonymous.pDetachedSigBlobs"]/*' />
        [FieldOffset(0)]
        public WINTRUST_DETACHED_SIG_BLOBS* pDetachedSigBlobs;
    }
}
