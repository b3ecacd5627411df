/*
 * Writes a single HTML page that lists an archive's entries and runs on its own in a browser.
 * Export gathers the header text, column definitions, per-entry cell strings and base64 icons into
 * one JSON payload. BuildDocument then places that payload into a fixed template next to
 * HTML-encoded labels. The page's script parses the payload back to build the header, a searchable
 * file table and a collapsible folder tree. The classes at the end carry the entries, columns and
 * labels the exporter reads, along with other listing data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PridaRo.Utils;

internal static class ArchiveFileListHtmlExporter
{
    /// <summary>
    /// A null data object is replaced by an empty one, so every field falls back to an empty string
    /// or a default label. The folder tree's root name falls back to the archive name. Icons are
    /// read from disk and every column selector runs while the payload is built. Any exception
    /// therefore surfaces before writingStarted fires and before the file is touched.
    /// </summary>
    public static void Export(string outputPath, ArchiveFileListHtmlData data, Action? writingStarted = null)
    {
        data ??= new ArchiveFileListHtmlData();
        // These property names are the ones the page script reads (data.headerText, data.sha256,
        // data.entries and so on), so renaming one here breaks the page. They already start
        // lowercase, so the camel-case policy leaves them unchanged.
        var payload = JsonSerializer.Serialize(new
        {
            archiveName = data.ArchiveName ?? string.Empty,
            headerText = data.HeaderText ?? string.Empty,
            sha256 = data.Sha256 ?? string.Empty,
            copyShaLabel = data.CopyShaLabel ?? "Copy SHA-256",
            copiedShaLabel = data.CopiedShaLabel ?? "Copied",
            folderRootName = data.FolderRootName ?? data.ArchiveName ?? string.Empty,
            fileIcon = GetEmbeddedIcon("generic-file.png"),
            folderIcon = GetEmbeddedIcon("folder-32.png"),
            entries = CreateEntries(data.Entries, data.Columns),
            columns = CreateColumns(data.Columns)
        }, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase });
        // Fires once, after all selectors and icon reads are done, marking the switch from
        // gathering data to writing the file.
        writingStarted?.Invoke();

        // Writes UTF-8 with a byte-order mark and replaces any existing file at the path.
        File.WriteAllText(outputPath, BuildDocument(payload, data), new UTF8Encoding(true));
    }

    /// <summary>
    /// Each column keeps its position as index, which the page uses to pick values[index] from
    /// every row. A null column yields an empty title and weight 1. With weights 2, 1 and 1 the
    /// page sets header grid tracks "2fr 1fr 1fr" and table widths of 50%, 25% and 25%. The page
    /// treats a weight of 0 as 1. With no columns the page shows no header cells and builds rows
    /// with no cells.
    /// </summary>
    private static object[] CreateColumns(IReadOnlyList<ArchiveFileListPdfColumn>? columns)
    {
        if (columns == null || columns.Count == 0)
        {
            return Array.Empty<object>();
        }

        var result = new object[columns.Count];
        for (var index = 0; index < columns.Count; index++)
        {
            result[index] = new
            {
                title = columns[index]?.Title ?? string.Empty,
                weight = columns[index]?.Weight ?? 1f,
                index
            };
        }

        return result;
    }

    /// <summary>
    /// Looks under Assets/png beside the application's base directory and returns a data URI. When
    /// the file is absent it returns an empty string, which the page script treats as no icon and
    /// so adds no img element.
    /// </summary>
    private static string GetEmbeddedIcon(string fileName)
    {
        var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "png", fileName);
        return !File.Exists(path) ? string.Empty : $"data:image/png;base64,{Convert.ToBase64String(File.ReadAllBytes(path))}";
    }

    /// <summary>
    /// Builds one object per entry holding its full name plus one cell string per column, in column
    /// order. With null or empty entries the page shows its no-files message and an empty tree.
    /// </summary>
    private static object[] CreateEntries(IReadOnlyList<ArchiveFileListPdfEntry>? entries, IReadOnlyList<ArchiveFileListPdfColumn>? columns)
    {
        if (entries == null || entries.Count == 0)
        {
            return Array.Empty<object>();
        }

        var result = new object[entries.Count];
        for (var rowIndex = 0; rowIndex < entries.Count; rowIndex++)
        {
            // Each row's array length matches the column count, so it is zero-length when columns
            // is null.
            var values = new string[columns?.Count ?? 0];
            for (var index = 0; index < values.Length; index++)
            {
                // A null column, a null selector or a null result all become an empty string, so
                // the page never receives null cells.
                values[index] = columns?[index]?.ValueSelector?.Invoke(entries[rowIndex]) ?? string.Empty;
            }
            // fullName travels apart from the cell values because the page searches and builds the
            // folder tree only from it, whatever the columns show. A null entry gets an empty
            // name.
            result[rowIndex] = new { fullName = entries[rowIndex]?.FullName ?? string.Empty, values };
        }

        return result;
    }

    /// <summary>
    /// Only the labels are HTML-encoded, because they land in element text and the placeholder and
    /// aria-label attributes. The JSON goes in as is: it sits in a script element of type
    /// application/json and is read back through JSON.parse of its text content. The JSON is
    /// substituted last, so marker-like text inside entry names is not rewritten by the earlier
    /// replacements.
    /// </summary>
    private static string BuildDocument(string json, ArchiveFileListHtmlData data)
    {
        // In the page, the search box filters case-insensitively on fullName as a substring. The
        // folder tab builds its tree from each fullName split on / or \, drops the last segment
        // and skips empty ones. For example, "a/b/c.txt" and "a/b/" both give folders a → b.
        // Sibling folders are sorted by localeCompare and start collapsed. Switching to the folder
        // tab hides the column header.
        var title = HtmlEncode(data.ArchiveName);
        var files = HtmlEncode(data.FilesTabTitle);
        var folders = HtmlEncode(data.FoldersTabTitle);
        var search = HtmlEncode(data.SearchPlaceholder);
        var noFiles = HtmlEncode(data.NoFilesText);
        var loading = HtmlEncode(data.LoadingText);
        // This is a raw literal without interpolation, so CSS and script braces stay literal and
        // only the {{...}} markers are replaced. The page shows the first 50 matching rows at once
        // and, past 50 entries, adds 50 more per animation frame behind the loading indicator; a
        // new search stops the frames of the previous one. A
        // copy button appears only on a header line starting with "SHA-256:" and only when a hash
        // was supplied.
        return """
<!doctype html>
<html lang="en"><head><meta charset="utf-8"><meta name="viewport" content="width=device-width,initial-scale=1">
<title>{{title}}</title><style>
:root{color-scheme:light;--accent:#146ebe;--bg:#f5f7fa;--line:#d9e0e8;--text:#17212b;--header-columns:1fr}*{box-sizing:border-box}body{margin:0;background:var(--bg);color:var(--text);font:14px "Segoe UI",Arial,sans-serif}.top{position:sticky;top:0;z-index:2;background:#fff;border-bottom:1px solid var(--line);padding:16px max(20px,calc((100% - 1200px)/2));box-shadow:0 2px 8px #17212b12}.top-row{display:flex;gap:18px;align-items:center;justify-content:space-between}.title{margin:0;font-size:20px;overflow-wrap:anywhere}.search{width:min(340px,45vw);padding:9px 12px;border:1px solid #aebac7;border-radius:5px;font:inherit}.archive-info{line-height:1.45;margin-top:12px;color:#344454}.archive-info-line{min-height:20px}.copy-button{margin-left:7px;border:1px solid #aebac7;border-radius:4px;background:#fff;color:#26445f;padding:2px 6px;cursor:pointer;font:inherit;font-size:12px}.copy-button:hover{background:#e7f1fa}.tabs{margin-top:14px;display:flex;gap:4px}.tab{border:0;border-radius:5px 5px 0 0;padding:9px 16px;background:#e7edf3;color:inherit;font:inherit;cursor:pointer}.tab.active{background:var(--accent);color:#fff}.column-header{margin:12px 20px 0;border:1px solid var(--line);border-radius:6px 6px 0 0;overflow:hidden;background:#f0f4f8}.column-header[hidden]{display:none}.header-row{display:grid;grid-template-columns:var(--header-columns)}.header-cell{padding:10px 14px;font-weight:600;white-space:nowrap;overflow:hidden;text-overflow:ellipsis}.content{max-width:1200px;margin:22px auto;padding:0 20px}.panel[hidden]{display:none}.table-wrap{background:#fff;border:1px solid var(--line);border-radius:7px;overflow:auto}table{width:100%;border-collapse:collapse;table-layout:fixed}th,td{padding:10px 12px;border-bottom:1px solid var(--line);text-align:left;vertical-align:top}#file-table{font-size:13px}td{overflow-wrap:anywhere}.file-icon,.folder-icon{width:16px;height:16px;object-fit:contain;vertical-align:-3px;margin-right:7px}.empty,.preloader{padding:32px;text-align:center;color:#526170}.preloader::after{content:"";display:block;width:26px;height:26px;margin:12px auto;border:3px solid #c2d7ea;border-top-color:var(--accent);border-radius:50%;animation:spin .8s linear infinite}@keyframes spin{to{transform:rotate(360deg)}}.tree{background:#fff;border:1px solid var(--line);border-radius:7px;padding:14px}.tree ul{list-style:none;margin:0;padding-left:22px}.tree li{margin:5px 0}.node{border:0;background:none;font:inherit;color:inherit;padding:3px;cursor:pointer}.node::before{content:"▸";display:inline-block;width:17px;color:var(--accent)}.node.open::before{content:"▾"}.folder-children[hidden]{display:none}@media(max-width:620px){.top-row{align-items:stretch;flex-direction:column}.search{width:100%}.column-header{margin-left:10px;margin-right:10px}.content{padding:0 10px}}
 </style></head><body><header class="top"><div class="top-row"><h1 class="title">{{title}}</h1><input id="search" class="search" type="search" placeholder="{{search}}" aria-label="{{search}}"></div><div id="archive-info" class="archive-info"></div><nav class="tabs"><button class="tab active" data-tab="files">{{files}}</button><button class="tab" data-tab="folders">{{folders}}</button></nav><div id="column-header" class="column-header"></div></header><main class="content"><section id="files-panel" class="panel"><div class="table-wrap"><div id="preloader" class="preloader" hidden>{{loading}}</div><table id="file-table"><tbody></tbody></table><div id="empty" class="empty" hidden>{{noFiles}}</div></div></section><section id="folders-panel" class="panel" hidden><div id="tree" class="tree"></div></section></main><script id="archive-data" type="application/json">{{json}}</script><script>
const data=JSON.parse(document.getElementById('archive-data').textContent),large=data.entries.length>50,table=document.getElementById('file-table'),rowBody=table.tBodies[0],columnHeader=document.getElementById('column-header'),preloader=document.getElementById('preloader'),empty=document.getElementById('empty'),archiveInfo=document.getElementById('archive-info');for(const line of data.headerText.split('\n')){const item=document.createElement('div');item.className='archive-info-line';item.textContent=line;if(line.startsWith('SHA-256:')&&data.sha256){const copy=document.createElement('button');copy.className='copy-button';copy.type='button';copy.textContent='⧉';copy.title=data.copyShaLabel;copy.setAttribute('aria-label',data.copyShaLabel);copy.onclick=async()=>{try{if(navigator.clipboard?.writeText)await navigator.clipboard.writeText(data.sha256);else{const area=document.createElement('textarea');area.value=data.sha256;document.body.append(area);area.select();document.execCommand('copy');area.remove()}copy.title=data.copiedShaLabel;setTimeout(()=>copy.title=data.copyShaLabel,1500)}catch{}};item.append(copy)}archiveInfo.append(item)}document.documentElement.style.setProperty('--header-columns',data.columns.map(column=>`${column.weight||1}fr`).join(' '));const headerRow=document.createElement('div');headerRow.className='header-row';data.columns.forEach(c=>{const cell=document.createElement('div');cell.className='header-cell';cell.textContent=c.title;headerRow.append(cell)});columnHeader.append(headerRow);const totalWeight=data.columns.reduce((sum,column)=>sum+(column.weight||1),0),group=document.createElement('colgroup');data.columns.forEach(column=>{const col=document.createElement('col');col.style.width=`${100*(column.weight||1)/totalWeight}%`;group.append(col)});table.prepend(group);
function value(entry,column){return entry.values?.[column.index]??''}let renderRun=0;function renderFiles(filter=''){const run=++renderRun,query=filter.toLocaleLowerCase(),entries=data.entries.filter(e=>(e.fullName??'').toLocaleLowerCase().includes(query));rowBody.replaceChildren();empty.hidden=entries.length!==0;table.hidden=entries.length===0;if(!entries.length){preloader.hidden=true;return}let pos=0;const add=()=>{if(run!==renderRun)return;const end=Math.min(pos+(large?50:entries.length),entries.length);for(;pos<end;pos++){const tr=document.createElement('tr');data.columns.forEach((c,index)=>{const td=document.createElement('td');if(index===0&&data.fileIcon){const icon=document.createElement('img');icon.className='file-icon';icon.src=data.fileIcon;icon.alt='';td.append(icon)}td.append(value(entries[pos],c));tr.append(td)});rowBody.append(tr)}if(pos<entries.length)requestAnimationFrame(add);else preloader.hidden=true};preloader.hidden=!large;add()}function tree(){const root={children:new Map};for(const entry of data.entries){let node=root;for(const part of (entry.fullName??'').split(/[\\/]/).slice(0,-1).filter(Boolean)){if(!node.children.has(part))node.children.set(part,{children:new Map});node=node.children.get(part)}}const out=document.getElementById('tree'),label=document.createElement('strong');if(data.folderIcon){const icon=document.createElement('img');icon.className='folder-icon';icon.src=data.folderIcon;icon.alt='';label.append(icon)}label.append(data.folderRootName);out.append(label);const make=n=>{const ul=document.createElement('ul');for(const [name,child] of [...n.children].sort((a,b)=>a[0].localeCompare(b[0]))){const li=document.createElement('li'),button=document.createElement('button'),kids=make(child);button.className='node';if(data.folderIcon){const icon=document.createElement('img');icon.className='folder-icon';icon.src=data.folderIcon;icon.alt='';button.append(icon)}button.append(name);button.onclick=()=>{const open=kids.hidden;kids.hidden=!open;button.classList.toggle('open',open)};kids.className='folder-children';kids.hidden=true;li.append(button,kids);ul.append(li)}return ul};out.append(make(root))}document.querySelectorAll('.tab').forEach(button=>button.onclick=()=>{const files=button.dataset.tab==='files';document.querySelectorAll('.tab').forEach(x=>x.classList.toggle('active',x===button));document.getElementById('files-panel').hidden=!files;document.getElementById('folders-panel').hidden=files;columnHeader.hidden=!files});document.getElementById('search').oninput=e=>renderFiles(e.target.value);renderFiles();tree();
</script></body></html>
""".Replace("{{title}}", title)
                .Replace("{{files}}", files)
                .Replace("{{folders}}", folders)
                .Replace("{{search}}", search)
                .Replace("{{noFiles}}", noFiles)
                .Replace("{{loading}}", loading)
                .Replace("{{json}}", json);
    }

    /// <summary>
    /// Null becomes an empty string before encoding, so a missing label renders as empty text
    /// rather than failing.
    /// </summary>
    private static string HtmlEncode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);
}

/// <summary>
/// One archive entry, holding display strings alongside raw values such as Timestamp and the byte
/// sizes. The HTML exporter reads FullName directly. The other members reach the page only through
/// column selectors.
/// </summary>
internal sealed class ArchiveFileListPdfEntry
{
    public bool IsDirectory { get; set; }
    /// <summary>
    /// The page splits this on both / and \ to place the entry in the folder tree.
    /// </summary>
    public string FullName { get; set; }
    public string? DateTime { get; set; }
    public DateTime Timestamp { get; set; }
    public string? OriginalSize { get; set; }
    public long OriginalSizeBytes { get; set; }
    public string? PackedSize { get; set; }
    public long PackedSizeBytes { get; set; }
    public string? Ratio { get; set; }
    public string? Crc32 { get; set; }
    public string? Attributes { get; set; }
    public string? Method { get; set; }
    public string? HostOs { get; set; }
    public string? FileType { get; set; }
    public string? Comment { get; set; }
    public bool HasPassword { get; set; }
}

/// <summary>
/// Groups data for a PDF listing, including entries, column definitions, header text, page format,
/// optional image paths and a pre-flattened folder tree.
/// </summary>
internal sealed class ArchiveFileListPdfData
{
    public string ArchiveName { get; set; }
    public string? Author { get; set; }
    public IReadOnlyList<ArchiveFileListPdfEntry> Entries { get; set; }
    public IReadOnlyList<string> ColumnTitles { get; set; }
    public string HeaderText { get; set; }
    public string PageFormat { get; set; }
    public string? BannerPath { get; set; }
    public string? FileIconPath { get; set; }
    public string? FolderIconPath { get; set; }
    public string? FolderTreeTitle { get; set; }
    public string? FolderTreeRootName { get; set; }
    public string? FolderTreeRootIconPath { get; set; }
    public IReadOnlyList<ArchiveFolderTreePdfEntry> FolderTreeEntries { get; set; }
    public IReadOnlyList<ArchiveFileListPdfColumn> Columns { get; set; }
}

/// <summary>
/// One row of a flattened folder tree: its name, depth, whether it is the last sibling, and a flag
/// list per ancestor.
/// </summary>
internal sealed class ArchiveFolderTreePdfEntry
{
    public string Name { get; set; }
    public int Depth { get; set; }
    public bool IsLast { get; set; }
    public IReadOnlyList<bool> AncestorHasNext { get; set; }
}

/// <summary>
/// A column shared by the HTML table. Its selector turns an entry into cell text, and a null
/// selector leaves the cells empty.
/// </summary>
internal sealed class ArchiveFileListPdfColumn
{
    public string Title { get; set; }
    public Func<ArchiveFileListPdfEntry, string> ValueSelector { get; set; }
    /// <summary>
    /// A relative share of the table width: each column gets its weight divided by the sum of all
    /// weights.
    /// </summary>
    public float Weight { get; set; } = 1f;
}

/// <summary>
/// Labels and content for the HTML page. Any string may be null; Export substitutes empty text or
/// the built-in copy labels.
/// </summary>
internal sealed class ArchiveFileListHtmlData
{
    public string ArchiveName { get; set; }
    public string HeaderText { get; set; }
    /// <summary>
    /// The value the copy button puts on the clipboard. It is used instead of the text of the
    /// header line, and a null or empty value means no button appears.
    /// </summary>
    public string? Sha256 { get; set; }
    public string FilesTabTitle { get; set; }
    public string FoldersTabTitle { get; set; }
    public string SearchPlaceholder { get; set; }
    public string NoFilesText { get; set; }
    public string LoadingText { get; set; }
    /// <summary>
    /// The copy button's tooltip and accessible name. After a copy the tooltip shows CopiedShaLabel
    /// for 1.5 seconds, then switches back. If the clipboard API is unavailable, the page falls
    /// back to a temporary textarea, and copy errors are ignored.
    /// </summary>
    public string CopyShaLabel { get; set; }
    public string CopiedShaLabel { get; set; }
    /// <summary>
    /// When null, the tree root shows ArchiveName instead.
    /// </summary>
    public string FolderRootName { get; set; }
    public IReadOnlyList<ArchiveFileListPdfEntry> Entries { get; set; }
    public IReadOnlyList<ArchiveFileListPdfColumn> Columns { get; set; }
}
