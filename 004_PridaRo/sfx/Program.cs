// The self-extractor: SfxDistribution.Create (src/Utils/SfxDistribution.cs) writes this program, then an archive (zip,
// 7z or rar), then the SFX dialog's options as JSON, then a trailer. It reads them back from the end of its own file,
// shows the message, the file list and the destination, extracts with SharpCompress and does what the options say.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using PridaRo.Utils;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace PridaRo.Sfx;

static class Program
{
    static readonly Dictionary<string, Assembly> Loaded = new Dictionary<string, Assembly>();

    [STAThread]
    static void Main()
    {
        // The libraries are resources of this exe (sfx.csproj): load each once, whatever version is asked for.
        AppDomain.CurrentDomain.AssemblyResolve += (_, e) =>
        {
            string name = new AssemblyName(e.Name).Name;
            lock (Loaded)
            {
                if (Loaded.TryGetValue(name, out Assembly loaded)) return loaded;
                using Stream? dll = typeof(Program).Assembly.GetManifestResourceStream(name + ".dll");
                if (dll == null) return null;
                var bytes = new MemoryStream();
                dll.CopyTo(bytes);
                return Loaded[name] = Assembly.Load(bytes.ToArray());
            }
        };
        Application.EnableVisualStyles();
        Application.Run(new SfxForm(typeof(Program).Assembly.Location));
    }
}

sealed class SfxForm : Form
{
    readonly SfxPackageOptions options;
    readonly string archiveFile = Path.GetTempFileName();
    readonly TextBox destination = new TextBox { Width = 380 };
    readonly ListBox files = new ListBox { Width = 460, Height = 160 };
    readonly ProgressBar progress = new ProgressBar { Width = 460 };
    readonly Label status = new Label { AutoSize = true };
    readonly Button extract = new Button { Text = "Extract", AutoSize = true };

    public SfxForm(string exePath)
    {
        // The trailer at the end: archive offset (8 bytes), archive length (8), options length (4), "PRDSFX01".
        using (var exe = File.OpenRead(exePath))
        using (var reader = new BinaryReader(exe))
        {
            exe.Seek(-28, SeekOrigin.End);
            long offset = reader.ReadInt64(), length = reader.ReadInt64();
            int configLength = reader.ReadInt32();
            if (Encoding.ASCII.GetString(reader.ReadBytes(8)) != "PRDSFX01")
                throw new InvalidDataException("No archive is attached to this program.");
            exe.Seek(offset + length, SeekOrigin.Begin);
            options = JsonConvert.DeserializeObject<SfxPackageOptions>(Encoding.UTF8.GetString(reader.ReadBytes(configLength)));
            // SharpCompress reads the archive from a file of its own (zip and 7z seek from its start and end).
            exe.Seek(offset, SeekOrigin.Begin);
            using var archive = File.Create(archiveFile);
            var buffer = new byte[81920];
            for (int read; length > 0 && (read = exe.Read(buffer, 0, (int)Math.Min(buffer.Length, length))) > 0; length -= read)
                archive.Write(buffer, 0, read);
        }
        using (IArchive archive = ArchiveFactory.Open(archiveFile))
            files.Items.AddRange(archive.Entries.Where(e => !e.IsDirectory).Select(e => (object)e.Key).ToArray());
        progress.Maximum = files.Items.Count;

        Text = Path.GetFileNameWithoutExtension(exePath);
        if (options.Icon != null)
            Icon = new Icon(new MemoryStream(options.Icon));
        destination.Text = Destination(options, exePath);
        // Editable: the user may change the folder; a fixed folder (with its subpath) is only shown.
        destination.ReadOnly = options.DestinationFolder != SfxDestinationFolder.Editable;
        var browse = new Button { Text = "...", AutoSize = true, Enabled = !destination.ReadOnly };
        browse.Click += (_, _) =>
        {
            using var dialog = new FolderBrowserDialog { SelectedPath = destination.Text };
            if (dialog.ShowDialog(this) == DialogResult.OK) destination.Text = dialog.SelectedPath;
        };
        var showFiles = new CheckBox { Text = "Show files", AutoSize = true, Visible = options.FileListMode == SfxFileListMode.Collapsed };
        showFiles.CheckedChanged += (_, _) => files.Visible = showFiles.Checked;
        files.Visible = options.FileListMode == SfxFileListMode.Expanded;
        extract.Click += async (_, _) => await ExtractAsync();

        var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
        row.Controls.AddRange(new Control[] { destination, browse });
        var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(12) };
        panel.Controls.AddRange(new Control[] { new Label { Text = options.Message, AutoSize = true, MaximumSize = new Size(460, 0) }, row, showFiles, files, progress, status, extract });
        Controls.Add(panel);
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        if (options.AutoStart)
            Shown += async (_, _) => await ExtractAsync();
        FormClosed += (_, _) => File.Delete(archiveFile);
    }

    static string Destination(SfxPackageOptions options, string exePath)
    {
        string root = options.DestinationFolder switch
        {
            SfxDestinationFolder.Desktop => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
            SfxDestinationFolder.Documents => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            SfxDestinationFolder.Downloads => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"),
            SfxDestinationFolder.Pictures => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
            SfxDestinationFolder.Music => Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
            SfxDestinationFolder.Videos => Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
            SfxDestinationFolder.Favorites => Environment.GetFolderPath(Environment.SpecialFolder.Favorites),
            // Editable starts as a folder named after the program, beside it.
            _ => Path.Combine(Path.GetDirectoryName(exePath), Path.GetFileNameWithoutExtension(exePath)),
        };
        return string.IsNullOrWhiteSpace(options.DestinationSubpath) ? root : Path.Combine(root, Local(options.DestinationSubpath));
    }

    // The dialog writes Windows separators ("MyApp\Files", "docs\a.txt").
    static string Local(string path) => path.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);

    async Task ExtractAsync()
    {
        extract.Enabled = false;
        destination.ReadOnly = true;
        string target = destination.Text;
        IProgress<int> done = new Progress<int>(count => progress.Value = count);
        try
        {
            await Task.Run(() =>
            {
                Directory.CreateDirectory(target);
                using IArchive archive = ArchiveFactory.Open(archiveFile);
                int count = 0;
                foreach (var entry in archive.Entries.Where(e => !e.IsDirectory))
                {
                    entry.WriteToDirectory(target, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                    done.Report(++count);
                }
            });
            status.Text = $"Extracted {files.Items.Count} files to {target}";
            string? readme = files.Items.Cast<string>().FirstOrDefault(key => Path.GetFileNameWithoutExtension(key).Equals("readme", StringComparison.OrdinalIgnoreCase));
            if (options.ShowReadme && readme != null)
                using (var view = new Form { Text = readme, Width = 640, Height = 480, StartPosition = FormStartPosition.CenterParent })
                {
                    view.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = File.ReadAllText(Path.Combine(target, Local(readme))) });
                    view.ShowDialog(this);
                }
            if (!string.IsNullOrEmpty(options.RunAfterPath))
                Process.Start(new ProcessStartInfo(Path.Combine(target, Local(options.RunAfterPath))) { UseShellExecute = true, WorkingDirectory = target });
            if (options.CloseOnSuccess)
                Close();
        }
        catch (Exception ex)
        {
            MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            extract.Enabled = true;
            destination.ReadOnly = options.DestinationFolder != SfxDestinationFolder.Editable;
        }
    }
}
