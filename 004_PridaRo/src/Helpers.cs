namespace PridaRo;

/// <summary>
/// State shared across the program's pages: the files the archive page gathers for a copy into
/// another archive (CorePage.MultiOpenCopy).
/// </summary>
internal sealed class Helpers
{
    public static Helpers mSingleton { get; } = new();

    public List<string> mImportList { get; } = new();
}
