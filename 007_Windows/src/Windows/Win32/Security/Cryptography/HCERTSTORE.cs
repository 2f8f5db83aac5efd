/*
 * Opaque pointer to a certificate store, kept as void* with no integer conversions, so a value is
 * made only through the constructor or Null.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly unsafe partial struct HCERTSTORE : global::System.IEquatable<HCERTSTORE>
{
    internal readonly void* Value;

    internal HCERTSTORE(void* value) => this.Value = value;

    internal static HCERTSTORE Null => default;

    /// <summary>
    /// Null and IsNull both mean a zero pointer; equality and the hash compare addresses only.
    /// </summary>
    internal bool IsNull => Value == default;

    public static bool operator ==(HCERTSTORE left, HCERTSTORE right) => left.Value == right.Value;

    public static bool operator !=(HCERTSTORE left, HCERTSTORE right) => !(left == right);

    public bool Equals(HCERTSTORE other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HCERTSTORE other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
