/*
 * Typed menu handle returned by CreatePopupMenu and passed to AppendMenu, DestroyMenu and
 * TrackPopupMenuEx, compared by its raw pointer-sized value.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HMENU : global::System.IEquatable<HMENU>
{
    internal readonly nint Value;

    internal HMENU(nint value) => this.Value = value;

    internal static HMENU Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HMENU value) => value.Value;

    /// <summary>
    /// The SafeHandle overloads rebuild an HMENU from DangerousGetHandle through this explicit
    /// cast; a zero value equals Null.
    /// </summary>
    public static explicit operator HMENU(nint value) => new(value);

    public static bool operator ==(HMENU left, HMENU right) => left.Value == right.Value;

    public static bool operator !=(HMENU left, HMENU right) => !(left == right);

    public bool Equals(HMENU other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HMENU other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
