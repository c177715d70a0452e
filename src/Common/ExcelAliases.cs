// Az Excel automatizálás típusai (Microsoft.Office.Interop.Excel, a stubs/ExcelInterop helyettesíti) azon a néven,
// ahogy a táblázat-export (DataExporter) írja őket.
global using SpreadsheetApplication = Microsoft.Office.Interop.Excel.Application;
global using IDocumentView = Microsoft.Office.Interop.Excel._Application;
global using IDefaultItem = Microsoft.Office.Interop.Excel.Workbook;
global using IApplicationHost = Microsoft.Office.Interop.Excel._Workbook;
global using WorkbookFormat = Microsoft.Office.Interop.Excel.XlFileFormat;
global using ItemKind = Microsoft.Office.Interop.Excel.XlSaveAsAccessMode;
