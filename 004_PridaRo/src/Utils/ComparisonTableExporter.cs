/*
 * Exports comparison data either as a single self-contained HTML page or as a paginated PDF.
 * SaveHtml fills a text template: it inserts the base64 logo and fonts, the HTML-encoded title and
 * summary, and the serialized data, and an embedded script then builds the table in the browser.
 * SavePdf's local functions share `page`, `y` and `tableTop`. Each page gets a footer, a header
 * and a legend box, then the column headings, and rows are drawn line by line, with a new page
 * started when the next piece does not fit.
 */
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace PridaRo.Utils;

internal static class ComparisonTableExporter
{
    /// <summary>
    /// Used only by SaveHtml; SavePdf reads PdfBranding.LogoBytes directly.
    /// </summary>
    private static byte[] LoadFooterLogo() => PdfBranding.LogoBytes;

    public static void SaveHtml(ComparisonExportData data, string path)
    {
        // The script sizes each column as its share of the summed Widths, so [2,1,1] gives 50%,
        // 25% and 25%. Rows are appended in batches of up to 30. A row takes as many table rows as
        // its largest cell has values, and a single-value cell spans them through rowSpan. With
        // more than 30 rows, an IntersectionObserver loads the next batch when the button comes
        // within 600px of view, and the following batch is prepared at idle time. Otherwise every
        // row is loaded at once.
        var html = """
<!doctype html><html><head><meta charset="utf-8"><meta name="viewport" content="width=device-width"><title>__TITLE__</title>
<style>@font-face{font-family:'Fira Code';src:url(data:font/ttf;base64,__FONT_REGULAR__) format('truetype');font-weight:400;font-style:normal}@font-face{font-family:'Fira Code';src:url(data:font/ttf;base64,__FONT_BOLD__) format('truetype');font-weight:700;font-style:normal}body{font:14px 'Fira Code',monospace;margin:24px;color:#222;background:#fff}header{display:flex;justify-content:space-between;gap:24px}h1{font-size:24px;margin:0 0 14px}.legend{border:1px solid #ccc;border-radius:5px;padding:12px;max-width:50%;display:grid;gap:6px}.value{display:flex;gap:6px;align-items:flex-start;min-height:20px;overflow-wrap:anywhere}.swatch{display:inline-block;width:10px;height:10px;flex:0 0 10px;margin-top:5px;border-radius:2px}.absent{color:#c42b1c;font-weight:700}table{border-collapse:collapse;table-layout:fixed;width:100%;margin-top:20px}th,td{text-align:left;padding:8px;vertical-align:top;overflow-wrap:anywhere}th{background:#f3f3f3;position:sticky;top:0}td{border-bottom:1px solid #eee}.name{display:flex;gap:6px}.icon{width:16px;height:16px}button{margin:16px}</style></head>
<body><header><div><h1>__TITLE__</h1><p>__SUMMARY__</p></div><aside class="legend" id="legend"></aside></header>
<table><colgroup id="columns"></colgroup><thead><tr id="headers"></tr></thead><tbody id="rows"></tbody></table><button id="more" type="button">↓</button>
<footer style="text-align:center;margin-top:20px"><a href="https://app-homepage.example" style="display:inline-flex;flex-direction:column;align-items:center;max-width:100%;color:inherit;text-decoration:none"><img src="data:image/png;base64,__LOGO__" alt="ElmeNex X" style="display:block;width:216px;max-width:100%;height:auto"><strong style="font-size:11px;margin-top:2px">https://app-homepage.example</strong></a></footer>
<template id="font-license">__FONT_LICENSE__</template>
<script id="data" type="application/json">__DATA__</script><script>
const d=JSON.parse(document.getElementById('data').textContent),body=document.getElementById('rows'),more=document.getElementById('more');
function value(v){const e=document.createElement('div');e.className='value'+(v.Absent?' absent':'');const s=document.createElement('span');s.className='swatch';s.style.background=v.Color||'transparent';e.append(s,document.createTextNode(v.Text||''));return e}
d.Legend.forEach(v=>document.getElementById('legend').append(value(v)));
d.Headers.forEach((h,i)=>{const th=document.createElement('th');th.textContent=h;document.getElementById('headers').append(th);const col=document.createElement('col');col.style.width=(100*d.Widths[i]/d.Widths.reduce((a,b)=>a+b,0))+'%';document.getElementById('columns').append(col)});
let index=0,prepared=null,queued=false;const batch=d.Rows.length>30?30:d.Rows.length;
function prepare(){
 const f=document.createDocumentFragment();
 for(let j=index;j<Math.min(index+batch,d.Rows.length);j++){
  const r=d.Rows[j],count=Math.max(1,...r.Cells.map(cell=>cell.length));
  for(let slot=0;slot<count;slot++){
   const tr=document.createElement('tr');
   r.Cells.forEach((cell,c)=>{
    if(cell.length===1&&slot>0)return;
    const td=document.createElement('td');
    if(cell.length===1)td.rowSpan=count;
    if(c===0){
     const wrap=document.createElement('div');wrap.className='name';
     if(r.Icon){const img=new Image();img.className='icon';img.src='data:image/png;base64,'+r.Icon;wrap.append(img)}
     if(cell[0])wrap.append(value(cell[0]));td.append(wrap);
    }else if(cell[slot])td.append(value(cell[slot]));
    tr.append(td);
   });
   f.append(tr);
  }
 }
 return f;
}
function preload(){if(index<d.Rows.length&&!queued){queued=true;(window.requestIdleCallback||((f)=>setTimeout(f,0)))(()=>{prepared=prepare();queued=false})}}
function load(){if(index>=d.Rows.length)return;body.append(prepared||prepare());prepared=null;index=Math.min(index+batch,d.Rows.length);more.hidden=index>=d.Rows.length;preload()}
more.onclick=load;load();if(d.Rows.length>30&&'IntersectionObserver'in window)new IntersectionObserver(e=>{if(e.some(x=>x.isIntersecting))load()},{rootMargin:'600px'}).observe(more);else while(index<d.Rows.length)load();
</script></body></html>
""";
        // Replace substitutes every occurrence, so both title placeholders are filled. The data
        // JSON goes in last, so no later replacement runs over its text. The font license is read
        // from the Fonts folder beside the executable and kept inside a template element, which
        // the page does not render.
        html = html.Replace("__LOGO__", Convert.ToBase64String(LoadFooterLogo()))
            .Replace("__FONT_REGULAR__", Convert.ToBase64String(new ComparisonFontResolver().GetFont("FiraCode-Regular")))
            .Replace("__FONT_BOLD__", Convert.ToBase64String(new ComparisonFontResolver().GetFont("FiraCode-Bold")))
            .Replace("__FONT_LICENSE__", WebUtility.HtmlEncode(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Fonts", "FiraCode-LICENSE.txt"))))
            .Replace("__TITLE__", WebUtility.HtmlEncode(data.Title))
            .Replace("__SUMMARY__", WebUtility.HtmlEncode(data.Summary)).Replace("__DATA__", JsonSerializer.Serialize(data));
        // UTF8Encoding(true) writes a byte order mark before the text.
        System.IO.File.WriteAllText(path, html, new System.Text.UTF8Encoding(true));
    }

    public static void SavePdf(ComparisonExportData data, string path)
    {
        using var pdf = new ComparisonPdfDocument(1190.55f, 841.89f, data.Title);
        var logo = PdfBranding.LogoBytes;
        var headerIcon = System.IO.File.ReadAllBytes(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "png", "comparefile.png"));
        using var logoStream = new MemoryStream(logo);
        using var logoImage = Image.FromStream(logoStream);
        // The logo is scaled to 194 wide, keeping its aspect ratio. A 400×100 image gets height
        // 48.5, so footerLogoY is 764.5 and contentBottom is 738.5. No table content is drawn
        // below contentBottom.
        float logoHeight = 194f * logoImage.Height / logoImage.Width, footerLogoY = 815f - logoHeight - 2f;
        float contentBottom = footerLogoY - 26f;
        // `page` stays -1 until the first AddPage. `y` is the vertical drawing position and grows
        // down the page.
        int page = -1;
        float y = 0f;
        // Column widths are scaled so they sum to 1134, the span between the margins at 28 and
        // 1162. For example, [2,1,1] gives 567, 283.5 and 283.5.
        var widths = data.Widths.Select(w => 1134f * w / data.Widths.Sum()).ToArray();
        float tableTop = 0f;
        // Draws only the page furniture (footer logo, centred footer text, icon, header, summary
        // and page number) and does not move `y`.
        void AddPage()
        {
            page = pdf.AddPage();
            float footerWidth = pdf.MeasureText("https://app-homepage.example", 8, true);
            // 498.275 is (1190.55 − 194) / 2, which centres the logo horizontally.
            pdf.DrawImage(page, logo, 498.275f, footerLogoY, 194f, logoHeight);
            pdf.DrawText(page, "https://app-homepage.example", (1190.55f - footerWidth) / 2f, 815f, 8, true);
            pdf.DrawImage(page, headerIcon, 28f, 24f, 28.5f, 28.5f);
            pdf.DrawHeader(page, data.HeaderPrefix, data.HeaderSubject, 62.5f, 24f); pdf.DrawText(page, data.Summary, 28f, 62f, 10); pdf.DrawText(page, (page + 1).ToString(), 1130f, 815f, 8);
        }
        // Starts a table page: the legend, then the wrapped column headings. It leaves `y` and
        // `tableTop` just below the headings.
        void NewPage()
        {
            AddPage();
            float legendY = 28f;
            foreach (var item in data.Legend)
            foreach (var wrapped in pdf.WrapText(item.Text, 460f))
            {
                // When the next legend line would pass contentBottom, the current box is closed at
                // its height so far and the legend continues on a fresh page.
                if (legendY + 13 + 4 > contentBottom) { pdf.DrawRoundedRectangle(page, 674f, 22f, 488f, legendY - 18, 3f); AddPage(); legendY = 28f; }
                Swatch(item, 680f, legendY); pdf.DrawText(page, wrapped, 693f, legendY, 9f); legendY += 13f;
            }
            pdf.DrawRoundedRectangle(page, 674f, 22f, 488f, legendY - 18, 3f);
            // The table starts at 92, or 18 below the legend if that is lower.
            y = Math.Max(92f, legendY + 18f);
            var lines = data.Headers.Select((header, c) => pdf.WrapText(header, widths[c] - 8f, true).ToArray()).ToArray();
            float headerHeight = lines.Max(lines => lines.Length) * 13f + 9f;
            // If the headings plus one row line cannot fit under the legend, they move to a page
            // without a legend.
            if (y + headerHeight + 13 + 11 > contentBottom) { AddPage(); y = 92f; }
            float x = 28f;
            // The increment runs after c++, so widths[c - 1] adds the width of the column just
            // drawn.
            for (int c = 0; c < widths.Length; c++, x += widths[c - 1])
                for (int slot = 0; slot < lines[c].Length; slot++) pdf.DrawText(page, lines[c][slot], x + 4f, y + slot * 13f, 9f, true);
            // `tableTop` lets the row checks tell whether anything sits under the headings yet.
            // Without that check, a row taller than a page would keep starting new pages.
            y += headerHeight; tableTop = y;
        }
        void Swatch(ComparisonExportValue value, float x, float top)
        {
            // Values without a colour get no swatch.
            if (value.Color is null) return; var color = ColorTranslator.FromHtml(value.Color);
            pdf.FillRectangle(page, x, top + 3f, 7f, 7f, color.R, color.G, color.B);
        }
        NewPage();
        foreach (var row in data.Rows)
        {
            // A row has one slot per value in its fullest cell, and at least one slot.
            int rowLines = Math.Max(1, row.Cells.Max(cell => cell.Length));
            // cells[slot][c] holds the wrapped lines of column c's value at that slot, each tagged
            // with its value and whether it is the first line. Column 0 wraps 32 narrower to leave
            // room for the icon. Unlike the HTML, a single-value cell is shown only in slot 0 and
            // is not spanned.
            var cells = Enumerable.Range(0, rowLines).Select(slot => row.Cells.Select((cell, c) => cell.Skip(slot).Take(1).SelectMany(v => pdf.WrapText(v.Text, widths[c] - (c == 0 ? 32 : 20), v.Absent).Select((line, i) => (v, line, i == 0))).ToArray()).ToArray()).ToArray();
            // Each slot's height is its tallest cell's line count. For example, slots of 2 and 1
            // lines give 3 × 13 + 11 = 50.
            float rowHeight = cells.Sum(columns => Math.Max(1, columns.Max(lines => lines.Length))) * 13 + 11;
            // A row that does not fit moves whole to a new page, unless it is already first under
            // the headings.
            if (y > tableTop && y + rowHeight > contentBottom) NewPage();
            for (int slot = 0; slot < rowLines; slot++)
            {
                var columns = cells[slot]; int lines = Math.Max(1, columns.Max(c => c.Length)); float height = lines * 13 + 11;
                // A slot breaks onto a new page only if it could fit on an empty page. Taller
                // slots fall through to the line check below.
                if (y > tableTop && y + height > contentBottom && height <= contentBottom - tableTop) NewPage();
                for (int line = 0; line < lines; line++)
                {
                    if (y + 13 + 11 > contentBottom) NewPage();
                    float x = 28f;
                    for (int c = 0; c < widths.Length; c++, x += widths[c - 1])
                    {
                        if (line < columns[c].Length)
                        {
                            // The swatch is drawn beside the first wrapped line of a value only.
                            var cell = columns[c][line]; if (cell.Item3) Swatch(cell.Item1, x + 4, y);
                            if (c == 0 && slot == 0 && line == 0 && row.Icon?.Length > 0) pdf.DrawImage(page, row.Icon, x + 3, y, 12, 12);
                            // Absent values pass their flag on and draw in 196, 43, 28, the same
                            // red as the HTML's #c42b1c.
                            pdf.DrawText(page, cell.Item2, x + (c == 0 ? 20 : 15), y, 9, cell.Item1.Absent, cell.Item1.Absent ? (byte)196 : (byte)0, cell.Item1.Absent ? (byte)43 : (byte)0, cell.Item1.Absent ? (byte)28 : (byte)0);
                        }
                    }
                    y += 13;
                }
            }
            // The 5 above and 6 below the separator rule make up the 11 of padding counted in each
            // row's height.
            y += 5; pdf.DrawLine(page, 28, y, 1162, y, .2f); y += 6;
        }
        pdf.Save(path);
    }
}
