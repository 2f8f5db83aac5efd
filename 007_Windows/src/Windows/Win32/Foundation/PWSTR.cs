/*
 * Pointer to a writable UTF-16 string, stored as char*; a char* becomes a PWSTR implicitly, while
 * getting the char* back needs an explicit cast.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Diagnostics.DebuggerDisplay("{Value}")]
internal unsafe readonly partial struct PWSTR : global::System.IEquatable<PWSTR>
{
    internal readonly char* Value;

    internal PWSTR(char* value) => this.Value = value;

    public static explicit operator char*(PWSTR value) => value.Value;

    public static implicit operator PWSTR(char* value) => new(value);

    /// <summary>
    /// Compares pointer addresses only, never the characters, so equal text at two addresses counts
    /// as different.
    /// </summary>
    public bool Equals(PWSTR other) => this.Value == other.Value;

    public override bool Equals(object? obj) => obj is PWSTR other && this.Equals(other);

    public override int GetHashCode() => ((nint)this.Value).GetHashCode();
}
