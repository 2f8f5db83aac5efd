/*
 * Wraps a pointer-sized native handle in its own type, so it can't be mixed up with plain integers
 * or other handle kinds; LoadImage returns one.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HANDLE : global::System.IEquatable<HANDLE>
{
    internal readonly nint Value;

    internal HANDLE(nint value) => this.Value = value;

    internal static HANDLE Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HANDLE value) => value.Value;

    /// <summary>
    /// Only an explicit cast turns an nint into a HANDLE, while reading one back as nint is
    /// implicit; IsNull is true only for zero.
    /// </summary>
    public static explicit operator HANDLE(nint value) => new(value);

    public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

    public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

    public bool Equals(HANDLE other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HANDLE other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
