/*
 * Exception whose message is the given code, which is also exposed as Code.
 */
namespace BrareRio.Linux.Engine;

internal sealed class DeferredException(string code) : Exception(code)
{
    public string Code { get; } = code;
}
