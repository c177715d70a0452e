// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): a munkafüzet,
// csak a Főkönyv által hívott tagokkal. A SaveAs a munkalapokat XML-táblázatként (SpreadsheetML 2003,
// az Excel "XML-táblázat" formája, amelyet az Excel és a LibreOffice is megnyit) írja ki.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A munkafüzet műveletei</summary>
    public interface _Workbook
    {
        /// <summary>A munkafüzet munkalapjai</summary>
        Sheets Worksheets { get; }

        /// <summary>Mentés a megadott néven és formában; a többi paraméter (jelszavak, biztonsági másolat,
        /// ütközés, legutóbbi fájlok, kódlap) a helyettesítőben hatástalan</summary>
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local);

        /// <summary>Bezárás; SaveChanges igaz: a mentetlen változások mentése (a Filename nevén, ha van)</summary>
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    /// <summary>Egy munkafüzet</summary>
    public class Workbook : _Workbook
    {
        private readonly Workbooks owner;
        private string fullName;

        internal Workbook(Workbooks owner)
        {
            this.owner = owner;
            Worksheets = new Sheets(this);
        }

        public Sheets Worksheets { get; }

        /// <summary>Változott-e a munkafüzet a legutóbbi mentés óta</summary>
        internal bool Changed { get; set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            if (!(Filename is string path) || path.Length == 0)
                throw new ArgumentException("Filename");
            if (!IsMissing(FileFormat) && !(FileFormat is XlFileFormat format && format == XlFileFormat.xlWorkbookNormal))
                throw new NotSupportedException("FileFormat " + FileFormat);
            Write(Path.GetFullPath(path));
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool save && save && Changed)
            {
                string path = Filename as string ?? fullName;
                if (string.IsNullOrEmpty(path))
                    throw new InvalidOperationException("Filename");
                Write(Path.GetFullPath(path));
            }
            owner.Remove(this);
        }

        private static bool IsMissing(object value) => value == null || value is Missing;

        private void Write(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            using (XmlWriter xml = XmlWriter.Create(stream, settings))
            {
                const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
                xml.WriteStartDocument();
                xml.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                xml.WriteStartElement(string.Empty, "Workbook", ss);
                xml.WriteAttributeString("xmlns", "ss", null, ss);
                foreach (Worksheet sheet in Worksheets.Items)
                {
                    xml.WriteStartElement(string.Empty, "Worksheet", ss);
                    xml.WriteAttributeString("ss", "Name", ss, sheet.Name);
                    xml.WriteStartElement(string.Empty, "Table", ss);
                    foreach (var width in sheet.ColumnWidths)
                    {
                        xml.WriteStartElement(string.Empty, "Column", ss);
                        xml.WriteAttributeString("ss", "Index", ss, width.Key.ToString(CultureInfo.InvariantCulture));
                        xml.WriteAttributeString("ss", "Width", ss, width.Value.ToString("0.##", CultureInfo.InvariantCulture));
                        xml.WriteEndElement();
                    }
                    foreach (var row in sheet.Rows)
                    {
                        xml.WriteStartElement(string.Empty, "Row", ss);
                        xml.WriteAttributeString("ss", "Index", ss, row.Key.ToString(CultureInfo.InvariantCulture));
                        foreach (var cell in row.Value)
                        {
                            xml.WriteStartElement(string.Empty, "Cell", ss);
                            xml.WriteAttributeString("ss", "Index", ss, cell.Key.ToString(CultureInfo.InvariantCulture));
                            xml.WriteStartElement(string.Empty, "Data", ss);
                            xml.WriteAttributeString("ss", "Type", ss, IsNumber(cell.Value) ? "Number" : "String");
                            xml.WriteString(Convert.ToString(cell.Value, CultureInfo.InvariantCulture));
                            xml.WriteEndElement();
                            xml.WriteEndElement();
                        }
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
                xml.WriteEndDocument();
            }
            fullName = path;
            Changed = false;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }
    }
}
