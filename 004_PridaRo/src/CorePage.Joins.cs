using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo;

// Members the page's pieces call and no piece declares, written from their callers.
public sealed partial class CorePage
{
    /// <summary>The password answered for ZIP entry encryption, reused for the next entries.</summary>
    private string _obfuscatePWD;

    private void SaveObfuscatePassword(string password) => _obfuscatePWD = password;
}
