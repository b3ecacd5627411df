/*
 * Makes one WinUI window owned by another by writing the owner handle through the Win32
 * window-long API. The 64-bit or 32-bit entry point is chosen by pointer size.
 */
using System;
using Microsoft.UI.Xaml;
using WinUIEx;

namespace PridaRo.Utils;

internal static class ModalWindowUtils
{
    private const int GwlpHwndParent = -8;

    public static nint AttachToOwner(Window modalWindow, Window? ownerWindow)
    {
        // A null window yields a zero handle. Ownership is set only when both handles exist, but
        // the owner handle is returned either way.
        var ownerHandle = ownerWindow?.GetWindowHandle() ?? IntPtr.Zero;
        var modalHandle = modalWindow?.GetWindowHandle() ?? IntPtr.Zero;

        if (ownerHandle != IntPtr.Zero && modalHandle != IntPtr.Zero)
            SetOwner(modalHandle, ownerHandle);

        return ownerHandle;
    }

    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true, EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int index, IntPtr newValue);

    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true, EntryPoint = "SetWindowLongW")]
    private static extern int SetWindowLong32(IntPtr hWnd, int index, int newValue);

    private static void SetOwner(IntPtr modalHandle, IntPtr ownerHandle)
    {
        if (IntPtr.Size == 8)
        {
            _ = SetWindowLongPtr64(modalHandle, GwlpHwndParent, ownerHandle);
            return;
        }

        // In a 32-bit process handles fit in 32 bits, so ToInt32 cannot overflow here.
        _ = SetWindowLong32(modalHandle, GwlpHwndParent, ownerHandle.ToInt32());
    }
}
