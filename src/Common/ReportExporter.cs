using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Levél küldése a gép levelezőprogramjával (Simple MAPI): a címzettek és a csatolt fájlok összegyűjtése, majd a
/// levél átadása a levelezőnek, annak szerkesztőablakával vagy anélkül. A visszatérési érték a MAPI hibakódja
/// (0: sikeres), a szövege a LastMessage.
/// </summary>
public class ReportExporter
{
    readonly List<string> recipients = new List<string>();
    readonly List<string> attachments = new List<string>();
    int lastCode;

    /// <summary>Csatolt fájl a levélhez</summary>
    public void AddAttachment(string p_Path) { attachments.Add(p_Path); }

    /// <summary>Címzett a levélhez</summary>
    public void Mail(string p_Address) { recipients.Add(p_Address); }

    /// <summary>A levél a levelezőprogram szerkesztőablakában, a felhasználó küldi el</summary>
    public int Mail(string p_Subject, string p_Body) { return Send(p_Subject, p_Body, MapiLogonUi | MapiDialog); }

    /// <summary>A levél elküldése a levelezőprogrammal, szerkesztőablak nélkül</summary>
    public int MailDirect(string p_Subject, string p_Body) { return Send(p_Subject, p_Body, MapiLogonUi); }

    /// <summary>Az utolsó küldés eredménye szövegesen</summary>
    public string LastMessage()
    {
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        return lastCode < errors.Length ? localizer.Translate(errors[lastCode]) : string.Format(localizer.Translate(StringTable.Get(-371400545)), lastCode);
    }

    static readonly string[] errors = { StringTable.Get(-371400528), StringTable.Get(-371400529), StringTable.Get(-371400530), StringTable.Get(-371400531),
        StringTable.Get(-371400532), StringTable.Get(-371400533), StringTable.Get(-371400534), string.Empty, StringTable.Get(-371400535),
        StringTable.Get(-371400536), StringTable.Get(-371400537), StringTable.Get(-371400538), StringTable.Get(-371400539), StringTable.Get(-371400540),
        StringTable.Get(-371400541), StringTable.Get(-371400542), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
        string.Empty, string.Empty, string.Empty, StringTable.Get(-371400543), StringTable.Get(-371400544) };

    const int MapiLogonUi = 0x1, MapiDialog = 0x8, MapiTo = 1;

    int Send(string p_Subject, string p_Body, int p_Flags)
    {
        List<IntPtr> blocks = new List<IntPtr>();
        try
        {
            MapiMessage message = new MapiMessage { Subject = p_Subject, NoteText = p_Body };
            message.Recips = Array(recipients, address => new MapiRecipDesc { RecipClass = MapiTo, Name = address, Address = "SMTP:" + address }, blocks);
            message.RecipCount = recipients.Count;
            message.Files = Array(attachments, file => new MapiFileDesc { Position = -1, PathName = file, FileName = System.IO.Path.GetFileName(file) }, blocks);
            message.FileCount = attachments.Count;
            lastCode = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, p_Flags, 0);
        }
        catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
        {
            lastCode = 2;
        }
        finally
        {
            foreach (IntPtr block in blocks)
                Marshal.FreeHGlobal(block);
        }
        return lastCode;
    }

    /// <summary>A szerkezetek egymás után egy lefoglalt memóriaterületen (a MAPI tömböt vár)</summary>
    static IntPtr Array<T>(List<string> p_Items, Func<string, T> p_Make, List<IntPtr> p_Blocks)
    {
        if (p_Items.Count == 0)
            return IntPtr.Zero;
        int size = Marshal.SizeOf<T>();
        IntPtr block = Marshal.AllocHGlobal(size * p_Items.Count);
        p_Blocks.Add(block);
        for (int i = 0; i < p_Items.Count; i++)
            Marshal.StructureToPtr(p_Make(p_Items[i]), block + i * size, false);
        return block;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    class MapiMessage
    {
        public int Reserved;
        public string Subject, NoteText, MessageType, DateReceived, ConversationID;
        public int Flags;
        public IntPtr Originator;
        public int RecipCount;
        public IntPtr Recips;
        public int FileCount;
        public IntPtr Files;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct MapiRecipDesc
    {
        public int Reserved, RecipClass;
        public string Name, Address;
        public int EIDSize;
        public IntPtr EntryID;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    struct MapiFileDesc
    {
        public int Reserved, Flags, Position;
        public string PathName, FileName;
        public IntPtr FileType;
    }

    [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
    static extern int MAPISendMail(IntPtr p_Session, IntPtr p_UiParam, MapiMessage p_Message, int p_Flags, int p_Reserved);
}
