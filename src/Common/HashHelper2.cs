/*
 * Holds several helpers used by the reporting code. PaddedReader reads blocks through a
 * RawBlockReader and strips type-2 padding from each one. DataExporter writes a report's result
 * grid to a file in one of three formats, doing all its work from its constructor.
 * FallbackKeyDerivation wraps Rfc2898DeriveBytes and switches to a managed derivation once the
 * native one throws, sharing that decision across every instance. The remaining types are a
 * byte-copying callback wrapper, an array-holding value, a forwarding crypto transform and plain
 * data holders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Reports;

/// <summary>
/// Decodes one padded block per call: the wrapped reader produces a raw block of
/// inner.PayloadLength bytes, and the data after the first zero separator is copied to the caller.
/// </summary>
internal sealed class PaddedReader : IBlockReader, IDisposable
{
    /// <summary>
    /// Owned by this reader; Dispose disposes it and clears the field.
    /// </summary>
    private RawBlockReader inner;
    /// <summary>
    /// One block-sized scratch buffer reused by every DecodeBlock call, so the decoded bytes are
    /// always copied out before the method returns.
    /// </summary>
    private byte[] buffer;
    private readonly int headerLength;
    /// <summary>
    /// Both lengths are fixed at construction from the inner reader, so later changes on the inner
    /// reader are not reflected.
    /// </summary>
    private readonly int payloadLength;

    public PaddedReader(RawBlockReader reader)
    {
        if (reader == null)
        {
            throw new ArgumentNullException();
        }
        // Rejects a reader that reports itself unsupported before any state is set, so a
        // half-built instance never exists.
        if (reader.IsUnsupported())
        {
            throw new NotSupportedException();
        }
        inner = reader;
        buffer = new byte[reader.PayloadLength];
        headerLength = ComputeHeaderLength();
        payloadLength = ComputePayloadLength();
    }

    private int ComputeHeaderLength()
    {
        return inner.HeaderLength;
    }

    private int ComputePayloadLength()
    {
        // DecodeBlock rejects a separator before index 9, so at least 10 bytes precede the data;
        // for a 128-byte block at most 118 bytes can come out.
        return inner.PayloadLength - 10;
    }

    public int HeaderLength
    {
        get
        {
            return headerLength;
        }
    }

    public int PayloadLength
    {
        get
        {
            return payloadLength;
        }
    }

    public int ReadPayload(byte[] input, int offset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        return DecodeBlock(input, offset, length, output, outputOffset, random);
    }

    /// <summary>
    /// Reads the raw block into the shared buffer, checks that byte 0 is 2, finds the first zero
    /// after it and returns the bytes that follow. For a 128-byte block whose first zero after byte
    /// 0 is at index 11, start becomes 12 and 116 bytes are copied.
    /// </summary>
    private int DecodeBlock(byte[] input, int offset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int blockSize = inner.PayloadLength;
        byte[] block = buffer;
        inner.ReadPayload(input, offset, length, block, 0, random);
        byte blockType = block[0];
        // The type check is kept as a bool so the separator search still runs for every block,
        // whatever the type byte holds.
        bool badType = blockType != 2;
        int start = FindSeparator(blockType, block, 0, blockSize);
        // Moves start past the separator; when no zero was found, -1 becomes 0 and fails the
        // length check below.
        start++;
        // Non-short-circuit | evaluates both conditions, so a wrong type byte, a separator before
        // index 9 and a missing separator all throw the same exception.
        if (badType | start < 10)
        {
            throw new InvalidOperationException(StringTable.Get(-371552876));
        }
        // The output array must have room for this many bytes from outputOffset, otherwise
        // BlockCopy throws.
        int count = blockSize - start;
        Buffer.BlockCopy(block, start, output, outputOffset, count);
        return count;
    }

    /// <summary>
    /// Scans from offset + 1 so the type byte at offset is never taken as the separator; returns
    /// the absolute index of the first zero, or -1 when the range has none.
    /// </summary>
    private static int FindSeparator(byte blockType, byte[] data, int offset, int length)
    {
        for (int position = offset + 1; position != offset + length; position++)
        {
            if (data[position] == 0)
            {
                return position;
            }
        }
        return -1;
    }

    /// <summary>
    /// Calling Dispose more than once disposes the inner reader only the first time.
    /// </summary>
    public void Dispose()
    {
        if (inner != null)
        {
            inner.Dispose();
            inner = null;
        }
    }
}

/// <summary>
/// Immutable wrapper that gives an int identifier its own type.
/// </summary>
internal struct ItemId
{
    public readonly int Value;

    public ItemId(int value)
    {
        Value = value;
    }
}

/// <summary>
/// Holds a private copy of a byte range together with the callback it belongs to.
/// </summary>
internal sealed class CopiedSegment : CompletionCallback
{
    private readonly CompletionCallback inner;
    private readonly byte[] data;

    /// <summary>
    /// Copies the whole array by passing offset 0 and the array's full length to the main
    /// constructor.
    /// </summary>
    public CopiedSegment(CompletionCallback inner, byte[] data) : this(inner, data, 0, data.Length)
    {
    }

    public CopiedSegment(CompletionCallback inner, byte[] data, int offset, int length)
    {
        if (inner == null)
        {
            throw new ArgumentNullException(StringTable.Get(-371552782));
        }
        if (data == null)
        {
            throw new ArgumentNullException(StringTable.Get(-371555359));
        }
        this.inner = inner;
        // The range is copied at construction, so later changes to the caller's array do not reach
        // this object; an offset or length outside the array makes Array.Copy throw.
        this.data = new byte[length];
        Array.Copy(data, offset, this.data, 0, length);
    }

    /// <summary>
    /// Returns a fresh clone on each call, so callers cannot alter the stored bytes.
    /// </summary>
    public byte[] CopyData()
    {
        return (byte[])data.Clone();
    }

    public CompletionCallback GetInner()
    {
        return inner;
    }
}

/// <summary>
/// Exports the rows of a report request's result grid, skipping marked columns, then offers to open
/// the written file.
/// </summary>
internal sealed class DataExporter
{
    private ReportRequest request;
    private string path;
    private string format;
    private Formatter formatter = new Formatter();
    /// <summary>
    /// The localizer is built from a setting read when the instance is created and translates every
    /// dialog title and message.
    /// </summary>
    private readonly Localizer localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));

    public DataExporter(ReportRequest request, string path, string format)
    {
        this.request = request;
        this.path = path;
        this.format = format;
        // Export runs inside the constructor, so creating an instance writes the file and shows
        // its dialogs immediately.
        Export();
    }

    /// <summary>
    /// Any exception from a writer or from opening the file is caught and shown as an error dialog,
    /// so none reaches the constructor's caller.
    /// </summary>
    private void Export()
    {
        try
        {
            // When the archive service refuses the path, nothing is written and only an error
            // message naming the path is shown.
            if (ArchiveService.CanWrite(path))
            {
                if (format == StringTable.Get(-371683798))
                {
                    ExportMarkup(path);
                }
                else if (format == StringTable.Get(-371683823))
                {
                    ExportDelimited(path);
                }
                else if (format == StringTable.Get(-371501824))
                {
                    ExportSpreadsheet(path);
                }
                // Runs after the chosen writer finishes; a confirmed answer opens the file through
                // the shell with its associated program.
                if (MessageDialog.Confirm(request.Owner, localizer.Translate(StringTable.Get(-371501357)), string.Format(localizer.Translate(StringTable.Get(-371501362)), path), MessageKind.Question))
                {
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                }
            }
            else
            {
                MessageDialog.Show(request.Owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371683833)), path), MessageKind.Error);
            }
        }
        catch (Exception ex)
        {
            MessageDialog.Show(request.Owner, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
        }
    }

    /// <summary>
    /// Fills a hidden worksheet through COM interop, saves it under fileName, quits the application
    /// and releases the COM references.
    /// </summary>
    private void ExportSpreadsheet(string fileName)
    {
        SpreadsheetApplication application = new SpreadsheetApplication();
        if (application == null)
        {
            MessageDialog.Show(request.Owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371501320)), MessageKind.Error);
            return;
        }
        // Worksheet cell indexes are 1-based: headers go in row 1 and records start in row 2.
        int row = 1;
        object missing = Missing.Value;
        ((IDocumentView)application).Visible = false;
        IDefaultItem workbook = ((IDocumentView)application).Workbooks.Add(missing);
        Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[1];
        int cell = 1;
        // The header loop and the data loop apply the same column filter, so each value lands
        // under its own header.
        for (int column = 0; column < request.Columns.Count; column++)
        {
            // A column whose Field contains this marker string is left out of the export; all
            // three writers apply the same test.
            if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
            {
                sheet.Cells[row, cell++] = request.Columns[column].Header;
            }
        }
        row++;
        for (int item = 0; item < request.ResultGrid.Items.Count; item++)
        {
            IDataRecord record = (IDataRecord)request.ResultGrid.Items[item];
            cell = 1;
            for (int column = 0; column < request.Columns.Count; column++)
            {
                if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
                {
                    sheet.Cells[row, cell++] = request.FormatCell(record, request.Columns[column].Field);
                }
            }
            row++;
        }
        // Sizes each column to its content after all cells are filled.
        sheet.Columns.AutoFit();
        ((IApplicationHost)workbook).SaveAs(fileName, WorkbookFormat.xlWorkbookNormal, missing, missing, missing, missing, ItemKind.xlExclusive, missing, missing, missing, missing, missing);
        ((IApplicationHost)workbook).Close(true, missing, missing);
        ((IDocumentView)application).Quit();
        // The COM references are released after Quit in the order sheet, workbook, application.
        if (Marshal.IsComObject(sheet)) Marshal.ReleaseComObject(sheet);
        if (Marshal.IsComObject(workbook)) Marshal.ReleaseComObject(workbook);
        if (Marshal.IsComObject(application)) Marshal.ReleaseComObject(application);
    }

    private void ExportDelimited(string fileName)
    {
        // If Open fails, the method returns without writing and without a message.
        BufferedFile file = new BufferedFile(fileName, 512);
        if (file.Open(FileMode.Create))
        {
            try
            {
                // The whole output is built in memory as one string and written in a single call.
                string text = string.Empty;
                for (int column = 0; column < request.Columns.Count; column++)
                {
                    if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
                    {
                        // Every header is followed by the separator, including the last one, so
                        // each line ends with a separator before the line terminator.
                        text = text + request.Columns[column].Header + StringTable.Get(-371544408);
                    }
                }
                // Ends the header line before the data rows start.
                text += StringTable.Get(-371488770);
                for (int item = 0; item < request.ResultGrid.Items.Count; item++)
                {
                    IDataRecord record = (IDataRecord)request.ResultGrid.Items[item];
                    for (int column = 0; column < request.Columns.Count; column++)
                    {
                        if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
                        {
                            text = text + request.FormatCell(record, request.Columns[column].Field) + StringTable.Get(-371544408);
                        }
                    }
                    text += StringTable.Get(-371488770);
                }
                file.Write(text, 0, text.Length);
            }
            finally
            {
                file.Close();
            }
        }
    }

    /// <summary>
    /// Builds a single table: a title from the request, one header row, then one row per grid
    /// record, each cell formatted according to the column's data type.
    /// </summary>
    private void ExportMarkup(string fileName)
    {
        BufferedFile file = new BufferedFile(fileName, 512);
        if (file.Open(FileMode.Create))
        {
            try
            {
                string titleFormat = StringTable.Get(-371684879);
                string afterTitle = StringTable.Get(-371502810);
                string tableStart = StringTable.Get(-371502807);
                string tableEnd = StringTable.Get(-371502840);
                string rowStart = StringTable.Get(-371502889);
                string rowEnd = StringTable.Get(-371502886);
                string headerCellFormat = StringTable.Get(-371502900);
                string textCellFormat = StringTable.Get(-371502917);
                string numberCellFormat = StringTable.Get(-371502954);
                string cellFormat = StringTable.Get(-371684981);
                string text = string.Empty;
                text += StringTable.Get(-371685013);
                text += string.Format(titleFormat, request.GetTitle());
                text += afterTitle;
                text += tableStart;
                text += rowStart;
                for (int column = 0; column < request.Columns.Count; column++)
                {
                    if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
                    {
                        text += string.Format(headerCellFormat, request.Columns[column].Header);
                    }
                }
                text += rowEnd;
                for (int item = 0; item < request.ResultGrid.Items.Count; item++)
                {
                    text += rowStart;
                    IDataRecord record = (IDataRecord)request.ResultGrid.Items[item];
                    for (int column = 0; column < request.Columns.Count; column++)
                    {
                        if (!request.Columns[column].Field.Contains(StringTable.Get(-371555223)))
                        {
                            string value = request.FormatCell(record, request.Columns[column].Field);
                            // Empty values are handled first, so the date and number branches
                            // never receive an empty string; they are written with a fixed
                            // placeholder in the text-cell format.
                            if (value == string.Empty)
                            {
                                text += string.Format(textCellFormat, StringTable.Get(-371549952));
                            }
                            else if (request.Columns[column].DataType == StringTable.Get(-371555547))
                            {
                                text += string.Format(textCellFormat, formatter.ParseDate(value).ToLongDateString());
                            }
                            else if (request.Columns[column].DataType == StringTable.Get(-371548330))
                            {
                                // Numeric columns have every '.' replaced by ',', so "12.5" is
                                // written as "12,5".
                                text += string.Format(numberCellFormat, value.Replace('.', ','));
                            }
                            else
                            {
                                text += string.Format(cellFormat, value);
                            }
                        }
                    }
                    text += rowEnd;
                }
                text += tableEnd;
                file.Write(text, 0, text.Length);
            }
            finally
            {
                file.Close();
            }
        }
    }
}

/// <summary>
/// Derives key bytes with Rfc2898DeriveBytes and switches to ManagedKeyDerivation, using the same
/// password, salt and iteration count, when the native class throws.
/// </summary>
internal sealed class FallbackKeyDerivation : DeriveBytes
{
    /// <summary>
    /// Shared by every instance: once any instance sees the native derivation throw, later
    /// instances skip it and go straight to the managed one.
    /// </summary>
    private static volatile bool nativeFailed;
    private DeriveBytes derivation;
    private readonly byte[] password;
    private readonly byte[] salt;
    private readonly int iterations;

    public FallbackKeyDerivation(byte[] password, byte[] salt, int iterations)
    {
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;
        // If the native constructor throws, the flag is set and the managed derivation is built
        // just below.
        if (!nativeFailed)
        {
            try
            {
                derivation = new Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                nativeFailed = true;
            }
        }
        if (derivation == null)
        {
            derivation = new ManagedKeyDerivation(password, salt, iterations);
        }
    }

    /// <summary>
    /// When the native call throws or was already marked as failed, a new managed derivation is
    /// created, so its output starts from the beginning of its own byte stream rather than
    /// continuing the earlier one.
    /// </summary>
    public override byte[] GetBytes(int count)
    {
        byte[] result = null;
        // Another instance may set the flag after this one built its native derivation; in that
        // case this call skips the native object and replaces it.
        if (!nativeFailed)
        {
            try
            {
                result = derivation.GetBytes(count);
            }
            catch
            {
                nativeFailed = true;
            }
        }
        if (result == null)
        {
            // Creates the managed derivation only once; later calls keep reading from the same
            // managed object.
            if (!(derivation is ManagedKeyDerivation))
            {
                derivation = new ManagedKeyDerivation(password, salt, iterations);
            }
            result = derivation.GetBytes(count);
        }
        return result;
    }

    /// <summary>
    /// Reset is not supported; a new instance is needed to restart the byte stream.
    /// </summary>
    public override void Reset()
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Label starts as an empty string rather than null.
/// </summary>
public sealed class ColorEntry
{
    public Shared.ColorFunc ColorFunction;
    public string Label = string.Empty;
}

/// <summary>
/// Value of kind 5 that holds a reference to an Array.
/// </summary>
internal sealed class ArrayValue : ValueBase2
{
    private Array array;

    /// <summary>
    /// Kind code 5 identifies this type; AssignFrom checks the same code.
    /// </summary>
    public ArrayValue() : base(5)
    {
    }

    public Array GetArray()
    {
        return array;
    }

    public void SetArray(Array value)
    {
        array = value;
    }

    public override object Value
    {
        get
        {
            return GetArray();
        }
        set
        {
            SetArray((Array)value);
        }
    }

    /// <summary>
    /// The copy shares the same Array instance; the elements are not duplicated.
    /// </summary>
    public override ValueBase2 Clone()
    {
        ArrayValue copy = new ArrayValue();
        copy.SetArray(array);
        copy.SetFlags(GetFlags());
        return copy;
    }

    /// <summary>
    /// Accepts an ArrayValue (kind 5) or an ObjectValue (kind 7) whose value is an Array; any other
    /// kind throws ArgumentOutOfRangeException.
    /// </summary>
    public override ValueBase2 AssignFrom(ValueBase2 other)
    {
        // Flags are copied before the kind is checked, so they are already overwritten when an
        // unsupported kind throws.
        SetFlags(other.GetFlags());
        switch (other.GetKind())
        {
            case 5:
                SetArray(((ArrayValue)other).GetArray());
                break;
            // A kind-7 value that does not hold an Array makes the cast throw
            // InvalidCastException.
            case 7:
                SetArray((Array)((ObjectValue)other).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}

/// <summary>
/// Exposes an ICryptoTransform through BlockTransformBase by forwarding each member to it
/// unchanged.
/// </summary>
internal sealed class CryptoTransformAdapter : BlockTransformBase
{
    private ICryptoTransform transform;

    public CryptoTransformAdapter(ICryptoTransform transform)
    {
        this.transform = transform;
    }

    /// <summary>
    /// Disposing the adapter disposes the wrapped transform, so the adapter owns it.
    /// </summary>
    public override void Dispose()
    {
        transform.Dispose();
    }

    public override bool CanReuseTransform
    {
        get
        {
            return transform.CanReuseTransform;
        }
    }

    public override int InputBlockSize
    {
        get
        {
            return transform.InputBlockSize;
        }
    }

    public override int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        return transform.TransformBlock(input, inputOffset, inputCount, output, outputOffset);
    }

    public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount)
    {
        return transform.TransformFinalBlock(input, inputOffset, inputCount);
    }
}

/// <summary>
/// Plain holder for one record's fields; the setters store values unchecked.
/// </summary>
public sealed class RecordInfo
{
    private string key;
    private string title;
    private string group;
    private string owner;
    private int priority;
    private string note;
    private string source;

    public string GetKey()
    {
        return key;
    }

    public void SetKey(string value)
    {
        key = value;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public string GetGroup()
    {
        return group;
    }

    public void SetGroup(string value)
    {
        group = value;
    }

    public string GetOwner()
    {
        return owner;
    }

    public void SetOwner(string value)
    {
        owner = value;
    }

    public int GetPriority()
    {
        return priority;
    }

    public void SetPriority(int value)
    {
        priority = value;
    }

    public string GetNote()
    {
        return note;
    }

    public void SetNote(string value)
    {
        note = value;
    }

    public string GetSource()
    {
        return source;
    }

    public void SetSource(string value)
    {
        source = value;
    }
}


/// <summary>
/// Holds a table name with its description and a checked state.
/// </summary>
public sealed class TableOption
{
    private string description;
    private string table;
    private bool isChecked;

    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }

    public string Table
    {
        get
        {
            return table;
        }
        set
        {
            table = value;
        }
    }

    public bool Checked
    {
        get
        {
            return isChecked;
        }
        set
        {
            isChecked = value;
        }
    }
}

/// <summary>
/// Plain holder for a label and six measurements; the setters store values unchecked.
/// </summary>
public sealed class Dimensions
{
    private string label;
    private double length;
    private double height;
    private double depth;
    private double weight;
    private double radius;
    private double angle;

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public double GetLength()
    {
        return length;
    }

    public void SetLength(double value)
    {
        length = value;
    }

    public double GetHeight()
    {
        return height;
    }

    public void SetHeight(double value)
    {
        height = value;
    }

    public double GetDepth()
    {
        return depth;
    }

    public void SetDepth(double value)
    {
        depth = value;
    }

    public double GetWeight()
    {
        return weight;
    }

    public void SetWeight(double value)
    {
        weight = value;
    }

    public double GetRadius()
    {
        return radius;
    }

    public void SetRadius(double value)
    {
        radius = value;
    }

    public double GetAngle()
    {
        return angle;
    }

    public void SetAngle(double value)
    {
        angle = value;
    }
}
