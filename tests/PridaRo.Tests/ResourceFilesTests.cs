using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PridaRo.Tests;

// Reads the programs' source: every resource key the code reads must stand in the program's
// Strings/en-US/Resources.resw, and every art file (image, icon, animation) it names must exist.
public class ResourceFilesTests
{
    private static readonly string Root = FindRoot();

    private static string FindRoot()
    {
        string? dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "PridaRo.sln")))
            dir = Path.GetDirectoryName(dir);
        return dir ?? throw new DirectoryNotFoundException("PridaRo.sln not found above the test folder");
    }

    private static IEnumerable<string> Sources(string program, string pattern) =>
        Directory.EnumerateFiles(Path.Combine(Root, program, "src"), pattern, SearchOption.AllDirectories);

    [Theory]
    [InlineData("003_PridaRo")]
    [InlineData("004_PridaRo")]
    public void Every_key_the_code_reads_is_in_the_resw(string program)
    {
        var names = XDocument.Load(Path.Combine(Root, program, "Strings", "en-US", "Resources.resw"))
            .Root!.Elements("data").Select(d => (string)d.Attribute("name")!).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var missing = new SortedSet<string>();
        foreach (string file in Sources(program, "*.cs"))
        {
            string text = File.ReadAllText(file);
            foreach (Match call in Regex.Matches(text, @"\b(?:GetResString|R)\("))
            {
                // The call's own arguments: up to the parenthesis that closes it.
                int depth = 0, end = call.Index + call.Length - 1;
                for (bool inString = false; end < text.Length; end++)
                {
                    char c = text[end];
                    if (c == '"' && text[end - 1] != '\\') inString = !inString;
                    else if (!inString && c == '(') depth++;
                    else if (!inString && c == ')' && --depth == 0) break;
                }
                string args = text[call.Index..Math.Min(end, text.Length)];
                foreach (Match literal in Regex.Matches(args, "\"([A-Za-z_][A-Za-z0-9_/]*)\""))
                {
                    if (!names.Contains(literal.Groups[1].Value.Replace('/', '.')))
                        missing.Add(literal.Groups[1].Value);
                }
            }
        }
        foreach (string file in Sources(program, "*.xaml"))
        {
            foreach (Match uid in Regex.Matches(File.ReadAllText(file), "x:Uid=\"([^\"]+)\""))
            {
                if (!names.Any(n => n.StartsWith(uid.Groups[1].Value + ".", StringComparison.OrdinalIgnoreCase)))
                    missing.Add(uid.Groups[1].Value);
            }
        }
        Assert.Empty(missing);
    }

    [Theory]
    [InlineData("002_TALMEVIO")]
    [InlineData("003_PridaRo")]
    [InlineData("004_PridaRo")]
    public void Every_asset_path_the_code_names_exists(string program)
    {
        var missing = new SortedSet<string>();
        foreach (string file in Sources(program, "*.cs").Concat(Sources(program, "*.xaml")))
        {
            string text = File.ReadAllText(file);
            var paths = Regex.Matches(text, @"(?:ms-appx:///|""/?)(Assets/[A-Za-z0-9_./-]+\.(?:png|ico|svg|jpg|gif|json))").Select(m => m.Groups[1].Value)
                .Concat(Regex.Matches(text, @"Combine\(\s*AppContext\.BaseDirectory\s*((?:,\s*""[^""]+""\s*)+)\)")
                    .Select(m => string.Join('/', Regex.Matches(m.Groups[1].Value, "\"([^\"]+)\"").Select(l => l.Groups[1].Value)))
                    .Where(p => Regex.IsMatch(p, @"\.(png|ico|svg|jpg|gif)$")));
            foreach (string path in paths)
            {
                if (!File.Exists(Path.Combine(Root, program, path)))
                    missing.Add(path);
            }
        }
        Assert.Empty(missing);
    }
}
