namespace BrareRio.Linux.Engine.Backups;

/// <summary>
/// Carries the server's refusal as its code.
/// </summary>
public sealed class BackupRefusedException : Exception
{
    /// <summary>
    /// The code doubles as Message, so a logged Message still shows it.
    /// </summary>
    public BackupRefusedException(string code) : base(code)
    { Code = code; }

    public string Code { get; }
}
