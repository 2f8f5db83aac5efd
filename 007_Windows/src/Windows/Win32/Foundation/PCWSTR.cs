/*
 * Pointer to a read-only, null-terminated UTF-16 string as the Win32 W functions take it; a pinned
 * char* converts to it implicitly.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal unsafe readonly partial struct PCWSTR : global::System.IEquatable<PCWSTR>
{
    internal readonly char* Value;

    internal PCWSTR(char* value) => this.Value = value;

    public static explicit operator char*(PCWSTR value) => value.Value;

    public static implicit operator PCWSTR(char* value) => new(value);

    /// <summary>
    /// Compares addresses, not text: two pointers to equal strings at different places are unequal.
    /// </summary>
    public bool Equals(PCWSTR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is PCWSTR other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
