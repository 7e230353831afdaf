// Stand-in for Excel's file formats (Microsoft.Office.Interop.Excel): a workbook is saved in the
// stand-in's own tab-separated text form (sheets, cells' values, formulas, number formats and
// comments, names) and read back from it; no other format is read.
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    internal static class WorkbookFile
    {
        public static void Save(Workbook workbook, string path)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)))) return;
            using var writer = new System.IO.StreamWriter(path);
            foreach (var sheet in workbook.Worksheets.Items)
            {
                writer.WriteLine(string.Join("\t", "sheet", Escape(sheet.Name)));
                foreach (var kv in sheet.Store.OrderBy(k => k.Key))
                {
                    var cell = kv.Value;
                    var (type, text) = cell.Value switch
                    {
                        null => ("n", string.Empty),
                        double d => ("d", d.ToString("R", CultureInfo.InvariantCulture)),
                        bool b => ("b", b.ToString()),
                        DateTime t => ("t", t.ToString("o", CultureInfo.InvariantCulture)),
                        IConvertible c when c.GetTypeCode() is >= TypeCode.SByte and <= TypeCode.Decimal => ("d", Convert.ToDouble(c, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture)),
                        var o => ("s", Convert.ToString(o, CultureInfo.InvariantCulture)),
                    };
                    writer.WriteLine(string.Join("\t", "cell", kv.Key.Item1, kv.Key.Item2, type, Escape(text), Escape(cell.Formula), Escape(Convert.ToString(cell.NumberFormat, CultureInfo.InvariantCulture)), Escape(cell.Comment?.Text())));
                }
            }
            foreach (var name in workbook.AllNames)
                writer.WriteLine(string.Join("\t", "name", Escape(name.ShortName), Escape(name.Parent is Worksheet s ? s.Name : string.Empty), Escape((string)name.RefersTo)));
        }

        public static void Load(Workbook workbook, string path)
        {
            if (!System.IO.File.Exists(path)) return;
            Worksheet sheet = null;
            var first = (Worksheet)workbook.Worksheets[1];
            foreach (var line in System.IO.File.ReadAllLines(path))
            {
                var f = line.Split('\t').Select(Unescape).ToArray();
                switch (f[0])
                {
                    case "sheet":
                        sheet = sheet == null ? first : (Worksheet)workbook.Worksheets.Add(After: sheet);
                        sheet.Name = f[1];
                        break;
                    case "cell":
                        var cell = sheet.Cell(int.Parse(f[1], CultureInfo.InvariantCulture), int.Parse(f[2], CultureInfo.InvariantCulture), true);
                        cell.Value = f[3] switch
                        {
                            "d" => double.Parse(f[4], CultureInfo.InvariantCulture),
                            "b" => bool.Parse(f[4]),
                            "t" => DateTime.Parse(f[4], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                            "s" => f[4],
                            _ => null,
                        };
                        cell.Formula = string.IsNullOrEmpty(f[5]) ? null : f[5];
                        cell.NumberFormat = f[6];
                        if (!string.IsNullOrEmpty(f[7])) cell.Comment = new Comment(f[7]) { Owner = new Range(sheet, new Zone(int.Parse(f[1], CultureInfo.InvariantCulture), int.Parse(f[2], CultureInfo.InvariantCulture), int.Parse(f[1], CultureInfo.InvariantCulture), int.Parse(f[2], CultureInfo.InvariantCulture))) };
                        break;
                    case "name":
                        var owner = string.IsNullOrEmpty(f[2]) ? workbook.Names : ((Worksheet)workbook.Worksheets[f[2]]).Names;
                        owner.Add(f[1], ((Worksheet)workbook.Worksheets[1]).ParseRange(f[3]));
                        break;
                }
            }
            workbook.ActiveSheet = first;
        }

        private static string Escape(string text) => (text ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string text)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    sb.Append(text[i] switch { 't' => '\t', 'n' => '\n', 'r' => '\r', var c => c });
                }
                else sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}
