// A nyomtatott kimutatások típusai több néven: a hívók egy része így, más része úgy írja.
global using ReportColumn = ColumnDefinition;
global using ReportCell = SummaryRow;
global using ReportCell2 = CellBox;
global using PageOrientation = ReportKind;
global using PageOrientation2 = FontUnit;
global using PageMargin = PageSetting;
global using SortOrder = ShowMode;
global using ReportDocument = PageWriter;
global using SourceDocument = PageWriter;
