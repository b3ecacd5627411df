/*
 * Shows a native task dialog with Continue and Exit buttons and remembers acceptance in a static
 * flag for the life of the process. The button array is built in unmanaged memory, passed to
 * TaskDialogIndirect through Config, and released afterwards.
 */
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

/// <summary>
/// Presents a one-time legal warning before alpha functionality becomes available.
/// </summary>
internal static class AlphaPreviewConsent
{
    /// <summary>
    /// Set only on acceptance. A declined or failed dialog leaves it false, so the next Confirm
    /// call shows the dialog again.
    /// </summary>
    private static bool accepted;

    /// <summary>
    /// Requires explicit acceptance of the alpha disclaimer.
    /// </summary>
    public static bool Confirm()
    {
        if (accepted)
        {
            return true;
        }

        // The unmanaged block holds two Button structs back to back; the second starts at offset
        // SizeOf<Button>().
        nint buttons = Marshal.AllocHGlobal(Marshal.SizeOf<Button>() * 2);
        Button continueButton = new() { Id = 100, Text = StringUtils.GetResString("alphaPreviewContinue") };
        Button exitButton = new() { Id = 101, Text = StringUtils.GetResString("alphaPreviewExit") };
        try
        {
            // StructureToPtr allocates native copies of the Text strings. The DestroyStructure
            // calls in the finally block release those copies before the block itself is freed.
            Marshal.StructureToPtr(continueButton, buttons, false);
            Marshal.StructureToPtr(exitButton, IntPtr.Add(buttons, Marshal.SizeOf<Button>()), false);
            // DefaultButton 101 makes Exit the preselected choice. AllowCancel lets the user close
            // the dialog with Esc or the close box, which returns an id other than 100 and so
            // counts as declining.
            Config config = new()
            {
                Size = (uint)Marshal.SizeOf<Config>(),
                Flags = Config.AllowCancel,
                Title = "ElmeNex X Alpha",
                Instruction = "ALPHA PREVIEW",
                Content = StringUtils.GetResString("alphaPreviewWarning"),
                ButtonCount = 2,
                Buttons = buttons,
                DefaultButton = 101,
                Width = 340
            };
            // A negative HRESULT, meaning the dialog could not be shown, is treated as refusal, as
            // is any button other than 100.
            accepted = TaskDialogIndirect(ref config, out int clickedButton, out _, out _) >= 0 &&
                       clickedButton == 100;
            return accepted;
        }
        finally
        {
            Marshal.DestroyStructure<Button>(buttons);
            Marshal.DestroyStructure<Button>(IntPtr.Add(buttons, Marshal.SizeOf<Button>()));
            Marshal.FreeHGlobal(buttons);
        }
    }

    [DllImport("comctl32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int TaskDialogIndirect(
        ref Config config,
        out int button,
        out int radio,
        [MarshalAs(UnmanagedType.Bool)] out bool verified);

    /// <summary>
    /// Fields are marshaled in declaration order with no padding, and Size reports the marshaled
    /// length so the native side can read the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    private struct Config
    {
        public const uint AllowCancel = 0x0008;
        public uint Size;
        public nint Parent;
        public nint Instance;
        public uint Flags;
        public uint CommonButtons;
        [MarshalAs(UnmanagedType.LPWStr)] public string Title;
        public nint Icon;
        [MarshalAs(UnmanagedType.LPWStr)] public string Instruction;
        [MarshalAs(UnmanagedType.LPWStr)] public string Content;
        public uint ButtonCount;
        public nint Buttons;
        public int DefaultButton;
        public uint RadioCount;
        public nint Radios;
        public int DefaultRadio;
        [MarshalAs(UnmanagedType.LPWStr)] public string Verification;
        [MarshalAs(UnmanagedType.LPWStr)] public string Expanded;
        [MarshalAs(UnmanagedType.LPWStr)] public string ExpandedControl;
        [MarshalAs(UnmanagedType.LPWStr)] public string CollapsedControl;
        public nint FooterIcon;
        [MarshalAs(UnmanagedType.LPWStr)] public string Footer;
        public nint Callback;
        public nint CallbackData;
        public uint Width;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
    private struct Button
    {
        public int Id;
        [MarshalAs(UnmanagedType.LPWStr)] public string Text;
    }
}
