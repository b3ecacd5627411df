/*
 * Recognizes a command-line request of the form "--shell-command <id> -- <paths...>" and turns it
 * into a validated record. Parse checks the outer syntax and looks up the id in an embedded
 * tab-separated catalog to find its arity. It then enforces the path-count rule for that arity and
 * requires every path to be absolute, normalizing each one. IsQuickExtraction lets a caller spot
 * extraction commands from the raw arguments without a full parse.
 */
using System.Reflection;
using System.Text.Json;

namespace PridaRo.Utils;

/// <summary>Structured local request passed by the Shell on the command line.</summary>
internal sealed record ShellCommandRequest(
    string CommandId,
    IReadOnlyList<string> Paths)
{
    internal const string Switch = "--shell-command";

    internal static bool IsShellCommand(string[] arguments) =>
        arguments.Length > 0 && string.Equals(arguments[0], Switch, StringComparison.Ordinal);

    internal static bool IsQuickExtraction(string[] arguments) =>
        IsShellCommand(arguments) && arguments.Length > 1 &&
        IsExtractionCommand(arguments[1]);

    internal static bool IsExtractionCommand(string commandId) => commandId is
        "extract-here" or "extract-folder" or "extract-all-to" or "extract-to" or
        "extract-all-here" or "extract-all-folders" or "extract-all-to-folders";

    internal static ShellCommandRequest Parse(string[] arguments)
    {
        // At least four arguments are required: the switch, an id, a "--" separator and one path,
        // as in "--shell-command extract-here -- C:\a.zip".
        if (!IsShellCommand(arguments) || arguments.Length < 4 ||
            arguments[2] != "--")
            throw new InvalidDataException(StringUtils.GetResString("shellCommandSyntax"));

        using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
            "PridaRo.ShellContextMenu.Commands.tsv") ?? throw new InvalidOperationException(
                StringUtils.GetResString("shellCommandCatalogMissing"));
        using var reader = new StreamReader(stream);
        string? expectedArity = null;
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(line)) continue;
            string[] fields = line.Split('\t');
            if (fields.Length != 4)
                throw new InvalidDataException(StringUtils.GetResString("shellCommandCatalogInvalid"));
            // Every row must have exactly four fields, and this is checked even after a match. If
            // an id appears on more than one row, the last matching row's arity wins.
            if (fields[0] == arguments[1]) expectedArity = fields[3];
        }
        if (expectedArity == null)
            throw new InvalidDataException(string.Format(
                StringUtils.GetResString("shellCommandUnknown"), arguments[1]));

        string[] paths = arguments.Skip(3).ToArray();
        if (paths.Length > 10_000 || ((expectedArity == "single" ||
            expectedArity is "obfuscate" or "deobfuscate") && paths.Length != 1) ||
            (expectedArity == "multiple" && paths.Length < 2))
            throw new InvalidDataException(StringUtils.GetResString("shellCommandSelectionInvalid"));

        for (int i = 0; i < paths.Length; i++)
        {
            string path = paths[i];
            if (string.IsNullOrWhiteSpace(path) || path.IndexOf('\0') >= 0 ||
                !Path.IsPathFullyQualified(path))
                throw new InvalidDataException(StringUtils.GetResString("shellCommandAbsolutePaths"));
            // The paths are already fully qualified, so GetFullPath only normalizes segments such
            // as ".." and does not resolve them against the current directory.
            paths[i] = Path.GetFullPath(path);
        }

        return new ShellCommandRequest(arguments[1], Array.AsReadOnly(paths));
    }
}
