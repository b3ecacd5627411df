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
        // The code without comments and char literals, so only code and strings are scanned.
        string[] texts = Sources(program, "*.cs").Select(f => Regex.Replace(File.ReadAllText(f),
            @"(""(?:[^""\\\n]|\\.)*"")|'(?:[^'\\\n]|\\.)+'|//[^\n]*|/\*.*?\*/", m => m.Groups[1].Value, RegexOptions.Singleline)).ToArray();
        // A wrapper hands one of its parameters to GetResString or to another wrapper (R, RF,
        // ShowInfoBarNotification ...): its arguments in those places are keys too.
        var keyArgs = new Dictionary<string, HashSet<int>> { ["GetResString"] = [0] };
        for (int known = 0; known != keyArgs.Values.Sum(k => k.Count);)
        {
            known = keyArgs.Values.Sum(k => k.Count);
            foreach (string text in texts)
                foreach (Match decl in Regex.Matches(text, @"\b(\w+)\s*\(([^()]*)\)\s*(=>|\{)"))
                {
                    string[] parameters = decl.Groups[2].Value.Split(',')
                        .Select(p => Regex.Match(p, @"^\s*(?:\w+\s+)*[\w.<>\[\]?]+\s+(\w+)\s*(?:=.*)?$").Groups[1].Value).ToArray();
                    if (parameters.Contains("")) continue;
                    int start = decl.Index + decl.Length - 1;
                    string body = text[start..(decl.Groups[3].Value == "=>" ? text.IndexOf(';', start) : Args(text, start).End)];
                    foreach (Match call in Regex.Matches(body, @"\b(\w+)\("))
                    {
                        if (!keyArgs.TryGetValue(call.Groups[1].Value, out var keys)) continue;
                        var args = Args(body, call.Index + call.Length - 1).Items;
                        foreach (int at in keys.Where(i => i < args.Count).Select(i => Array.IndexOf(parameters, args[i].Trim())).Where(at => at >= 0))
                            (keyArgs.TryGetValue(decl.Groups[1].Value, out var own) ? own : keyArgs[decl.Groups[1].Value] = []).Add(at);
                    }
                }
        }
        foreach (string text in texts)
        {
            foreach (Match call in Regex.Matches(text, @"\b(\w+)\("))
            {
                if (!keyArgs.TryGetValue(call.Groups[1].Value, out var keys)) continue;
                // The literals of each key argument (a ternary gives two).
                var args = Args(text, call.Index + call.Length - 1).Items;
                foreach (int i in keys.Where(i => i < args.Count))
                    foreach (Match literal in Regex.Matches(args[i], "\"([A-Za-z_][A-Za-z0-9_/]*)\""))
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

    // The arguments of the bracket at open, split at its top-level commas, and where it closes.
    private static (List<string> Items, int End) Args(string text, int open)
    {
        var items = new List<string>();
        int depth = 0, start = open + 1, end = open;
        for (bool inString = false; end < text.Length; end++)
        {
            char c = text[end];
            if (inString && c == '\\') end++;
            else if (c == '"') inString = !inString;
            else if (inString) continue;
            else if (c is '(' or '[' or '{') depth++;
            else if (c is ')' or ']' or '}' && --depth == 0) break;
            else if (c == ',' && depth == 1) { items.Add(text[start..end]); start = end + 1; }
        }
        items.Add(text[start..Math.Min(end, text.Length)]);
        return (items, Math.Min(end, text.Length));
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
