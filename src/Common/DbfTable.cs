using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Shared;

/// <summary>
/// Reads and writes a dBase/FoxPro table file and its memo file.
/// </summary>
public sealed class DbfTable
{
    private BufferedFile _dbfFile;
    private BufferedFile _memoFile;
    private int _recordIndex;
    private DbtHeader _memoHeader;
    private string _record;
    private string _emptyRecord;
    private bool _atEnd;
    private bool _atStart;
    private bool _fileLocked;
    private int _lockOffset;
    private int _lockLength;
    private string _fileName;
    private string _memoFileName;
    private string _memoText;
    private bool _isOpen;
    private DbfHeader _header = new DbfHeader();
    private readonly List<DbfField> _fields = new List<DbfField>();
    private byte[] _headerBuffer = new byte[32];
    private byte[] _fieldBuffer = new byte[32];

    /// <summary>A tábla kódlapja: a magyar Windows kódlapja (1250), az eredeti program Encoding.Default-ja; egy betű egy bájt</summary>
    private static class Encoding { public static readonly System.Text.Encoding Default = CodePagesEncodingProvider.Instance.GetEncoding(1250); }

    /// <summary>
    /// Initializes a new instance of the DbfTable class for the specified file.
    /// </summary>
    /// <param name="fileName">The path of the table file.</param>
    public DbfTable(string fileName)
    {
        Initialize(fileName);
    }

    private void Initialize(string fileName)
    {
        _fileName = fileName;
        _memoFileName = fileName.ToLower().Replace(StringTable.Get(-371507688), StringTable.Get(-371507697));
        _dbfFile = new BufferedFile(_fileName, 512);
        _memoFile = new BufferedFile(_memoFileName, 512);
        _memoFile.SetEncoding(Encoding.Default);
        _memoText = string.Empty;
        _atEnd = true;
        _atStart = true;
        _isOpen = false;
        _lockLength = 0;
        _fileLocked = false;
    }

    /// <summary>
    /// Opens the table, reads its header and field descriptors and moves to the first record.
    /// </summary>
    /// <returns><c>true</c> if the table was opened; otherwise, <c>false</c>.</returns>
    public bool Open()
    {
        var result = true;
        if (!_isOpen && !_dbfFile.ald(FileMode.Open))
        {
            return false;
        }

        _dbfFile.ald(0L, SeekOrigin.Begin);
        _fields.Clear();
        _dbfFile.ald(out _headerBuffer, 0, 32);
        DbfField field;
        GCHandle handle = GCHandle.Alloc(_headerBuffer, GCHandleType.Pinned);
        _header = (DbfHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(DbfHeader));
        handle.Free();
        _header.FieldCount = 0;
        while (true)
        {
            field = new DbfField();
            _dbfFile.ald(out _fieldBuffer, 0, 11);
            if (_fieldBuffer[0] == 13) break;
            _header.FieldCount++;
            field.dfy = Encoding.Default.GetString(_fieldBuffer).Replace(StringTable.Get(-371508750), string.Empty);
            _dbfFile.ald(out _fieldBuffer, 0, 1);
            field.dfz = (char)_fieldBuffer[0];
            _dbfFile.ald(out _fieldBuffer, 0, 4);
            field.dga = BitConverter.ToInt32(_fieldBuffer, 0);
            _dbfFile.ald(out _fieldBuffer, 0, 1);
            field.dgb = _fieldBuffer[0];
            _dbfFile.ald(out _fieldBuffer, 0, 1);
            field.dgc = _fieldBuffer[0];
            _dbfFile.ald(out _fieldBuffer, 0, 1);
            field.dgd = _fieldBuffer[0];
            _dbfFile.ald(out _fieldBuffer, 0, 4);
            field.dge = BitConverter.ToInt32(_fieldBuffer, 0);
            _dbfFile.ald(out _fieldBuffer, 0, 1);
            field.dgf = _fieldBuffer[0];
            _dbfFile.ald(out _fieldBuffer, 0, 8);
            _fields.Add(field);
        }

        if (_header.FileType != 3 && _header.FileType != '0' && _header.FileType != '1')
        {
            if (_header.FileType == 131)
            {
                if (!_memoFile.ald(FileMode.Open))
                {
                    _dbfFile.ald();
                    return false;
                }
                _memoText = string.Empty;
            }
            else
            {
                _dbfFile.ald();
                return false;
            }
        }

        _record = string.Empty;
        _isOpen = true;
        _dbfFile.ald((long)_header.Offset, SeekOrigin.Begin);
        if (_header.RecordNumbers > 0)
        {
            _atEnd = false;
            _atStart = true;
            MoveFirst();
        }
        else
        {
            _record = StringTable.Get(-371548964).PadRight((int)_header.RecordSize);
            _atEnd = true;
            _atStart = true;
        }

        _emptyRecord = StringTable.Get(-371548964).PadRight((int)_header.RecordSize);
        return result;
    }

    /// <summary>
    /// Opens the table again.
    /// </summary>
    /// <returns><c>true</c> if the table was opened; otherwise, <c>false</c>.</returns>
    public bool Reopen()
    {
        return Open();
    }

    /// <summary>
    /// Closes the table and its memo file.
    /// </summary>
    public void Close()
    {
        if (_dbfFile != null)
        {
            _dbfFile.ald();
            _dbfFile = null;
        }

        if (_memoFile != null)
        {
            _memoFile.ald();
            _memoFile = null;
        }

        _atEnd = false;
        _atStart = false;
        _isOpen = false;
        _fileLocked = false;
    }

    /// <summary>
    /// Gets the number of the current record.
    /// </summary>
    /// <returns>The current record number.</returns>
    public int GetRecordIndex()
    {
        return _recordIndex;
    }

    /// <summary>
    /// Reads the record count from the file header.
    /// </summary>
    /// <returns>The number of records.</returns>
    public int GetRecordCount()
    {
        var position = (int)_dbfFile.ale();
        if (_dbfFile.ald(4L, SeekOrigin.Begin) != 4294967295L)
        {
            var countData = new byte[4];
            if (_dbfFile.nty(countData, 0, 4) == 4)
                _header.RecordNumbers = BitConverter.ToInt32(countData, 0);
        }

        _dbfFile.ald((long)position, SeekOrigin.Begin);
        return _header.RecordNumbers;
    }

    /// <summary>
    /// Moves by the given number of records, skipping deleted ones.
    /// </summary>
    /// <param name="count">The number of records to move; negative moves backwards.</param>
    /// <returns>Always <c>true</c>.</returns>
    public bool MoveBy(int count)
    {
        if (count != 0)
        {
            int direction = count < 0 ? -1 : 1;
            int steps = Math.Abs(count);
            int startIndex = GetRecordIndex();

            for (int i = 0; i < steps; i++)
            {
                if (GetRecordIndex() == 1 && direction == -1)
                {
                    _atStart = true;
                    break;
                }

                if (GetRecordIndex() == GetRecordCount() && direction == 1)
                {
                    _atEnd = true;
                    break;
                }

                Step(direction);
                if (IsDeleted())
                {
                    while (!IsAtStart() && !IsAtEnd() && IsDeleted()) Step(direction);
                    if (IsAtStart() || IsAtEnd())
                    {
                        var atStart = IsAtStart();
                        var atEnd = IsAtEnd();
                        long position = _header.RecordSize * startIndex + _header.Offset;
                        _dbfFile.ald(position, SeekOrigin.Begin);
                        _recordIndex = startIndex;
                        do { } while (!MoveBy(0) && !IsAtEnd());
                        _atEnd = atEnd;
                        _atStart = atStart;
                        return true;
                    }
                }

                if (IsAtEnd()) break;
            }
        }
        else
        {
            Step(0);
            if (IsDeleted())
                while (!IsAtEnd() && IsDeleted())
                    Step(1);
        }

        return true;
    }

    /// <summary>
    /// Checks whether the current record is marked as deleted.
    /// </summary>
    /// <returns><c>true</c> if the record is deleted; otherwise, <c>false</c>.</returns>
    public bool IsDeleted()
    {
        return _record[0] == '*';
    }

    /// <summary>
    /// Checks whether the position is at the start of the table.
    /// </summary>
    /// <returns><c>true</c> if at the start; otherwise, <c>false</c>.</returns>
    public bool IsAtStart()
    {
        return _atStart;
    }

    /// <summary>
    /// Checks whether the position is at the end of the table.
    /// </summary>
    /// <returns><c>true</c> if at the end; otherwise, <c>false</c>.</returns>
    public bool IsAtEnd()
    {
        return _atEnd;
    }

    /// <summary>
    /// Reads the record at the given offset from the current one.
    /// </summary>
    /// <param name="step">The offset to the record to read.</param>
    /// <returns><c>true</c> if a record was read; otherwise, <c>false</c>.</returns>
    private bool Step(int step)
    {
        bool result = false;
        step -= 1;
        if (_recordIndex + step <= 0)
        {
            if (_recordIndex == 1) _atStart = true;
            _recordIndex = 1;
            if (GetRecordCount() > 0) _atEnd = false;
            else _atEnd = true;
            _dbfFile.ald((long)_header.Offset, SeekOrigin.Begin);
            var recordData = new byte[(int)_header.RecordSize];
            var readCount = _dbfFile.nty(recordData, 0, (int)_header.RecordSize);
            if (readCount > 0)
            {
                _record = Encoding.Default.GetString(recordData);
                result = true;
                SplitRecord(_header, _fields, _record);
            }
            else
            {
                result = false;
                SplitRecord(_header, _fields, string.Empty);
            }

            if (readCount == 0)
                _record = StringTable.Get(-371548964).PadRight((int)_header.RecordSize);
        }
        else if (_recordIndex + step >= _header.RecordNumbers)
        {
            long position = _header.RecordSize * (_header.RecordNumbers - 1) + _header.Offset;
            _dbfFile.ald(position, SeekOrigin.Begin);
            _recordIndex = _header.RecordNumbers;
            _atEnd = true;
            var recordData = new byte[(int)_header.RecordSize];
            var readCount = _dbfFile.nty(recordData, 0, (int)_header.RecordSize);
            if (readCount > 0)
            {
                _record = Encoding.Default.GetString(recordData);
                result = true;
                SplitRecord(_header, _fields, _record);
            }
            else
            {
                result = false;
                SplitRecord(_header, _fields, string.Empty);
            }

            if (readCount == 0) _record = string.Empty.PadRight((int)_header.RecordSize);
        }
        else if (_recordIndex + step >= 0 && _recordIndex + step <= _header.RecordNumbers)
        {
            var savedPosition = (int)_dbfFile.ale();
            if (_dbfFile.ald((long)(step * _header.RecordSize), SeekOrigin.Current) >= _header.Offset)
            {
                var recordData = new byte[(int)_header.RecordSize];
                if (_dbfFile.nty(recordData, 0, (int)_header.RecordSize) > 0)
                {
                    _record = Encoding.Default.GetString(recordData);
                    _atEnd = false;
                    _atStart = false;
                    _recordIndex += step + 1;
                    SplitRecord(_header, _fields, _record);
                    result = true;
                }
                else
                {
                    _dbfFile.ald((long)savedPosition, SeekOrigin.Begin);
                    if (_dbfFile.ale() == _dbfFile.ntu())
                    {
                        _atEnd = true;
                        SplitRecord(_header, _fields, string.Empty);
                    }

                }
            }
            else
            {
                _dbfFile.ald((long)savedPosition, SeekOrigin.Begin);
            }
        }
        else
        {
            if (_recordIndex + step < 0)
            {
                _atStart = true;
                result = true;
                SplitRecord(_header, _fields, string.Empty);
            }

            if (_recordIndex + step > _header.RecordNumbers)
            {
                _atEnd = true;
                SplitRecord(_header, _fields, string.Empty);
            }
        }

        return result;
    }

    /// <summary>
    /// Splits the record data into the values of the fields.
    /// </summary>
    /// <param name="header">The table header.</param>
    /// <param name="fields">The fields of the table.</param>
    /// <param name="record">The record data.</param>
    private void SplitRecord(DbfHeader header, List<DbfField> fields, string record)
    {
        foreach (DbfField field in fields)
        {
            field.dgg = record.Length == header.RecordSize ? record.Substring(field.dga, field.dgb) : string.Empty;
        }
    }

    /// <summary>
    /// Moves to the first record.
    /// </summary>
    public void MoveFirst()
    {
        _dbfFile.ald((long)_header.Offset, SeekOrigin.Begin);
        _recordIndex = 0;
        do { } while (!MoveBy(0) && !_atEnd);
    }

    /// <summary>
    /// Moves to the last record.
    /// </summary>
    public void MoveLast()
    {
        long position = _header.RecordSize * _header.RecordNumbers + _header.Offset;
        _dbfFile.ald(position, SeekOrigin.Begin);
        _recordIndex = _header.RecordNumbers;
        do { } while (!MoveBy(0) && !_atStart);
        if (_atEnd)
        {
            do { } while (!MoveBy(-1) && !_atStart);
        }
    }

    /// <summary>
    /// Moves to the specified record number.
    /// </summary>
    /// <param name="recordNumber">The record number to move to.</param>
    public void GoTo(int recordNumber)
    {
        long position = _header.RecordSize * recordNumber + _header.Offset;
        if (position > _dbfFile.ntu())
        {
            MoveLast();
            return;
        }

        _dbfFile.ald(position, SeekOrigin.Begin);
        _recordIndex = recordNumber;
        do { } while (!MoveBy(0) && !_atEnd);
    }

    /// <summary>
    /// Writes the current record back to the file when its region is locked.
    /// </summary>
    /// <returns><c>true</c> if the record was written; otherwise, <c>false</c>.</returns>
    public bool WriteCurrentRecord()
    {
        string recordData;
        bool result = false;
        if (_lockOffset == _dbfFile.ale() - _header.RecordSize && _lockLength == _header.RecordSize || _fileLocked)
        {
            if (_dbfFile.ald((long)(-_header.RecordSize), SeekOrigin.Current) != 4294967295L)
            {
                recordData = _record[0].ToString();
                foreach (DbfField field in _fields)
                    recordData += field.dgg;
                if (recordData.Length == _header.RecordSize)
                    result = _dbfFile.ald(Encoding.Default.GetBytes(recordData), 0, (int)_header.RecordSize);
            }
        }
        return result;
    }

    /// <summary>
    /// Marks the current record as deleted.
    /// </summary>
    /// <returns><c>true</c> if the record was written; otherwise, <c>false</c>.</returns>
    public bool Delete()
    {
        bool result = false;
        if (_record[0] != '*')
        {
            _record = StringTable.Get(-371555223) + _record.Substring(1);
            if (GetRecordIndex() != 0)
                result = WriteCurrentRecord();
        }

        return result;
    }

    /// <summary>
    /// Removes the deleted mark from the current record.
    /// </summary>
    /// <returns><c>true</c> if the record was written; otherwise, <c>false</c>.</returns>
    public bool Recall()
    {
        bool result = false;
        if (_record[0] == '*')
        {
            _record = StringTable.Get(-371548964) + _record.Substring(1);
            if (GetRecordIndex() != 0)
            {
                result = WriteCurrentRecord();
                MoveBy(0);
            }
        }

        return result;
    }

    /// <summary>
    /// Locks the region of the current record.
    /// </summary>
    /// <returns><c>true</c> if the region was locked; otherwise, <c>false</c>.</returns>
    public bool CaptureRecordBuffer()
    {
        bool result = false;
        if (_lockLength == 0)
        {
            _lockOffset = (int)_dbfFile.ale() - _header.RecordSize;
            _lockLength = _header.RecordSize;
            result = _dbfFile.ald(_lockOffset, _lockLength);
            if (!result)
                _lockLength = 0;
        }

        return result;
    }

    /// <summary>
    /// Locks the whole table file.
    /// </summary>
    /// <returns><c>true</c> if the file was locked; otherwise, <c>false</c>.</returns>
    public bool CaptureFileBuffer()
    {
        bool result = false;
        if (_lockLength == 0)
        {
            _lockOffset = 0;
            _lockLength = (int)_dbfFile.ntu();
            result = _dbfFile.ald(_lockOffset, _lockLength);
            if (!result)
                _lockLength = 0;
            else
                _fileLocked = true;
        }

        return result;
    }

    /// <summary>
    /// Releases the locked region.
    /// </summary>
    /// <returns><c>true</c> if the region was unlocked; otherwise, <c>false</c>.</returns>
    public bool RestoreFileBuffer()
    {
        var result = _dbfFile.ale(_lockOffset, _lockLength);
        _lockLength = 0;
        _fileLocked = false;
        return result;
    }

    /// <summary>
    /// Reads the memo text stored at the given block number.
    /// </summary>
    /// <param name="blockNumber">The block number as text.</param>
    /// <returns>The memo text.</returns>
    public string ReadMemo(string blockNumber)
    {
        uint offset, position;
        byte[] blockData;
        int readCount, number;
        int.TryParse(blockNumber, out number);
        _memoText = string.Empty;
        if (number > 0 && _memoFile.ald((long)(number * 512), SeekOrigin.Begin) != 4294967295L)
        {
            position = 0u;
            blockData = new byte[512];
            while (true)
            {
                offset = 0u;
                for (readCount = _memoFile.nty(blockData, 0, 512); offset < readCount && offset < 512u && blockData[(int)offset] != 26 && blockData[(int)offset] != 0 && position + offset < 64000u; offset++)
                {
                }

                _memoText += Encoding.Default.GetString(blockData, 0, (int)offset);
                if (offset < 512u || position + offset >= 64000u)
                    break;
                position += 512u;
            }
        }

        return _memoText;
    }

    /// <summary>
    /// Writes memo text for the given field and stores its block number in the current record.
    /// </summary>
    /// <param name="fieldIndex">The index of the memo field.</param>
    /// <param name="text">The memo text.</param>
    /// <returns><c>true</c> if the memo was written; otherwise, <c>false</c>.</returns>
    public bool WriteMemoField(int fieldIndex, string text)
    {
        bool result;
        var length = text.Length;
        if (fieldIndex >= _header.FieldCount || fieldIndex < 0)
            return false;

        result = _memoFile.ald(0L, SeekOrigin.Begin) != 4294967295L;
        if (result)
        {
            result = _memoFile.ald(0, 512);
            if (result)
            {
                long position;
                var headerData = new byte[512];
                result = _memoFile.nty(headerData, 0, 512) == 512;
                if (result)
                {
                    GCHandle handle = GCHandle.Alloc(headerData, GCHandleType.Pinned);
                    _memoHeader = (DbtHeader)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(DbtHeader));
                    handle.Free();
                    text += '\u001A'.ToString();
                    int.TryParse(GetFieldValue(fieldIndex), out int block);
                    if (length + 1 < 512 && block > 0)
                    {
                        result = _memoFile.ald((long)(block * 512), SeekOrigin.Begin) != 4294967295L;
                        if (result)
                        {
                            result = _memoFile.ald(text, 0, length + 1);
                        }
                    }
                    else
                    {
                        if (_memoHeader.next_block == 1)
                        {
                            _memoHeader.next_block++;
                            _memoFile.ald(ToBytes(_memoHeader), 0, 512);
                        }

                        position = _memoFile.ald((long)(_memoHeader.next_block * 512), SeekOrigin.Begin);
                        result = position != 4294967295L;
                        if (result)
                        {
                            long padding = 512L - position % 512L;
                            if (padding != 512L)
                            {
                                result = _memoFile.ald(Encoding.Default.GetBytes('\u001A'.ToString()), 0, (int)padding);
                            }

                            if (result)
                            {
                                string previousValue = GetFieldValue(fieldIndex);
                                SetFieldValue(fieldIndex, _memoHeader.next_block.ToString());
                                result = WriteCurrentRecord();
                                if (result)
                                {
                                    result = _memoFile.ald(Encoding.Default.GetBytes(text), 0, length + 1);
                                    if (result)
                                    {
                                        _memoHeader.next_block += (length + 1) / 512 + 1;
                                        position = _memoFile.ald(0L, SeekOrigin.Begin);
                                        if (position != 4294967295L)
                                        {
                                            result = _memoFile.ald(ToBytes(_memoHeader), 0, 512);
                                        }
                                    }
                                }
                                else
                                {
                                    SetFieldValue(fieldIndex, previousValue);
                                }
                            }
                        }
                    }
                }
            }

            _memoFile.ale(0, 512);
        }

        return result;
    }

    /// <summary>
    /// Gets the trimmed value of the field at the specified index.
    /// </summary>
    /// <param name="fieldIndex">The index of the field.</param>
    /// <returns>The value of the field, or an empty string for an invalid index.</returns>
    public string GetFieldValue(int fieldIndex)
    {
        if (fieldIndex >= 0 && fieldIndex < _header.FieldCount)
            return _fields[fieldIndex].dgg.Trim();
        return string.Empty;
    }

    /// <summary>
    /// Gets the value of a field by its name.
    /// </summary>
    /// <param name="fieldName">The name of the field.</param>
    /// <returns>The value of the field.</returns>
    public string GetFieldValueByName(string fieldName)
    {
        return GetFieldValue(GetFieldIndex(fieldName));
    }

    /// <summary>
    /// Gets the index of a field by its name.
    /// </summary>
    /// <param name="fieldName">The name of the field.</param>
    /// <returns>The index of the field, or -1 if it does not exist.</returns>
    public int GetFieldIndex(string fieldName)
    {
        var result = -1;
        for (int i = 0; i < _fields.Count; i++)
        {
            if (fieldName == _fields[i].dfy)
                return i;
        }

        return result;
    }

    /// <summary>
    /// Sets the value of a field by its name.
    /// </summary>
    /// <param name="fieldName">The name of the field.</param>
    /// <param name="value">The value to set.</param>
    /// <returns><c>true</c> if the field exists; otherwise, <c>false</c>.</returns>
    public bool SetFieldValueByName(string fieldName, string value)
    {
        return SetFieldValue(GetFieldIndex(fieldName), value);
    }

    /// <summary>
    /// Sets the value of the field at the specified index.
    /// </summary>
    /// <param name="fieldIndex">The index of the field.</param>
    /// <param name="value">The value to set.</param>
    /// <returns><c>true</c> if the field exists; otherwise, <c>false</c>.</returns>
    public bool SetFieldValue(int fieldIndex, string value)
    {
        bool result = fieldIndex >= 0 && fieldIndex < _header.FieldCount;
        if (result)
        {
            DbfField field = _fields[fieldIndex];
            if (field.dfz == 'N')
            {
                field.dgg = value.PadLeft(field.dgb, ' ');
                return result;
            }
            if (field.dfz == 'L')
            {
                if (value == StringTable.Get(-371508742) || value == StringTable.Get(-371508766) || value == StringTable.Get(-371508758) || value == StringTable.Get(-371548163))
                {
                    field.dgg = StringTable.Get(-371548163);
                    return result;
                }

                field.dgg = "F";
                return result;
            }
            if (field.dfz == 'D')
            {
                if (value.Length == 8)
                {
                    field.dgg = value;
                    return result;
                }
                field.dgg = string.Empty.PadLeft(8, ' ');
                return result;
            }
            if (field.dfz == 'C')
            {
                field.dgg = value.PadRight(field.dgb, ' ');
                return result;
            }
            field.dgg = value.PadRight(field.dgb, ' ');
        }
        return result;
    }

    /// <summary>
    /// Creates a new table file, and a memo file when a memo field is present.
    /// </summary>
    /// <param name="fields">The fields of the new table.</param>
    /// <param name="kind">The kind of table to create.</param>
    /// <returns><c>true</c> if the files were created; otherwise, <c>false</c>.</returns>
    public bool CreateFile(List<DbfField> fields, DbfKind kind)
    {
        bool created, hasMemo = false;
        var header = new DbfHeader();
        var createField = new DbfCreateField();
        BufferedFile tableFile;
        short recordSize = 1;
        int offset;
        BufferedFile memoFile;
        byte[] terminator;
        foreach (DbfField field in fields)
        {
            recordSize += (short)field.dgb;
            if (field.dfz == 'M')
                hasMemo = true;
        }
        DateTime now = DateTime.Now;
        header.FileType = (char)(kind == DbfKind.DBase && hasMemo ? 131 : kind == DbfKind.DBase && !hasMemo ? 3 : 48);
        header.Year = (char)(now.Year - 2000);
        header.Month = (char)now.Month;
        header.Day = (char)now.Day;
        header.RecordNumbers = 0;
        header.Offset = (short)((fields.Count + 1) * 32 + 2);
        header.RecordSize = recordSize;
        header.FieldCount = (short)fields.Count;
        tableFile = new BufferedFile(_fileName, 512);
        created = tableFile.ald(FileMode.CreateNew);
        if (created)
        {
            tableFile.ald(ToBytes(header), 0, 32);
            offset = 1;
            foreach (DbfField field in fields)
            {
                createField.Name = Encoding.Default.GetBytes(field.dfy);
                createField.Type = field.dfz;
                createField.Length = (byte)field.dgb;
                createField.Decimal = (byte)field.dgc;
                createField.Offset = offset;
                offset += field.dgb;
                tableFile.ald(ToBytes(createField), 0, 32);
            }

            terminator = new byte[] { 13, 0 };
            tableFile.ald(terminator, 0, 2);
            tableFile.ald();
            if (hasMemo)
            {
                memoFile = new BufferedFile(_memoFileName, 512);
                created = memoFile.ald(FileMode.CreateNew);
                if (created)
                {
                    var memoFileHeader = new DbtHeader { next_block = 1, version = '\u0003' };
                    memoFile.ald(ToBytes(memoFileHeader), 0, 512);
                    memoFile.ald();
                }
            }
        }

        return created;
    }

    /// <summary>
    /// Appends an empty record to the locked table file and moves to it.
    /// </summary>
    /// <returns><c>true</c> if a record was appended; otherwise, <c>false</c>.</returns>
    public bool AppendRecord()
    {
        bool result = false;
        int previousCount = _header.RecordNumbers;
        if (_fileLocked)
        {
            result = _dbfFile.ald(4L, SeekOrigin.Begin) != 4294967295L;
            if (result)
            {
                var countData = new byte[4];
                if (_dbfFile.nty(countData, 0, 4) == 4)
                {
                    _header.RecordNumbers = BitConverter.ToInt32(countData, 0);
                    result = _dbfFile.ald(4L, SeekOrigin.Begin) != 4294967295L;
                    if (result)
                    {
                        _header.RecordNumbers++;
                        countData = BitConverter.GetBytes(_header.RecordNumbers);
                        result = _dbfFile.ald(countData, 0, 4);

                        if (result)
                        {
                            _dbfFile.ald((long)(_header.RecordSize * (_header.RecordNumbers - 1) + _header.Offset), SeekOrigin.Begin);
                            _dbfFile.ald(Encoding.Default.GetBytes(_emptyRecord), 0, (int)_header.RecordSize);
                            _dbfFile.ald((long)(_header.RecordSize * _header.RecordNumbers + _header.Offset), SeekOrigin.Begin);
                            _recordIndex = _header.RecordNumbers;
                            _atEnd = false;
                            _atStart = false;
                            MoveBy(0);
                            result = true;
                        }
                        else
                        {
                            _header.RecordNumbers = previousCount;
                        }
                    }
                }
                else
                {
                    _header.RecordNumbers = previousCount;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Converts a structure to its raw byte layout.
    /// </summary>
    /// <param name="value">The structure to convert.</param>
    /// <returns>A byte array holding the structure.</returns>
    private byte[] ToBytes(object value)
    {
        if (value == null)
            return null;
        int size = Marshal.SizeOf(value);
        var bytes = new byte[size];
        IntPtr buffer = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(value, buffer, false);
            Marshal.Copy(buffer, bytes, 0, size);
            return bytes;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
}
