/*
 * Typed GDI brush handle, the type of WNDCLASSEXW.hbrBackground, holding a pointer-sized value
 * whose equality compares the raw number.
 */
namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HBRUSH : global::System.IEquatable<HBRUSH>
{
    internal readonly nint Value;

    internal HBRUSH(nint value) => this.Value = value;

    /// <summary>
    /// Null is zero and can be left in hbrBackground; any other nint needs an explicit cast to
    /// become a brush.
    /// </summary>
    internal static HBRUSH Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HBRUSH value) => value.Value;

    public static explicit operator HBRUSH(nint value) => new(value);

    public static bool operator ==(HBRUSH left, HBRUSH right) => left.Value == right.Value;

    public static bool operator !=(HBRUSH left, HBRUSH right) => !(left == right);

    public bool Equals(HBRUSH other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HBRUSH other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
