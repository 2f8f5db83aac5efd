/*
 * Holds a 32-bit status code returned by DwmSetWindowAttribute and Shell_NotifyIconGetRect, and
 * converts both ways with int without a cast.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct HRESULT : global::System.IEquatable<HRESULT>
{
    internal readonly int Value;

    internal HRESULT(int value) => this.Value = value;

    public static implicit operator int(HRESULT value) => value.Value;

    public static implicit operator HRESULT(int value) => new(value);

    public bool Equals(HRESULT other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is HRESULT other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();

    /// <summary>
    /// Success is decided by sign alone: 0 and 1 both succeed, while any value with the top bit set
    /// is negative and fails.
    /// </summary>
    internal bool Succeeded => this.Value >= 0;

    internal bool Failed => this.Value < 0;
}
