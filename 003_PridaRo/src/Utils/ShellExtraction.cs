/*
 * Runs a shell-requested extraction of one or more archives. It validates every path, shows the
 * host, optionally scans zip-type archives, and lets the user pick a destination folder when the
 * command's plan asks for one. Each archive is then fully extracted into its own numbered folder
 * under a fresh per-run staging directory. Only after that are the staged trees committed to their
 * destinations, with progress summed across all archives, and the staging directory is deleted
 * however the run ends. LaunchArguments splits a raw command line with the Win32 parser and drops
 * a leading executable path.
 */
using System.IO.Compression;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using PridaRo.Dialogs;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace PridaRo.Utils;

internal static class ShellExtractionOperation
{
    internal static async Task ExecuteAsync(ShellCommandRequest request,
                                           Window owner,
                                           Grid root,
                                           QuickDialogChrome dialogChrome,
                                           Func<Task> showHost,
                                           Func<string, string, Task> showMessage)
    {
        // Paths differing only in case collapse to the first occurrence, so the same archive is
        // never extracted twice.
        var archives = request.Paths.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        foreach (var archive in archives) ReleaseChannel.RequireArchiveSupport(archive);
        foreach (var archive in archives)
        {
            // A missing file or an extension absent from OpenFileFilters aborts the whole batch
            // before the host window is shown.
            if (!File.Exists(archive) || !FileUtils.OpenFileFilters.Contains(Path.GetExtension(archive), StringComparer.OrdinalIgnoreCase))
                throw new InvalidDataException(string.Format(StringUtils.GetResString("shellExtractionArchiveInvalid"), archive));
        }
        await showHost();
        foreach (var archive in archives)
        {
            // If any zip-type archive fails the scan, the operation ends with nothing extracted.
            // Non-zip archives, or a disabled setting, skip the scan.
            if (FileUtils.IsZipType(archive) &&
                new PrefUtilsIni().SecurityEnableZipBombCheck &&
                !await FileUtils.ScanForBomb(archive, root.XamlRoot, false, dialogChrome.ShowSecurityAlertAsync))
                return;
        }
        var plan = ShellExtractionPlan.FromCommand(request.CommandId);
        string? destination = null;
        if (plan.ChooseDestination)
        {
            var picker = new FolderPicker { SuggestedStartLocation = PickerLocationId.Desktop };
            picker.FileTypeFilter.Add("*");
            InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(owner));
            // Dismissing the picker yields a null path and ends the operation before any staging
            // folder exists.
            destination = (await dialogChrome.RunWithInvisibleOwnerAsync(async () => await picker.PickSingleFolderAsync()))?.Path;
            if (string.IsNullOrWhiteSpace(destination)) return;
        }
        // The returned destinations are indexed in parallel with archives, as the progress calls
        // below rely on.
        var destinations = plan.GetDestinations(archives, destination);
        foreach (var target in destinations) ExtractionPathSafety.RejectReparsePoints(target);

        // Each archive is first extracted into a private temporary tree, then committed
        // to its destination.
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The "N" format gives a hyphen-free GUID, so every run gets its own staging folder.
        var staging = Path.Combine(localAppData, "ElmeNex X", "ShellExtractions", Guid.NewGuid().ToString("N"));
        ExtractionPathSafety.RejectReparsePoints(staging);
        Directory.CreateDirectory(staging);
        var progress = new dlgExtrProgress
        {
            XamlRoot = root.XamlRoot,
            ArcName = archives[0], DestFolder = destinations[0],
            IsExtractionRunning = true
        };
        progress.EnableShellProgress();
        progress.InitializeOperationLog();
        // This stays null if showing the dialog threw, and the finally block then skips closing
        // it.
        Task? dialogTask = null;
        try
        {
            // This is not awaited here because the task finishes only when the dialog closes,
            // which the finally block forces.
            dialogTask = dialogChrome.ShowProgressAsync(progress);
            await progress.WaitForStandaloneLoadedAsync();

            var stages = new List<string>();
            var totals = new List<long>();
            // Every archive is extracted into staging/0, staging/1 and so on before anything is
            // committed to a destination.
            for (var index = 0; index < archives.Length; ++index)
            {
                var stage = Path.Combine(staging, index.ToString());
                Directory.CreateDirectory(stage);
                stages.Add(stage);
                progress.SetShellArchive(archives[index], destinations[index]);
                await new ArchiveExtractionService(archives[index], null, true, true).PrepareAsync(stage,
                    new ExtractionDialogInteraction(progress));
                // The recursive count of files and folders becomes the archive's progress units.
                // For example, A yields 4 units and B yields 6, so the overall total is 10 and B's
                // commit starts at 4.
                totals.Add(await Task.Run(() => Directory.EnumerateFileSystemEntries(stage, "*", SearchOption.AllDirectories).LongCount()));
            }

            var overallTotal = totals.Sum();
            long completedUnits = 0;
            // The source archive paths, compared case-insensitively, are handed to every commit as
            // protected targets.
            var protectedTargets = new HashSet<string>(archives, StringComparer.OrdinalIgnoreCase);
            for (var index = 0; index < archives.Length; ++index)
            {
                progress.SetShellArchive(archives[index], destinations[index]);
                await progress.CommitShellExtractionAsync(stages[index], destinations[index], protectedTargets,
                                                          completedUnits, overallTotal, index == 0);
                completedUnits += totals[index];
            }

            await new ExtractionDialogInteraction(progress).CheckpointAsync();
            await progress.CompleteShellProgressAsync();
            await progress.FinishOperationLogAsync("[COMPLETED]");
        }
        catch (OperationCanceledException)
        {
            await progress.FinishOperationLogAsync("[CANCELED]");
        }
        catch (Exception ex)
        {
            // Other failures are logged with the exception and then rethrown unchanged.
            await progress.FinishOperationLogAsync("[FAILED]", ex);
            throw;
        }
        finally
        {
            progress.IsExtractionRunning = false;
            if (dialogTask is not null)
            {
                dialogChrome.CloseProgress(progress);
                await dialogTask;
            }
            // Runs after the dialog has closed, on success, cancel or failure alike.
            await RemoveStagingAsync(staging);
        }
    }

    private static async Task RemoveStagingAsync(string staging)
    {
        // A just-completed extraction can still hold transient handles.  Retry a short,
        // bounded number of times before surfacing a cleanup failure.
        for (var attempt = 0; ; ++attempt)
        {
            try
            {
                if (!Directory.Exists(staging)) break;
                // The reparse-point check is repeated on every attempt before the recursive
                // delete.
                ExtractionPathSafety.RejectReparsePoints(staging);
                await Task.Run(() => Directory.Delete(staging, recursive: true));
                break;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                if (attempt >= 2)
                {
                    ApplicationLog.Write("Could not remove extraction temporary directory: " + staging, ex);
                    throw;
                }
                await Task.Delay(150 * (attempt + 1));
            }
        }
    }
}

internal static class LaunchArguments
{
    [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    private static extern nint CommandLineToArgvW(string commandLine, out int argumentCount);

    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern nint LocalFree(nint memory);

    internal static string[] Parse(string arguments)
    {
        // Blank input returns an empty array without calling into shell32.
        if (string.IsNullOrWhiteSpace(arguments)) return [];
        var argv = CommandLineToArgvW(arguments, out var count);
        if (argv == nint.Zero) return [];
        try
        {
            // argv points to count consecutive pointers, each read at offset index times the
            // pointer size and copied from UTF-16 into a managed string.
            var values = Enumerable.Range(0, count)
                                   .Select(index => System.Runtime.InteropServices.Marshal.PtrToStringUni(System.Runtime.InteropServices.Marshal.ReadIntPtr(argv, index * nint.Size)))
                                   .ToArray();
            // The first element is dropped only when it equals the running executable's path,
            // ignoring case. So `"<process path>" a.zip` gives ["a.zip"], while a bare `a.zip` is
            // kept whole.
            return values.Length != 0 && string.Equals(values[0], Environment.ProcessPath, StringComparison.OrdinalIgnoreCase)
                ? values.Skip(1).ToArray()
                : values;
        }
        finally
        {
            // The single block from CommandLineToArgvW is freed once, after every string has been
            // copied out.
            LocalFree(argv);
        }
    }
}
