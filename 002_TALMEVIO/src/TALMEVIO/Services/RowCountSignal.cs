namespace TALMEVIO.Services
{
    /// <summary>
    /// Named by Configs.cs and MainWindowView.cs (alias RCS); nothing in them calls a member of it.
    /// </summary>
    public static class RowCountSignal
    {
    }
}
