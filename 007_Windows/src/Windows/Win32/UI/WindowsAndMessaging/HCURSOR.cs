/*
 * Typed cursor handle, the type of WNDCLASSEXW.hCursor, stored as nint and compared by raw value.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HCURSOR : global::System.IEquatable<HCURSOR>
{
    internal readonly nint Value;

    internal HCURSOR(nint value) => this.Value = value;

    /// <summary>
    /// Null is the zero default; a plain nint becomes an HCURSOR only through an explicit cast,
    /// while the reverse conversion is implicit.
    /// </summary>
    internal static HCURSOR Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HCURSOR value) => value.Value;

    public static explicit operator HCURSOR(nint value) => new(value);

    public static bool operator ==(HCURSOR left, HCURSOR right) => left.Value == right.Value;

    public static bool operator !=(HCURSOR left, HCURSOR right) => !(left == right);

    public bool Equals(HCURSOR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HCURSOR other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
