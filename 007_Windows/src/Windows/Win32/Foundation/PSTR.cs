/*
 * Pointer to a writable single-byte character string, kept as byte*; a byte* converts to it
 * implicitly, and getting the byte* back needs an explicit cast.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal unsafe readonly partial struct PSTR : global::System.IEquatable<PSTR>
{
    internal readonly byte* Value;

    internal PSTR(byte* value) => this.Value = value;

    public static explicit operator byte*(PSTR value) => value.Value;

    public static implicit operator PSTR(byte* value) => new(value);

    /// <summary>
    /// Equality and the hash use the address only, so the bytes it points to are never read.
    /// </summary>
    public bool Equals(PSTR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is PSTR other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
