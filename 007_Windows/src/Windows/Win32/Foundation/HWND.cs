/*
 * Typed window handle passed to and returned from the window, menu, DPI and notification-icon
 * calls, holding a pointer-sized value compared by raw number.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HWND : global::System.IEquatable<HWND>
{
    internal readonly nint Value;

    internal HWND(nint value) => this.Value = value;

    /// <summary>
    /// Null is zero; CreateWindowEx and FindWindow return it when no window is created or found, so
    /// check IsNull before using the result.
    /// </summary>
    internal static HWND Null => default;

    internal bool IsNull => Value == default;

    public static implicit operator nint(HWND value) => value.Value;

    public static explicit operator HWND(nint value) => new(value);

    public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;

    public static bool operator !=(HWND left, HWND right) => !(left == right);

    public bool Equals(HWND other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HWND other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
