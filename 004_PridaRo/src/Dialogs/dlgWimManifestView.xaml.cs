/*
 * Shows a WIM manifest XML string in two ways, as a tree and as indented text, and lets the user
 * save it or copy it. When the dialog loads, XmlString is parsed once for the tree and once for
 * the text box. After that, every save and copy action reads the text box rather than XmlString.
 * The tree is built recursively, and file-time elements are turned into readable dates. Each
 * action reports its outcome in the same InfoBar.
 */
using PridaRo.Utils;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Windows.ApplicationModel.DataTransfer;

namespace PridaRo.Dialogs;
public sealed partial class dlgWimManifestView : ContentDialog
{
    public Microsoft.UI.Xaml.Window mWindow { get; set; }
    public string XmlString { get; set; }
    public string mWimFile { get; set; }

    public dlgWimManifestView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Rebuilds the tree from scratch: one root node named after the document element, with all
    /// descendants below it; the root's attributes are not shown.
    /// </summary>
    private void PopulateTreeView(TreeView treeView, string xmlString)
    {
        XDocument xdoc = XDocument.Parse(xmlString);
        TreeViewNode rootNode = new TreeViewNode { Content = xdoc.Root.Name.LocalName };
        tv1.FontFamily = new Microsoft.UI.Xaml.Media.FontFamily("Cascadia Mono");
        AddElementsToTreeView(rootNode, xdoc.Root.Elements());
        // Clearing first keeps a repeated call from adding a second root.
        treeView.RootNodes.Clear();
        treeView.RootNodes.Add(rootNode);
        rootNode.IsExpanded = true;

    }
    /// <summary>
    /// Recurses depth first and adds each element as a child of parentNode in document order. Every
    /// element gets nodes for its own children, including the HIGHPART and LOWPART elements under
    /// time elements.
    /// </summary>
    private void AddElementsToTreeView(TreeViewNode parentNode, IEnumerable<XElement> elements)
    {
        foreach (XElement element in elements)
        {
            string nodeContent;
            TreeViewNode node;
            // A time element holds a 64-bit FILETIME split into two hex halves; if either half is
            // missing, only the element name is shown.
            if (element.Name.LocalName == "CREATIONTIME" || element.Name.LocalName == "LASTMODIFICATIONTIME")
            {
                var highPart = element.Element("HIGHPART");
                var lowPart = element.Element("LOWPART");
                if (highPart != null && lowPart != null)
                {
                    // Convert.ToInt64 with base 16 accepts an optional 0x prefix.
                    var high = Convert.ToInt64(highPart.Value, 16);
                    var low = Convert.ToInt64(lowPart.Value, 16);
                    // The high half is shifted left 32 bits and OR'd with the low half, so high
                    // 0x1 and low 0x0 give 4294967296 ticks of 100 ns since 1601 UTC. FromFileTime
                    // turns this into local time, and .DateTime drops the offset.
                    var dateTime = DateTimeOffset.FromFileTime((high << 32) | low).DateTime;
                    nodeContent = $"{element.Name.LocalName}: {dateTime}";
                }
                else
                {
                    nodeContent = element.Name.LocalName;
                }
            }
            else
            {
                // Elements with children show their name plus name=value pairs for their
                // attributes; leaf elements show their name and text, and their attributes are
                // left out.
                if (element.HasElements)
                {
                    nodeContent = element.Name.LocalName;
                    foreach (var attribute in element.Attributes())
                    {
                        nodeContent += " " + attribute.Name.LocalName + "=" + attribute.Value;
                    }
                }
                else
                {
                    nodeContent = element.Name.LocalName + ": " + element.Value;
                }
            }

            node = new TreeViewNode { Content = nodeContent };
            AddElementsToTreeView(node, element.Elements());
            parentNode.Children.Add(node);
        }
    }
    private void ParseAndFillTextBox(string xmlString)
    {
        XDocument xdoc = XDocument.Parse(xmlString);
        // SaveOptions.None writes the XML with indentation, so the text box shows the formatted
        // XML.
        txtBox1.Text = xdoc.ToString(SaveOptions.None);
    }

    private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
    {
        // XmlString must hold well-formed XML by the time the dialog loads, or XDocument.Parse
        // throws.
        PopulateTreeView(tv1, XmlString);
        ParseAndFillTextBox(XmlString);
    }

    private async void dlgWimManifestSaveMenuJson_Click(object sender, RoutedEventArgs e)
    {
        // An empty or whitespace path from the picker counts as no save and is reported as a
        // warning.
        var selectedFile = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>> { new Tuple<string, List<string>>("JSON", [".json"]) }, Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary, "manifest.json", ".json");
        if (!string.IsNullOrWhiteSpace(selectedFile))
        {
            // FileMode.Create overwrites any existing file at the chosen path.
            using (var fs = new FileStream(selectedFile, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fs))
            {
                // Converts the text box content, not XmlString, to JSON before writing it.
                writer.Write(FileUtils.XmlToJson(txtBox1.Text));
            }
            dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgSaveOk");
            dlgWimInfoBar.Severity = InfoBarSeverity.Success;
            dlgWimInfoBar.IsOpen = true;
        }
        else
        {
            dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgNoSave");
            dlgWimInfoBar.Severity = InfoBarSeverity.Warning;
            dlgWimInfoBar.IsOpen = true;
        }
    }

    private async void dlgWimManifestSaveMenuXml_Click(object sender, RoutedEventArgs e)
    {
        var selectedFile = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>> { new Tuple<string, List<string>>("XML", [".xml"]) }, Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary, "manifest.xml", ".xml");
        if (!string.IsNullOrWhiteSpace(selectedFile))
        {
            using (var fs = new FileStream(selectedFile, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fs))
            {
                writer.Write(txtBox1.Text);
            }
            dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgSaveOk");
            dlgWimInfoBar.Severity = InfoBarSeverity.Success;
            dlgWimInfoBar.IsOpen = true;
        }
        else
        {
            dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgNoSave");
            dlgWimInfoBar.Severity = InfoBarSeverity.Warning;
            dlgWimInfoBar.IsOpen = true;
        }
    }

    private async void dlgWimManifestSaveMenuTxt_Click(object sender, RoutedEventArgs e)
    {
        var selectedFile = await FileUtils.SaveFilePath(new List<Tuple<string, List<string>>> { new Tuple<string, List<string>>("TXT", [".txt"]) }, Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary, "manifest.txt", ".txt");
        if (!string.IsNullOrWhiteSpace(selectedFile))
        {
            using (var fs = new FileStream(selectedFile, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fs))
            {
                writer.Write(txtBox1.Text);
            }
            // After the raw text is written, XmlToTxt gets the same path and mWimFile, and its
            // result alone decides whether success or a warning is shown.
            var okSave = FileUtils.XmlToTxt(txtBox1.Text, selectedFile, mWimFile);
            if (okSave)
            {
                dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgSaveOk");
                dlgWimInfoBar.Severity = InfoBarSeverity.Success;
                dlgWimInfoBar.IsOpen = true;
            }
            else
            {
                dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgNoSave");
                dlgWimInfoBar.Severity = InfoBarSeverity.Warning;
                dlgWimInfoBar.IsOpen = true;
            }
        }
        else
        {
            dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarMsgNoSave");
            dlgWimInfoBar.Severity = InfoBarSeverity.Warning;
            dlgWimInfoBar.IsOpen = true;
        }
    }

    private void dlgWimManifestBtnCopy_Click(object sender, RoutedEventArgs e)
    {
        string textToCopy = txtBox1.Text;
        DataPackage dataPackage = new DataPackage();
        dataPackage.SetText(textToCopy);
        Clipboard.SetContent(dataPackage);
        // Flush keeps the copied text on the clipboard after the app exits.
        Clipboard.Flush();
        dlgWimInfoBar.Message = StringUtils.GetResString("dlgWimInfoBarClipboardOk");
        dlgWimInfoBar.Severity = InfoBarSeverity.Success;
        dlgWimInfoBar.IsOpen = true;
    }
}
