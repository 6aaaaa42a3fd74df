// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web.ASPxGridView.Export): the grid
// exporter. It writes the grid's visible data columns and its rows, as the grid shows them, as
// an xls file (an HTML table, which spreadsheet programs open), an RTF table and a PDF file
// (a CJK font that viewers have, STSong-Light, so Chinese text shows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;

namespace DevExpress.Web.ASPxGridView.Export
{
    /// <summary>
    /// 网格导出器：按GridViewID找到网格
    /// </summary>
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
        }

        private List<string[]> Table()
        {
            Control grid = NamingContainer.FindControl(GridViewID) ?? Page.FindControl(GridViewID);
            return ((ASPxGridView)grid).ExportTable();
        }

        /// <summary>
        /// 逐行写出一个HTML表格
        /// </summary>
        public void WriteXls(Stream stream)
        {
            // Writes an HTML table as UTF-8 text, with the header row in th cells, whereas the
            // DevExpress exporter writes a binary Excel workbook that carries the grid's styles.
            Write(stream, Encoding.UTF8.GetBytes("<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\">"));
            List<string[]> table = Table();
            for (int i = 0; i < table.Count; i++)
            {
                string cell = i == 0 ? "th" : "td";
                StringBuilder html = new StringBuilder("<tr>");
                foreach (string text in table[i])
                {
                    html.Append('<').Append(cell).Append('>').Append(text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")).Append("</").Append(cell).Append('>');
                }
                Write(stream, Encoding.UTF8.GetBytes(html.Append("</tr>").ToString()));
            }
            Write(stream, Encoding.UTF8.GetBytes("</table></body></html>"));
        }

        public void WriteRtf(Stream stream)
        {
            // Builds the table by hand, with every cell 1800 twips wide and the SimSun font,
            // whereas DevExpress lays the table out from the grid's own column widths and styles.
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg936\deff0{\fonttbl{\f0 SimSun;}}\f0\fs20 ");
            foreach (string[] row in Table())
            {
                rtf.Append(@"\trowd");
                for (int i = 1; i <= row.Length; i++)
                {
                    rtf.Append(@"\cellx").Append(i * 1800);
                }
                foreach (string text in row)
                {
                    rtf.Append(@"\intbl ");
                    foreach (char c in text)
                    {
                        if (c == '\\' || c == '{' || c == '}')
                        {
                            rtf.Append('\\').Append(c);
                        }
                        else if (c > 127)
                        {
                            rtf.Append(@"\u").Append((short)c).Append('?');
                        }
                        else
                        {
                            rtf.Append(c);
                        }
                    }
                    rtf.Append(@"\cell ");
                }
                rtf.Append(@"\row ");
            }
            rtf.Append('}');
            Write(stream, Encoding.ASCII.GetBytes(rtf.ToString()));
        }

        /// <summary>
        /// 每行一行文本，每页40行；文本用UCS-2编码的十六进制串
        /// </summary>
        public void WritePdf(Stream stream)
        {
            // Puts 40 rows on each page at fixed x positions, with no wrapping and the header only
            // on the first page, whereas the DevExpress exporter lays the grid out through its
            // printing system.
            List<string[]> table = Table();
            int columns = table[0].Length;
            List<string> pages = new List<string>();
            for (int start = 0; start < table.Count; start += 40)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf ");
                int y = 800;
                foreach (string[] row in table.Skip(start).Take(40))
                {
                    for (int i = 0; i < columns; i++)
                    {
                        content.Append("1 0 0 1 ").Append(40 + i * 520 / columns).Append(' ').Append(y).Append(" Tm <");
                        foreach (char c in row[i])
                        {
                            content.Append(((int)c).ToString("X4"));
                        }
                        content.Append("> Tj ");
                    }
                    y -= 18;
                }
                pages.Add(content.Append("ET").ToString());
            }

            List<string> objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (6 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>",
                "<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> /FontDescriptor 5 0 R /W [1 95 500] >>",
                "<< /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [0 -200 1000 900] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 80 >>"
            };
            foreach (string content in pages)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            Write(stream, Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
