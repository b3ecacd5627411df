namespace PridaRo;

/// <summary>
/// Kinds of message the archive page shows through CorePage.ShowMessage: the first three are
/// dlgMessage's severities (info, warning, error icon and sound); confirm asks Yes/No.
/// </summary>
public static class UtilsCommon
{
    public enum MsgType
    {
        info = 1,
        warn = 2,
        err = 3,
        confirm = 4
    }
}
