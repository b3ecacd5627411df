/*
 * Helpers for WinUI windows: a test for how bright the accent colour is, a hand-cursor setter, a
 * name search through nested Grids, and a switcher for Mica or desktop-acrylic backdrops. The
 * backdrop part keeps its controllers, configuration and target window in static fields, so it
 * serves one window at a time. Each TrySetSystemBackdrop call first disposes the previous
 * controllers. On a supported system it then ensures a dispatcher queue on the calling thread,
 * builds a SystemBackdropConfiguration and attaches a controller to the window. Activation, theme
 * and close handlers keep that configuration in step with the window until it closes.
 */
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Runtime.InteropServices;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using WinRT;

namespace PridaRo.Utils
{
    /// <summary>
    /// All members are static, and the backdrop fields below are shared by every caller, so a
    /// second window passed to TrySetSystemBackdrop takes over from the first.
    /// </summary>
    internal class VisualUtils
    {
        #region Constants
        /// <summary>
        /// Choices for TrySetSystemBackdrop: bdNone removes any backdrop, bdMica and bdMicaAlt pick
        /// MicaKind.Base or MicaKind.BaseAlt, and bdDesktopAcrylic uses DesktopAcrylicController.
        /// </summary>
        public enum BackdropType
        {
            bdNone = 0,
            bdMica,
            bdMicaAlt,
            bdDesktopAcrylic
        }
        #endregion

        #region Private constant values declarations
        /// <summary>
        /// Created on each successful backdrop call and kept in a static, so the dispatcher queue
        /// controller it may create stays referenced.
        /// </summary>
        private static WindowsSystemDispatcherQueueHelper m_wsdqHelper;
        private static MicaController m_backdropController;
        private static DesktopAcrylicController m_backdropAcrylicController;
        /// <summary>
        /// Shared with the Activated and ThemeChanged handlers; it is null whenever no backdrop is
        /// active, which is what Window_ThemeChanged checks.
        /// </summary>
        private static SystemBackdropConfiguration m_configurationSource;
        /// <summary>
        /// Window whose content theme feeds SetConfigurationSourceTheme; it is set only when a
        /// backdrop is requested, not on bdNone.
        /// </summary>
        private static Window xWindow;
        /// <summary>
        /// Read by Window_Closed to decide which of the two controllers to dispose; the acrylic
        /// path sets it to true.
        /// </summary>
        private static bool IsDesktopAcrylic = false;
        #endregion

        #region Methods
        /// <summary>
        /// Weights green most, red less and blue least, on a 0–255 scale. Example: accent R=0,
        /// G=120, B=215 gives (0 + 600 + 215) / 8.0 = 101.875, so it counts as dark, while pure
        /// white gives 255 and counts as light. The bound is inclusive, so exactly 128 counts as
        /// dark.
        /// </summary>
        public static bool IsAccentColorDark()
        {
            UISettings settings = new UISettings();
            Color accentColor = settings.GetColorValue(UIColorType.Accent);
            // Utilizza una formula per determinare se il colore è scuro
            double brightness = (accentColor.R * 2 + accentColor.G * 5 + accentColor.B) / 8.0;
            return brightness <= 128;
        }

        /// <summary>
        /// The fallback handles only a Content that is a UIElement; with neither a CoreWindow nor
        /// such content, the cursor is left unchanged.
        /// </summary>
        public static void SetHandPointer(Window cWindow)
        {
            // Uses CoreWindow on the passed window when present, else its content; the cursor applies to that window only.
            if (cWindow.CoreWindow != null)
            {
                cWindow.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Hand, 1);
            }
            else if (cWindow.Content is UIElement content)
            {
                // ProtectedCursor is a protected member of UIElement, so it is reached through
                // reflection; if the lookup returns null, the ?. skips the assignment.
                typeof(UIElement).GetProperty("ProtectedCursor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?
                    .SetValue(content, Microsoft.UI.Input.InputSystemCursor.Create(Microsoft.UI.Input.InputSystemCursorShape.Hand));
            }
        }

        public static void SetNormalPointer()
        {

        }

        public static void SetWaitingPointer()
        {

        }

        /// <summary>
        /// Depth-first search by Name that descends only into child Grids, not into other panels or
        /// content controls. Each child is tested before its own children, and a nested Grid is
        /// searched fully before later siblings. So for a grid holding [Grid B containing "x",
        /// TextBlock "x"], the element inside B is returned. Returns null when nothing matches.
        /// </summary>
        public static UIElement FindChildElementByName(Grid grid, string elementName)
        {
            foreach (UIElement child in grid.Children)
            {
                // Prova a castare l'elemento come FrameworkElement per ispezionarne il nome
                if (child is FrameworkElement fe && fe.Name == elementName)
                {
                    return child;
                }

                // Supporta i Grid nidificati
                if (child is Grid nestedGrid)
                {
                    var result = FindChildElementByName(nestedGrid, elementName);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        // https://learn.microsoft.com/en-us/windows/apps/desktop/modernize/ui/apply-mica-win32
        public static bool TrySetSystemBackdrop(Window cWindow, BackdropType bdType = BackdropType.bdNone)
        {
            // Reset codice precedente
            if (m_backdropController != null)
            {
                // Both controllers are disposed before any new one is made, so switching kinds, or
                // passing bdNone, leaves at most one backdrop on the window.
                m_backdropController.Dispose();
                m_backdropController = null;
            }

            if (m_backdropAcrylicController != null)
            {
                m_backdropAcrylicController.Dispose();
                m_backdropAcrylicController = null;
            }

            // Handlers are removed from the passed window before being added again below, so
            // repeated calls on the same window do not stack subscriptions. Content must be a
            // FrameworkElement, or the cast and the event access throw.
            cWindow.Activated -= Window_Activated;
            cWindow.Closed -= Window_Closed;
            ((FrameworkElement)cWindow.Content).ActualThemeChanged -= Window_ThemeChanged;
            // Clearing the configuration turns Window_ThemeChanged into a no-op until a new
            // backdrop sets it again.
            m_configurationSource = null;

            // Esce senza backdrop
            if (bdType == BackdropType.bdNone)
            {
                // bdNone leaves the window without a backdrop and reports false, the same result
                // as an unsupported system.
                return false;
            }

            // Set before SetConfigurationSourceTheme, which reads this window's content theme.
            xWindow = cWindow;
            if ((bdType == BackdropType.bdMica) || (bdType == BackdropType.bdMicaAlt))
            {
                // codice per Mica
                if (MicaController.IsSupported())
                {
                    // The backdrop controllers need a DispatcherQueue on the calling thread; the
                    // helper creates one only if none exists.
                    m_wsdqHelper = new WindowsSystemDispatcherQueueHelper();
                    m_wsdqHelper.EnsureWindowsSystemDispatcherQueueController();

                    // Listinino config
                    m_configurationSource = new SystemBackdropConfiguration();
                    // These subscriptions keep IsInputActive and Theme in step with the window
                    // while the controller is alive.
                    xWindow.Activated += Window_Activated;
                    xWindow.Closed += Window_Closed;
                    ((FrameworkElement)xWindow.Content).ActualThemeChanged += Window_ThemeChanged;

                    // Inizializzazione variabili
                    m_configurationSource.IsInputActive = true; ;
                    // Runs after the configuration object exists and before the controller is
                    // given it, so the controller receives the content's current theme from the
                    // start.
                    SetConfigurationSourceTheme();

                    m_backdropController = new MicaController();

                    // Enable the system backdrop.
                    // Note: Be sure to have "using WinRT;" to support the Window.As<...>() call.
                    if (bdType == BackdropType.bdMica)
                    {
                        m_backdropController.Kind = MicaKind.Base;
                    }
                    else
                    {
                        m_backdropController.Kind = MicaKind.BaseAlt;
                    }

                    // The window is converted to ICompositionSupportsSystemBackdrop through
                    // WinRT's As<T>; the configuration is applied only after the target is added.
                    m_backdropController.AddSystemBackdropTarget(xWindow.As<Microsoft.UI.Composition.ICompositionSupportsSystemBackdrop>());
                    m_backdropController.SetSystemBackdropConfiguration(m_configurationSource);

                    return true;
                }
            }
            else
            {
                // Codice per acrilic invertito
                if (DesktopAcrylicController.IsSupported())
                {
                    // Recorded so that Window_Closed disposes the acrylic controller rather than
                    // the Mica one.
                    IsDesktopAcrylic = true;

                    m_wsdqHelper = new WindowsSystemDispatcherQueueHelper();
                    m_wsdqHelper.EnsureWindowsSystemDispatcherQueueController();

                    // Listinino config
                    m_configurationSource = new SystemBackdropConfiguration();
                    xWindow.Activated += Window_Activated;
                    xWindow.Closed += Window_Closed;
                    ((FrameworkElement)xWindow.Content).ActualThemeChanged += Window_ThemeChanged;

                    // Inizializzazione variabili
                    m_configurationSource.IsInputActive = true; ;
                    SetConfigurationSourceTheme();

                    m_backdropAcrylicController = new DesktopAcrylicController();

                    // Enable the system backdrop.
                    // Note: Be sure to have "using WinRT;" to support the Window.As<...>() call.

                    m_backdropAcrylicController.AddSystemBackdropTarget(xWindow.As<Microsoft.UI.Composition.ICompositionSupportsSystemBackdrop>());
                    m_backdropAcrylicController.SetSystemBackdropConfiguration(m_configurationSource);

                    return true;
                }
            }
            return false; // The backdrop is not supported on this system.
        }

        /// <summary>
        /// Input counts as active for pointer or code activation and as inactive only on
        /// Deactivated, which tells the controller whether the window has focus.
        /// </summary>
        private static void Window_Activated(object sender, Microsoft.UI.Xaml.WindowActivatedEventArgs args)
        {
            m_configurationSource.IsInputActive = args.WindowActivationState != WindowActivationState.Deactivated;
        }

        /// <summary>
        /// Picks the controller to dispose by IsDesktopAcrylic; xWindow is the window last given a
        /// backdrop, and its Activated handler is removed below.
        /// </summary>
        private static void Window_Closed(object sender, WindowEventArgs args)
        {
            // Make sure any Mica/Acrylic controller is disposed
            // so it doesn't try to use this closed window.
            if (IsDesktopAcrylic == true)
            {
                if (m_backdropAcrylicController != null)
                {
                    m_backdropAcrylicController.Dispose();
                    m_backdropAcrylicController = null;
                }
            }
            else
            {
                if (m_backdropController != null)
                {
                    m_backdropController.Dispose();
                    m_backdropController = null;
                }
            }

            xWindow.Activated -= Window_Activated;
            // Clearing the configuration makes any later ThemeChanged event return early through
            // its null check.
            m_configurationSource = null;
        }

        /// <summary>
        /// Recomputes the backdrop theme from the content whenever its ActualTheme changes.
        /// </summary>
        private static void Window_ThemeChanged(FrameworkElement sender, object args)
        {
            if (m_configurationSource != null)
            {
                SetConfigurationSourceTheme();
            }
        }

        /// <summary>
        /// Maps the content's ElementTheme to the matching SystemBackdropTheme one for one. It
        /// needs xWindow and m_configurationSource to be set, which TrySetSystemBackdrop does
        /// before its first call.
        /// </summary>
        private static void SetConfigurationSourceTheme()
        {
            switch (((FrameworkElement)xWindow.Content).ActualTheme)
            {
                case ElementTheme.Dark: m_configurationSource.Theme = SystemBackdropTheme.Dark; break;
                case ElementTheme.Light: m_configurationSource.Theme = SystemBackdropTheme.Light; break;
                case ElementTheme.Default: m_configurationSource.Theme = SystemBackdropTheme.Default; break;
            }
        }
        #endregion
    }

    /// <summary>
    /// Makes sure the current thread has a Windows.System.DispatcherQueue, which the composition
    /// backdrop controllers need, and creates one through the native
    /// CreateDispatcherQueueController when it is absent.
    /// </summary>
    class WindowsSystemDispatcherQueueHelper
    {
        /// <summary>
        /// Sequential layout matches the native options struct field for field, so the three ints
        /// marshal in declaration order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DispatcherQueueOptions
        {
            internal int dwSize;
            internal int threadType;
            internal int apartmentType;
        }

        [System.Runtime.InteropServices.DllImport("CoreMessaging.dll")]
        private static extern int CreateDispatcherQueueController([System.Runtime.InteropServices.In] DispatcherQueueOptions options, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] ref object dispatcherQueueController);

        /// <summary>
        /// Holds the created controller so it stays referenced for this helper's lifetime; each
        /// instance creates it at most once.
        /// </summary>
        object m_dispatcherQueueController = null;
        public void EnsureWindowsSystemDispatcherQueueController()
        {
            if (Windows.System.DispatcherQueue.GetForCurrentThread() != null)
            {
                // one already exists, so we'll just use it.
                return;
            }

            if (m_dispatcherQueueController == null)
            {
                DispatcherQueueOptions options;
                // dwSize is the marshaled size of the struct, which is three ints, so 12 bytes.
                options.dwSize = Marshal.SizeOf(typeof(DispatcherQueueOptions));
                options.threadType = 2;    // DQTYPE_THREAD_CURRENT
                options.apartmentType = 2; // DQTAT_COM_STA

                // The native call returns the new controller through the ref argument, straight
                // into the field.
                CreateDispatcherQueueController(options, ref m_dispatcherQueueController);
            }
        }
    }
}
