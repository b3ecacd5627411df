namespace PridaRo.Utils;

/// <summary>
/// The quick-operation command line, beside ShellCommandRequest: the Explorer verbs that run in the
/// quick-operation window (extraction, obfuscation, email), and the quick add that Explorer's drop
/// handler starts when files are dropped on an archive:
/// <c>--quick-add -- "C:\full\archive.zip" "C:\full\source" ["C:\full\source2" ...]</c>.
/// </summary>
internal sealed record QuickOperationRequest(string ArchivePath, IReadOnlyList<string> SourcePaths)
{
    internal const string Switch = "--quick-add";

    internal static bool IsQuickCommand(string[] arguments) =>
        IsAddCommand(arguments) || ShellCommandRequest.IsQuickExtraction(arguments) ||
        IsObfuscationCommand(arguments) || IsEmailCommand(arguments);

    internal static bool IsAddCommand(string[] arguments) =>
        arguments.Length > 0 && string.Equals(arguments[0], Switch, StringComparison.Ordinal);

    internal static bool IsObfuscationCommand(string[] arguments) =>
        ShellCommandRequest.IsShellCommand(arguments) && arguments.Length > 1 &&
        arguments[1] is "obfuscate" or "remove-obfuscation";

    internal static bool IsEmailCommand(string[] arguments) =>
        ShellCommandRequest.IsShellCommand(arguments) && arguments.Length > 1 && arguments[1] == "email";

    /// <summary>
    /// Reads a quick add: the switch, "--", the archive, then at least one file or folder to add.
    /// Paths must be absolute (as for the Explorer verbs); whether they exist is found when they are opened.
    /// </summary>
    internal static Task<QuickOperationRequest> ReadAsync(string[] arguments)
    {
        if (!IsAddCommand(arguments) || arguments.Length < 4 || arguments[1] != "--")
            throw new InvalidDataException(StringUtils.GetResString("shellCommandSyntax"));
        string[] paths = arguments.Skip(2).ToArray();
        if (paths.Length > 10_000)
            throw new InvalidDataException(StringUtils.GetResString("shellCommandSelectionInvalid"));
        for (int i = 0; i < paths.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(paths[i]) || paths[i].IndexOf('\0') >= 0 || !Path.IsPathFullyQualified(paths[i]))
                throw new InvalidDataException(StringUtils.GetResString("shellCommandAbsolutePaths"));
            paths[i] = Path.GetFullPath(paths[i]);
        }
        return Task.FromResult(new QuickOperationRequest(paths[0], Array.AsReadOnly(paths[1..])));
    }
}
