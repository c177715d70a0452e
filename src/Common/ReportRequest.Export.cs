using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

/// <summary>
/// A lista exportja (DataExporter): a rács sorai, az oszlopok a mezőnevükkel, feliratukkal és adattípusukkal,
/// és egy sor egy mezőjének szövege.
/// </summary>
public partial class ReportRequest
{
    List<ListColumn> listColumns;
    List<DbDataRecord> listColumnsRows;

    /// <summary>A lista sorainak exportja fájlba a választott formában (táblázat, HTML, tagolt szöveg)</summary>
    public void Export(string p_Path, string p_Format)
    {
        new DataExporter(this, p_Path, p_Format);
    }

    /// <summary>A lista rácsa (a sorai a rács sorrendjében)</summary>
    public Reports.KeyAwareDataGrid ResultGrid { get { return dbz; } }

    /// <summary>
    /// A lista oszlopai a definíció szerint (definíció nélkül a nézet összes mezője); az adattípusuk a sorok
    /// mezőiből: D dátum, N szám, C szöveg
    /// </summary>
    public List<ListColumn> Columns
    {
        get
        {
            if (listColumns != null && listColumnsRows == rows)
                return listColumns;
            listColumnsRows = rows;
            listColumns = new List<ListColumn>();
            DbDataRecord first = rows.Count > 0 ? rows[0] : null;
            if (columns.Count > 0)
                foreach (string[] definition in columns)
                    listColumns.Add(new ListColumn { Field = definition[0], Header = definition[1], DataType = ColumnType(first, definition[0]) });
            else if (first != null)
                for (int i = 0; i < first.FieldCount; i++)
                    listColumns.Add(new ListColumn { Field = first.GetName(i), Header = first.GetName(i), DataType = ColumnType(first, first.GetName(i)) });
            return listColumns;
        }
    }

    /// <summary>A mező adattípusa a sor mezőjének típusából vagy a deklarált típusából (DATE, DECIMAL)</summary>
    static string ColumnType(DbDataRecord p_Row, string p_Field)
    {
        int index = p_Row == null ? -1 : FieldIndex(p_Row, p_Field);
        if (index < 0)
            return StringTable.Get(-371555410);
        Type type = p_Row.GetFieldType(index);
        string declared = p_Row.GetDataTypeName(index) ?? string.Empty;
        if (type == typeof(DateTime) || declared.StartsWith("DATE", StringComparison.OrdinalIgnoreCase))
            return StringTable.Get(-371555547);
        if (declared.StartsWith("DECIMAL", StringComparison.OrdinalIgnoreCase) || type == typeof(decimal) || type == typeof(double)
            || type == typeof(float) || type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte)
            || type == typeof(ulong) || type == typeof(uint) || type == typeof(ushort) || type == typeof(sbyte))
            return StringTable.Get(-371548330);
        return StringTable.Get(-371555410);
    }

    static int FieldIndex(IDataRecord p_Record, string p_Field)
    {
        for (int i = 0; i < p_Record.FieldCount; i++)
            if (string.Equals(p_Record.GetName(i), p_Field, StringComparison.OrdinalIgnoreCase))
                return i;
        return -1;
    }

    /// <summary>Egy sor egy mezőjének értéke szövegként (dátum éééé-hh-nn, szám tizedesponttal; üres, ha nincs ilyen mező)</summary>
    public string FormatCell(IDataRecord p_Record, string p_Field)
    {
        int index = p_Record == null ? -1 : FieldIndex(p_Record, p_Field);
        return index < 0 ? string.Empty : Shared.MyQuery.AsText(p_Record.GetValue(index));
    }
}
