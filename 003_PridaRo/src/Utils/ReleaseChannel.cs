/*
 * Holds release constants and guards for this build, plus a one-time consent prompt.
 * ReleaseChannel's guards throw when the current process cannot handle SQX archives or when a
 * feature is switched off. AlphaPreviewConsent builds a native task dialog with two custom
 * buttons. It remembers for the rest of the process that the user chose to continue.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

/// <summary>
/// Central release-specific policy used by both the WinUI shell and the MSIX packaging scripts.
/// </summary>
public static class ReleaseChannel
{
    public const bool IsAlpha = true;
    public const string ProductName = "ElmeNex X Alpha";
    public const string InstanceSuffix = ".Alpha";
    /// <summary>
    /// Built at compile time from ProductName, so changing the product name moves this registry key
    /// too.
    /// </summary>
    public const string ContextMenuRegistryPath = @"Software\" + ProductName + @"\ContextMenu";

    /// <summary>
    /// False only when the process itself runs as Arm64. An x86 or x64 process counts as supported
    /// whatever the host.
    /// </summary>
    public static bool SupportsSqx => RuntimeInformation.ProcessArchitecture != Architecture.Arm64;

    public static void RequireSqxSupport()
    {
        if (!SupportsSqx)
        {
            // The message language follows the UI culture: Italian when its two-letter code is it,
            // English otherwise.
            throw new PlatformNotSupportedException(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "it"
                ? "Il formato SQX non è supportato dalla versione ARM64 di ElmeNex X."
                : "The SQX format is not supported by the ARM64 version of ElmeNex X.");
        }
    }

    public static void RequireArchiveSupport(string path)
    {
        // The extension check ignores case, so a.SQX is gated too. Paths with any other extension,
        // or none, pass without a check.
        if (string.Equals(Path.GetExtension(path), ".sqx", StringComparison.OrdinalIgnoreCase))
            RequireSqxSupport();
    }

    public static void RequireFinalFeature()
    {
        // Throws on every call, so calling it blocks a code path outright.
        throw new NotSupportedException("This feature is unavailable in Alpha Preview.");
    }
}

internal static class AlphaPreviewConsent
{
    private static bool accepted;

    public static bool Confirm()
    {
        // Only an accepted answer is cached. A decline or a failed dialog returns false, and the
        // next call shows the dialog again.
        if (accepted) return true;

        int size = Marshal.SizeOf<Button>();
        // Two Button structs are laid out back to back in one unmanaged block, the array form that
        // Config.Buttons points to.
        IntPtr buttons = Marshal.AllocHGlobal(size * 2);
        var cancel = new Button { Id = 100, Text = StringUtils.GetResString("alphaPreviewContinue") };
        var exit = new Button { Id = 101, Text = StringUtils.GetResString("alphaPreviewExit") };
        try
        {
            Marshal.StructureToPtr(cancel, buttons, false);
            Marshal.StructureToPtr(exit, IntPtr.Add(buttons, size), false);
            var config = new Config
            {
                Size = (uint)Marshal.SizeOf<Config>(),
                Parent = IntPtr.Zero,
                Flags = 0x00000008,
                CommonButtons = 0,
                Title = ReleaseChannel.ProductName,
                Instruction = "ALPHA PREVIEW",
                Content = StringUtils.GetResString("alphaPreviewWarning"),
                ButtonCount = 2,
                Buttons = buttons,
                DefaultButton = 101,
                Width = 340
            };
            // A negative HRESULT counts as refusal. Otherwise pressed holds the Id of the chosen
            // button, and only Id 100, the one labelled by alphaPreviewContinue, accepts.
            // DefaultButton 101 makes the exit button the default.
            accepted = TaskDialogIndirect(ref config, out int pressed, out _, out _) >= 0 && pressed == 100;
            return accepted;
        }
        finally
        {
            // DestroyStructure frees the unmanaged string that StructureToPtr allocated for each
            // Text, before the block itself is freed.
            Marshal.DestroyStructure<Button>(buttons);
            Marshal.DestroyStructure<Button>(IntPtr.Add(buttons, size));
            Marshal.FreeHGlobal(buttons);
        }
    }

    /// <summary>
    /// Pack 1 with Unicode strings gives the packed sequential layout the native dialog reads, so
    /// field order and types must stay as declared.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct Button
    {
        public int Id;
        [MarshalAs(UnmanagedType.LPWStr)] public string Text;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    private struct Config
    {
        public uint Size;
        public IntPtr Parent;
        public IntPtr Instance;
        public uint Flags;
        public uint CommonButtons;
        [MarshalAs(UnmanagedType.LPWStr)] public string Title;
        public IntPtr Icon;
        [MarshalAs(UnmanagedType.LPWStr)] public string Instruction;
        [MarshalAs(UnmanagedType.LPWStr)] public string Content;
        public uint ButtonCount;
        public IntPtr Buttons;
        public int DefaultButton;
        public uint RadioCount;
        public IntPtr Radios;
        public int DefaultRadio;
        [MarshalAs(UnmanagedType.LPWStr)] public string Verification;
        [MarshalAs(UnmanagedType.LPWStr)] public string Expanded;
        [MarshalAs(UnmanagedType.LPWStr)] public string ExpandedControl;
        [MarshalAs(UnmanagedType.LPWStr)] public string CollapsedControl;
        public IntPtr FooterIcon;
        [MarshalAs(UnmanagedType.LPWStr)] public string Footer;
        public IntPtr Callback;
        public IntPtr CallbackData;
        public uint Width;
    }

    [DllImport("comctl32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern int TaskDialogIndirect(
        ref Config pTaskConfig,
        out int pnButton,
        out int pnRadioButton,
        [MarshalAs(UnmanagedType.Bool)] out bool pVerificationFlagChecked);
}
