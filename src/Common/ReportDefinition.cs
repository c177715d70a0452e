using System.Collections.Generic;

public sealed class ReportDefinition
{
    private string name;
    private string code;
    private string header;
    private string footer;
    private string sheet;
    private string path;
    private string exportFormat;
    private List<ReportField2> columns;

    public string GetName()
    {
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public string GetCode()
    {
        return code;
    }

    public void SetCode(string value)
    {
        code = value;
    }

    public string GetHeader()
    {
        return header;
    }

    public void SetHeader(string value)
    {
        header = value;
    }

    public string GetFooter()
    {
        return footer;
    }

    public void SetFooter(string value)
    {
        footer = value;
    }

    public string GetSheet()
    {
        return sheet;
    }

    public void SetSheet(string value)
    {
        sheet = value;
    }

    public string GetPath()
    {
        return path;
    }

    public void SetPath(string value)
    {
        path = value;
    }

    public string GetExportFormat()
    {
        return exportFormat;
    }

    public void SetExportFormat(string value)
    {
        exportFormat = value;
    }

    public List<ReportField2> GetColumns()
    {
        return columns;
    }

    public void SetColumns(List<ReportField2> value)
    {
        columns = value;
    }
}
