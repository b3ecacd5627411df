// Stand-in for the breadcrumb bar's data types (BetterBreadcrumbBar.Control, not served): a path node, the
// provider that lists a node's children and suggests paths, the event arguments and the context menu item.
namespace BetterBreadcrumbBar.Control;

/// <summary>One level of a path shown as a breadcrumb segment.</summary>
public class PathNode
{
    public string Name { get; set; } = string.Empty;
    public string FullPath { get; set; } = string.Empty;
    public bool IsRoot { get; set; }

    /// <summary>Children known in advance; when empty the bar asks its <see cref="IPathProvider"/>.</summary>
    public List<PathNode> Children { get; } = new();

    public override string ToString() => Name;
}

/// <summary>Supplies the children shown in a segment's flyout and the suggestions shown while editing.</summary>
public interface IPathProvider
{
    Task<IEnumerable<PathNode>> GetChildrenAsync(PathNode node, CancellationToken cancellationToken);

    Task<IEnumerable<string>> GetSuggestionsAsync(string partialPath, CancellationToken cancellationToken);
}

public class PathNodeEventArgs : EventArgs
{
    public PathNodeEventArgs(PathNode node) => Node = node;

    public PathNode Node { get; }
}

public class PathSubmittedEventArgs : EventArgs
{
    public PathSubmittedEventArgs(string path) => Path = path;

    /// <summary>The path typed in the edit box.</summary>
    public string Path { get; }
}

/// <summary>An entry XAML adds to the bar's context menu.</summary>
public class BreadcrumbContextMenuItem
{
    public string Text { get; set; } = string.Empty;
    public object? Tag { get; set; }
    public bool HasSeparatorBefore { get; set; }
    public bool IsEnabled { get; set; } = true;
}
