namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal readonly partial struct BOOL : global::System.IEquatable<BOOL>
{
    /// <summary>
    /// A Win32 BOOL is a 4-byte int, not a 1-byte bool.
    /// </summary>
    internal readonly int Value;

    internal BOOL(int value) => this.Value = value;

    public static implicit operator int(BOOL value) => value.Value;

    public static implicit operator BOOL(int value) => new(value);

    public bool Equals(BOOL other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is BOOL other && this.Equals(other);

    public override int GetHashCode() => this.Value.GetHashCode();

    /// <summary>
    /// True is stored as 1.
    /// </summary>
    internal BOOL(bool value) => this.Value = value ? 1 : 0;

    /// <summary>
    /// Any value other than zero counts as true, not just 1.
    /// </summary>
    public static implicit operator bool(BOOL value) => value.Value != 0;

    public static implicit operator BOOL(bool value) => new(value);
}
