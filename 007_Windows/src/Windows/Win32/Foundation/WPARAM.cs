/*
 * Unsigned pointer-sized message parameter passed to DefWindowProc, converting implicitly both
 * ways with nuint, so its value never carries a sign.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct WPARAM : global::System.IEquatable<WPARAM>
{
    /// <summary>
    /// Because it is unsigned, a negative int such as -1 must first be cast explicitly to nuint
    /// before it can become a WPARAM.
    /// </summary>
    internal readonly nuint Value;

    internal WPARAM(nuint value) => this.Value = value;

    public static implicit operator nuint(WPARAM value) => value.Value;

    public static implicit operator WPARAM(nuint value) => new(value);

    public bool Equals(WPARAM other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is WPARAM other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
