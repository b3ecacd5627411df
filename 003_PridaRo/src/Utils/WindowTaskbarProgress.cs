/*
 * Creates the shell taskbar COM object by CLSID and initialises it with HrInit. It then sets the
 * progress state and value on one window's taskbar button. Dispose resets the state to 0 and
 * releases the COM object, so the instance must not be used afterwards.
 */
using System.Runtime.InteropServices;

namespace PridaRo.Utils;

/// <summary>
/// Thin wrapper over the Windows taskbar button progress API.
/// </summary>
internal sealed class WindowTaskbarProgress : IDisposable
{
    #region Fields declaration

    private readonly nint window;
    private readonly ITaskbarList3 taskbar;

    #endregion

    #region Methods

    internal WindowTaskbarProgress(nint window)
    {
        this.window = window;
        taskbar = (ITaskbarList3)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("56FDF344-FD6D-11D0-958A-006097C9A090"))!)!;
        taskbar.HrInit();
    }

    internal void SetState(uint state) => taskbar.SetProgressState(window, state);

    /// <summary>
    /// Sent as completed over a total of 100, so 45 fills the button 45%.
    /// </summary>
    internal void SetValue(int percentage) => taskbar.SetProgressValue(window, (ulong)percentage, 100);

    public void Dispose()
    {
        taskbar.SetProgressState(window, 0);
        Marshal.ReleaseComObject(taskbar);
    }

    /// <summary>
    /// Method order must follow the COM vtable. The tab methods are declared, though unused, so
    /// that the two progress methods reach their correct slots.
    /// </summary>
    [ComImport]
    [Guid("EA1AFB91-9E28-4B86-90E9-9E9F8A5EEFAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface ITaskbarList3
    {
        public void HrInit();

        public void AddTab(nint hwnd);

        public void DeleteTab(nint hwnd);

        public void ActivateTab(nint hwnd);

        public void SetActiveAlt(nint hwnd);

        public void MarkFullscreenWindow(nint hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);

        public void SetProgressValue(nint hwnd, ulong completed, ulong total);

        public void SetProgressState(nint hwnd, uint flags);
    }

    #endregion
}
