/*
 * Typed icon handle used by DestroyIcon, NOTIFYICONDATAW and WNDCLASSEXW, holding a pointer-sized
 * value compared by raw number.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HICON : global::System.IEquatable<HICON>
{
    internal readonly nint Value;

    internal HICON(nint value) => this.Value = value;

    internal static HICON Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HICON value) => value.Value;

    /// <summary>
    /// LoadImage returns a HANDLE, so an icon is obtained as (HICON)(nint)handle: the implicit step
    /// to nint, then this explicit cast.
    /// </summary>
    public static explicit operator HICON(nint value) => new(value);

    public static bool operator ==(HICON left, HICON right) => left.Value == right.Value;

    public static bool operator !=(HICON left, HICON right) => !(left == right);

    public bool Equals(HICON other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HICON other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
