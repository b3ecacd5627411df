namespace PridaRo;

// Called by the options window when the user taps their picture.
public sealed partial class MainWindow
{
    /// <summary>
    /// Opens Windows' "Your info" page, where the account name and picture the app shows come from.
    /// </summary>
    public async Task DisplayMyInfoFrame()
    {
        await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:yourinfo"));
    }
}
