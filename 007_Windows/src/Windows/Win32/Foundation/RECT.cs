/*
 * Rectangle given by its edges; width is right minus left, e.g. 30 - 10 gives 20.
 */
namespace Windows.Win32.Foundation;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal partial struct RECT
{
    public int left;

    public int top;

    public int right;

    public int bottom;
}
