/*
 * Checks an archive path, copies a single file descriptor for it into unmanaged memory, and passes
 * a message that points to it to MAPISendMailW on a dedicated STA background thread. ComposeAsync
 * owns that thread and reports the outcome through a task. Compose does the checks, the
 * marshaling, the error translation and the cleanup, and takes the send itself as a delegate so
 * the native call can be swapped out. A cancelled dialog counts as success, while loader failures
 * and other MAPI codes become InvalidOperationException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace PridaRo.Utils;

/// <summary>
/// Launches the user's default mail client with the finished archive attached. Composition is
/// delegated to MAPI so recipients and message content remain editable in the native mail client.
/// </summary>
internal static class ArchiveEmailService
{
    private const uint MapiLogonUi = 0x00000001;
    private const uint MapiDialog = 0x00000008;
    private const uint MapiSuccess = 0;
    private const uint MapiUserAbort = 1;
    private const uint AttachmentPositionNone = uint.MaxValue;

    /// <summary>
    /// Logon UI and dialog together let the client prompt for a profile and open an editable window
    /// instead of sending directly.
    /// </summary>
    internal const uint ComposeFlags = MapiLogonUi | MapiDialog;

    [DllImport("mapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    private static extern uint MAPISendMailW(
        nuint session,
        nuint parentWindow,
        ref Message message,
        uint flags,
        uint reserved);

    internal static Task ComposeAsync(string archivePath)
    {
        // RunContinuationsAsynchronously keeps awaiting code from running on the composer thread,
        // which ends as soon as the result is set.
        TaskCompletionSource<bool> completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
        // A thread is created here, not taken from the pool, so its apartment can be set to STA
        // before Start.
        Thread thread = new(() =>
        {
            try
            {
                Compose(archivePath, InvokeMapi);
                completion.SetResult(true);
            }
            catch (Exception ex)
            {
                completion.SetException(ex);
            }
        })
        {
            // A background thread does not keep the process alive if the app exits while the mail
            // window is open.
            IsBackground = true,
            Name = "ElmeNex mail composer"
        };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return completion.Task;
    }

    /// <summary>
    /// Zero session and zero parent window mean no existing MAPI session and no owner window, and
    /// the reserved argument must be 0.
    /// </summary>
    private static uint InvokeMapi(ref Message message, uint flags) =>
        MAPISendMailW(nuint.Zero, nuint.Zero, ref message, flags, 0);

    internal static void Compose(string archivePath, ComposeMail compose)
    {
        // Relative, blank or missing paths fail before any unmanaged memory is allocated.
        if (string.IsNullOrWhiteSpace(archivePath) || !Path.IsPathFullyQualified(archivePath) || !File.Exists(archivePath))
        {
            throw new FileNotFoundException(StringUtils.GetResString("shellEmailAttachmentMissing"), archivePath);
        }

        archivePath = Path.GetFullPath(archivePath);
        Attachment attachment = new()
        {
            Position = AttachmentPositionNone,
            Path = archivePath,
            Name = Path.GetFileName(archivePath)
        };

        nint attachmentPointer = Marshal.AllocHGlobal(Marshal.SizeOf<Attachment>());
        // DestroyStructure frees the LPWStr copies made by StructureToPtr, so it runs only if that
        // copy happened, while FreeHGlobal always frees the block.
        bool attachmentInitialized = false;
        try
        {
            Marshal.StructureToPtr(attachment, attachmentPointer, false);
            attachmentInitialized = true;

            Message message = new()
            {
                FileCount = 1,
                Files = attachmentPointer
            };
            uint result;
            try
            {
                result = compose(ref message, ComposeFlags);
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
            {
                throw new InvalidOperationException(StringUtils.GetResString("shellEmailClientMissing"), ex);
            }

            // Any code other than success or user abort, for example 2, is formatted into the
            // error message.
            if (result is not (MapiSuccess or MapiUserAbort))
            {
                throw new InvalidOperationException(string.Format(StringUtils.GetResString("shellEmailMapiError"), result));
            }
        }
        finally
        {
            if (attachmentInitialized)
            {
                Marshal.DestroyStructure<Attachment>(attachmentPointer);
            }
            Marshal.FreeHGlobal(attachmentPointer);
        }
    }

    internal delegate uint ComposeMail(ref Message message, uint flags);

    /// <summary>
    /// Sequential layout means field order must match the native file descriptor, so reordering or
    /// adding fields corrupts the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct Attachment
    {
        internal uint Reserved;
        internal uint Flags;
        internal uint Position;
        [MarshalAs(UnmanagedType.LPWStr)] internal string Path;
        [MarshalAs(UnmanagedType.LPWStr)] internal string Name;
        internal nint FileType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct Message
    {
        internal uint Reserved;
        [MarshalAs(UnmanagedType.LPWStr)] internal string Subject;
        [MarshalAs(UnmanagedType.LPWStr)] internal string Body;
        [MarshalAs(UnmanagedType.LPWStr)] internal string MessageType;
        [MarshalAs(UnmanagedType.LPWStr)] internal string DateReceived;
        [MarshalAs(UnmanagedType.LPWStr)] internal string ConversationId;
        internal uint Flags;
        internal nint Originator;
        internal uint RecipientCount;
        internal nint Recipients;
        internal uint FileCount;
        internal nint Files;
    }
}
