/*
 * Signed pointer-sized result of DefWindowProc, converting implicitly to and from nint, so a
 * window procedure can return a plain number such as 0.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct LRESULT : global::System.IEquatable<LRESULT>
{
    internal readonly nint Value;

    internal LRESULT(nint value) => this.Value = value;

    public static implicit operator nint(LRESULT value) => value.Value;

    public static implicit operator LRESULT(nint value) => new(value);

    /// <summary>
    /// Equality and hashing use the raw value only, so two results holding 0 are equal.
    /// </summary>
    public bool Equals(LRESULT other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is LRESULT other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
