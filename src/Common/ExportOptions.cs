/// <summary>
/// A mutable bag of export settings with no validation. Strings start as null and flags start as
/// false until set. SourcePath and Prefix are get/set method pairs overloaded by name. The other
/// settings are ordinary properties.
/// </summary>
public sealed class ExportOptions
{
    private string sourcePath;
    private string outputPath;
    private string prefix;
    private string pattern;
    private string comment;
    private bool isEnabled;
    private bool isHidden;
    private bool isReadOnly;
    private bool isRecursive;
    private bool isVerbose;

    /// <summary>
    /// Read with SourcePath() and assigned with SourcePath(value). Property syntax does not work
    /// for this member.
    /// </summary>
    public string SourcePath() => this.sourcePath;

    public void SourcePath(string value) => this.sourcePath = value;

    public string OutputPath
    {
        get => this.outputPath;
        set => this.outputPath = value;
    }

    public string Prefix() => this.prefix;

    public void Prefix(string value) => this.prefix = value;

    public string Pattern
    {
        get => this.pattern;
        set => this.pattern = value;
    }

    public string Comment
    {
        get => this.comment;
        set => this.comment = value;
    }

    public bool IsEnabled
    {
        get => this.isEnabled;
        set => this.isEnabled = value;
    }

    public bool IsHidden
    {
        get => this.isHidden;
        set => this.isHidden = value;
    }

    public bool IsReadOnly
    {
        get => this.isReadOnly;
        set => this.isReadOnly = value;
    }

    public bool IsRecursive
    {
        get => this.isRecursive;
        set => this.isRecursive = value;
    }

    public bool IsVerbose
    {
        get => this.isVerbose;
        set => this.isVerbose = value;
    }
}
