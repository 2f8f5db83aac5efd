/*
 * Signed pointer-sized message parameter passed to DefWindowProc; unlike the handle types it
 * converts implicitly both ways with nint, so any integer fits without a cast.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct LPARAM : global::System.IEquatable<LPARAM>
{
    /// <summary>
    /// Being signed, a value such as -1 keeps its sign when read back as nint.
    /// </summary>
    internal readonly nint Value;

    internal LPARAM(nint value) => this.Value = value;

    public static implicit operator nint(LPARAM value) => value.Value;

    public static implicit operator LPARAM(nint value) => new(value);

    public bool Equals(LPARAM other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is LPARAM other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();
}
