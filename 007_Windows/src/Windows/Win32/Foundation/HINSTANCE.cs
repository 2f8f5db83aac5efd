/*
 * Typed wrapper for a native module instance handle, stored as nint and compared by raw value;
 * WNDCLASSEXW.hInstance and CreateWindowEx take it, and an HMODULE converts to it implicitly.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HINSTANCE : global::System.IEquatable<HINSTANCE>
{
    internal readonly nint Value;

    internal HINSTANCE(nint value) => this.Value = value;

    /// <summary>
    /// Null is the default struct, whose Value is zero, so IsNull and a comparison with Null give
    /// the same answer.
    /// </summary>
    internal static HINSTANCE Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HINSTANCE value) => value.Value;

    public static explicit operator HINSTANCE(nint value) => new(value);

    public static bool operator ==(HINSTANCE left, HINSTANCE right) => left.Value == right.Value;

    public static bool operator !=(HINSTANCE left, HINSTANCE right) => !(left == right);

    public bool Equals(HINSTANCE other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HINSTANCE other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
