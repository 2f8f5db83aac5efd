/*
 * Typed wrapper for a loaded module's handle, as returned by GetModuleHandle, holding the raw nint
 * with value-based equality and a zero Null.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HMODULE : global::System.IEquatable<HMODULE>
{
    internal readonly nint Value;

    internal HMODULE(nint value) => this.Value = value;

    internal static HMODULE Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HMODULE value) => value.Value;

    public static explicit operator HMODULE(nint value) => new(value);

    public static bool operator ==(HMODULE left, HMODULE right) => left.Value == right.Value;

    public static bool operator !=(HMODULE left, HMODULE right) => !(left == right);

    public bool Equals(HMODULE other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HMODULE other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();

    /// <summary>
    /// Lets the module handle from GetModuleHandle go straight into WNDCLASSEXW.hInstance or the
    /// HINSTANCE parameter of CreateWindowEx, carrying the same nint value unchanged.
    /// </summary>
    public static implicit operator HINSTANCE(HMODULE value) => new(value.Value);
}
