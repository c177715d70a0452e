using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Egy lista az ablakán (a hívók CalculationContext néven is írják). A lista neve egy nézet vagy tábla az
/// adatbázisban, amelynek sorait mutatja; ami a nézetben nincs (cím, oszlopok felirata és szélessége, a
/// billentyűk üzemmódja és függvénye, a színező, kép- és sorváltás függvény, a szülő listához kötő oszlop,
/// a lapméret, a kijelölő oszlop), az a LISTAK tábla sora a lista nevével. A gyermek lista a szülő
/// kiválasztott sorának kulcsára szűr, és újratölt, ha a szülő sora változik.
/// A lista adatai és szabályai WPF nélkül is működnek; a rács (RecordNavigator) csak megjeleníti őket.
/// </summary>
public partial class ReportRequest
{
    readonly Shared.MyConnect connection;
    readonly string user = string.Empty;
    readonly string listName = string.Empty;
    readonly bool detail;
    readonly long markKey = DateTime.Now.Ticks;
    string title = string.Empty;
    string orderColumn = string.Empty;
    readonly List<string[]> links = new List<string[]>();
    int pageSize;
    readonly List<string[]> columns = new List<string[]>();
    readonly Dictionary<string, CommandTarget> keys = new Dictionary<string, CommandTarget>(StringComparer.OrdinalIgnoreCase);
    Shared.ColorFunc color;
    Shared.ImageFunc image;
    List<DbDataRecord> rows = new List<DbDataRecord>();
    int position = -1;
    string column = string.Empty;
    /// <summary>A lista egy rácson látszik (RecordNavigator)</summary>
    bool grid;

    /// <summary>Az ablak, amelyen a lista van</summary>
    public Window Window;
    /// <summary>A lista rácsa</summary>
    public Reports.KeyAwareDataGrid dbz;
    /// <summary>A lista billentyűi és gombjai</summary>
    public List<ShortcutBinding> ddu;
    /// <summary>Az utoljára lenyomott billentyű sorszáma a billentyűk között</summary>
    public int dds = -1;
    /// <summary>Üzemmód: az utoljára lenyomott billentyű állítja be</summary>
    public EditMode Mode;
    /// <summary>Az utolsó mentés sikeres volt-e</summary>
    public bool Saved;
    /// <summary>A szülő lista</summary>
    public ReportRequest Parent;
    /// <summary>A gyermek listák</summary>
    public List<ReportRequest> dcb = new List<ReportRequest>();
    /// <summary>A felhasználó jogai (IIIII: felvitel, módosítás, törlés, F9, kijelölés)</summary>
    public string ddy = string.Empty;
    /// <summary>A listából nyíló ablakoknak átadott érték (pl. a kiválasztott cég kódja)</summary>
    public string Argument = string.Empty;
    /// <summary>A listából nyíló ablakoknak átadott további értékek (pl. a pénztár, a sorszámok, a fajta)</summary>
    public string dea = string.Empty, deb = string.Empty, dec = string.Empty, ded = string.Empty;
    /// <summary>Lapozás (null: a lista nem lapoz)</summary>
    public dp deh;
    /// <summary>Betöltéskor kiválasztandó sor (-1: nincs)</summary>
    public int dek = -1;
    /// <summary>A rács betöltődött</summary>
    public bool dde;
    /// <summary>Kijelölés módja: több sor (CheckBox) vagy egy sor (RadioButton)</summary>
    public ShowMode dby;
    /// <summary>A kijelölt sorok</summary>
    public List<ps> ddm = new List<ps>();
    /// <summary>A kijelölés az adatbázisba mentve: bezáráskor törlendő</summary>
    public bool ddd;
    /// <summary>A kijelölő oszlop neve</summary>
    public string ddw = string.Empty;
    /// <summary>A kiválasztott sor változásakor futó függvény</summary>
    public Shared.SelectionChanged Loader;
    /// <summary>További szűrés (WHERE feltétel), pl. a keresőablak szűrője</summary>
    public string Condition = string.Empty;
    /// <summary>A kiválasztott sor kulcsmezőinek neve: ezek értéke kerül a szerkesztő ablaknak (dce)</summary>
    public List<string> dcf = new List<string>();
    /// <summary>A szerkesztő ablaknak átadott kulcsmezők a kiválasztott sor értékével</summary>
    public List<FieldValue2> dce = new List<FieldValue2>();
    /// <summary>A lista ablakának grafikonjai (a lista függvényei rajzolnak rájuk)</summary>
    public object dci, dcj, dck, dcl;
    /// <summary>A lista függvényeinek átadott további objektum (nincs: null)</summary>
    public object dcm;

    /// <summary>
    /// A lista az adatbázisból: a definíciója, és ha nem gyermek lista, a sorai
    /// </summary>
    public ReportRequest(Shared.MyConnect p_Connection, string p_User, string p_Rights, string p_List, bool p_Detail)
    {
        connection = p_Connection;
        user = p_User ?? string.Empty;
        ddy = p_Rights ?? string.Empty;
        listName = p_List ?? string.Empty;
        detail = p_Detail;
        ReadDefinition();
        if (pageSize > 0)
            deh = new dp { cpc = pageSize, cpb = orderColumn };
        if (!detail)
            Load();
    }

    /// <summary>
    /// A lista az ablakán: az ablak, kapcsolat, felhasználó, jogok, a lista neve, a rács, gyermek lista-e, és a billentyűk
    /// </summary>
    public ReportRequest(Window p_Owner, Shared.MyConnect p_Connection, string p_User, string p_Rights, string p_List, Reports.RecordNavigator p_Navigator, bool p_Detail, List<ShortcutBinding> p_Keys)
        : this(p_Connection, p_User, p_Rights, p_List, p_Detail)
    {
        Window = p_Owner;
        ddu = p_Keys ?? new List<ShortcutBinding>();
        for (int i = 0; i < ddu.Count; i++)
        {
            ShortcutBinding binding = ddu[i];
            int index = i;
            keys.TryGetValue(KeyName(binding.Key), out binding.Target);
            if (binding.Button != null)
            {
                if (binding.Button.Content == null)
                    binding.Button.Content = binding.Text;
                binding.Button.Click += (sender, e) => Press(index);
            }
        }
        if (p_Navigator != null)
        {
            dbz = p_Navigator.resultGrid;
            dbz.Tag = this;
            grid = true;
            if (deh != null)
                p_Navigator.navigationState = deh;
            Show();
        }
    }

    /// <summary>A lista definíciója a LISTAK táblából</summary>
    void ReadDefinition()
    {
        title = listName;
        if (connection == null)
            return;
        Shared.MyQuery query = connection.AddQuery("SELECT * FROM LISTAK WHERE LISTAK_01 = @LISTAK_01 ORDER BY LISTAK_02, LISTAK_03", new List<QueryParameter> { new QueryParameter { Name = "LISTAK_01", Value = listName } }, true);
        for (; query.Status; query.Skip())
        {
            string name = query.FieldGet("LISTAK_04"), caption = query.FieldGet("LISTAK_05");
            int number = (int)query.FieldGetDouble("LISTAK_06");
            switch (query.FieldGet("LISTAK_02"))
            {
                case "C": title = caption; break;
                case "O": columns.Add(new[] { name, caption, number.ToString() }); break;
                case "B": keys[name] = new CommandTarget { akh = (EditMode)number, akf = ListRegistry.Function(query.FieldGet("LISTAK_07")) }; break;
                case "F":
                    color = ListRegistry.Color(name) ?? color;
                    image = ListRegistry.Image(name) ?? image;
                    Loader = ListRegistry.Selection(name) ?? Loader;
                    break;
                case "K": links.Add(new[] { name, caption.Length > 0 ? caption : name }); break;
                case "R": orderColumn = name; break;
                case "L": pageSize = number; break;
                case "J": ddw = name; break;
            }
        }
        query.FreeQuery();
    }

    /// <summary>A lista feltételei: gyermek listánál a szülő kiválasztott sorának minden kötő oszlopa, és a lista szűrője</summary>
    void AddFilters(List<string> p_Conditions, List<QueryParameter> p_Parameters)
    {
        foreach (string[] link in Parent != null ? links : new List<string[]>())
        {
            p_Conditions.Add(link[0] + " = @" + link[0]);
            p_Parameters.Add(new QueryParameter { Name = link[0], Value = Parent.GetValue(link[1]) });
        }
        if (Condition.Length > 0)
            p_Conditions.Add("(" + Condition + ")");
    }

    /// <summary>A lista sorai az adatbázisból (gyermek listánál a szülő kiválasztott sorára szűrve)</summary>
    void Load()
    {
        var conditions = new List<string>();
        var parameters = new List<QueryParameter>();
        AddFilters(conditions, parameters);
        string order = orderColumn;
        string paging = string.Empty;
        if (deh != null)
        {
            if (!string.IsNullOrEmpty(deh.cpa))
                conditions.Add("(" + deh.cpa + ")");
            string extra = deh.cpe == null ? string.Empty : deh.cpe(this);
            if (!string.IsNullOrEmpty(extra))
                conditions.Add("(" + extra + ")");
            if (!string.IsNullOrEmpty(deh.cpb))
                order = deh.cpb;
            if (deh.cpc > 0)
                paging = " LIMIT " + deh.cpc + " OFFSET " + deh.cpd * deh.cpc;
        }
        string sql = "SELECT * FROM " + listName + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : string.Empty)
            + (order.Length > 0 ? " ORDER BY " + order : string.Empty) + paging;
        rows = connection == null ? new List<DbDataRecord>() : connection.ReadRecords(sql, parameters);
        position = rows.Count == 0 ? -1 : Math.Max(0, Math.Min(position, rows.Count - 1));
    }

    /// <summary>A lista címe</summary>
    public string Caption() { return title; }

    public string GetTitle() { return Caption(); }
    public string GetCaption() { return Caption(); }

    /// <summary>A kiválasztott sor egy oszlopának értéke szövegként (üres, ha nincs sor vagy oszlop)</summary>
    public string GetValue(string p_Column)
    {
        if (position < 0 || position >= rows.Count)
            return string.Empty;
        DbDataRecord row = rows[position];
        for (int i = 0; i < row.FieldCount; i++)
            if (string.Equals(row.GetName(i), p_Column, StringComparison.OrdinalIgnoreCase))
                return Shared.MyQuery.AsText(row.GetValue(i));
        return string.Empty;
    }

    public string GetFieldValue(string p_Column) { return GetValue(p_Column); }

    /// <summary>Egy sor adott sorszámú oszlopának értéke szövegként (üres, ha nincs ilyen oszlop)</summary>
    public string dfd(System.Data.IDataRecord p_Record, int p_Index)
    {
        return p_Record == null || p_Index < 0 || p_Index >= p_Record.FieldCount ? string.Empty : Shared.MyQuery.AsText(p_Record.GetValue(p_Index));
    }

    /// <summary>A listák sorképei (a kép sorszámát a neve alapján ColumnIndexer.obh adja)</summary>
    public List<ListImage> dej { get { return ColumnIndexer.Images; } }

    /// <summary>A kiválasztott sor sorszáma (-1: nincs); változásakor a gyermek listák újratöltenek</summary>
    public int dcx
    {
        get { return position; }
        set
        {
            if (value == position || value >= rows.Count)
                return;
            position = value;
            RowChanged();
        }
    }

    void RowChanged()
    {
        foreach (ReportRequest child in dcb)
            child.Refresh();
        if (Loader != null)
            Loader(this);
    }

    /// <summary>Újratöltés (mentés után): a sorok, a rács és a gyermek listák</summary>
    public void Refresh()
    {
        Load();
        if (grid)
            Show();
        RowChanged();
    }

    /// <summary>A lista beállítása név szerint: a FELTETEL a sorok szűrése (a lista újratöltődik)</summary>
    public void SetValue(string p_Name, string p_Value)
    {
        if (p_Name == StringTable.Get(-371512239))
        {
            Condition = p_Value;
            Refresh();
        }
    }
    public void Reload() { Refresh(); }
    public void RefreshMain() { Refresh(); }

    /// <summary>A szülő lista beállítása; a gyermek lista ettől kezdve a szülő sorára szűr</summary>
    public void SetParent(ReportRequest p_Parent)
    {
        Parent = p_Parent;
        if (Parent != null && !Parent.dcb.Contains(this))
            Parent.dcb.Add(this);
        Refresh();
    }

    /// <summary>A gyermek listák beállítása</summary>
    public void SetChildren(List<ReportRequest> p_Children)
    {
        dcb = p_Children ?? new List<ReportRequest>();
    }

    public void AddBrotherCB(ReportRequest p_Parent) { SetParent(p_Parent); }
    public void AddBrotherCB(List<ReportRequest> p_Children) { SetChildren(p_Children); }

    /// <summary>
    /// Egy billentyű a lista definíciója szerint: beállítja az üzemmódot, és futtatja a függvényét
    /// (Insert, Return, Delete, F9, F3, Escape). Definíció nélkül nem tesz semmit.
    /// </summary>
    public string RunKey(string p_Key)
    {
        CommandTarget target;
        if (p_Key == null || !keys.TryGetValue(p_Key, out target))
            return string.Empty;
        Mode = target.akh;
        return target.akf == null ? string.Empty : target.akf(this);
    }

    /// <summary>Van-e a billentyűnek függvénye a definícióban</summary>
    public bool HasKey(string p_Key)
    {
        CommandTarget target;
        return p_Key != null && keys.TryGetValue(p_Key, out target) && target.akf != null;
    }

    /// <summary>Az üzemmódot beállító billentyű sorszáma a lista billentyűi között (-1: nincs ilyen)</summary>
    public int dfd(EditMode p_Mode)
    {
        return ddu.FindIndex(b => b.Target != null && b.Target.akf != null && b.Target.akh == p_Mode);
    }

    /// <summary>A billentyű neve a definícióban (az Enter a Return nevet kapja)</summary>
    static string KeyName(Key p_Key)
    {
        return p_Key == Key.Enter ? "Return" : p_Key.ToString();
    }

    /// <summary>A lista egyik billentyűjének (vagy gombjának) lenyomása</summary>
    void Press(int p_Index)
    {
        dds = p_Index;
        RunKey(KeyName(ddu[p_Index].Key));
    }

    /// <summary>A rács billentyűi: a lista billentyűi, szóköz: a sor kijelölése</summary>
    public void dfd(KeyEventArgs p_Event)
    {
        int index = ddu.FindIndex(b => b.Key == p_Event.Key || b.Key == Key.Return && p_Event.Key == Key.Enter);
        if (index >= 0)
        {
            p_Event.Handled = true;
            Press(index);
        }
        else if (p_Event.Key == Key.Space && ddw.Length > 0)
        {
            p_Event.Handled = true;
            Mark(GetValue(ddw));
            ofv();
        }
    }

    /// <summary>Dupla kattintás a soron: mint a Return billentyű</summary>
    public void dfd(MouseButtonEventArgs p_Event)
    {
        int index = ddu.FindIndex(b => b.Key == Key.Return);
        if (index >= 0 && position >= 0)
        {
            p_Event.Handled = true;
            Press(index);
        }
    }

    /// <summary>A rácsban kiválasztott sor és oszlop</summary>
    public void dfd(SelectedCellsChangedEventArgs p_Event)
    {
        if (dbz.CurrentColumn != null)
            column = dbz.CurrentColumn.SortMemberPath;
        dcx = dbz.SelectedIndex;
    }

    /// <summary>Egy sor megjelenítése: színe, képe, és félkövér, ha ki van jelölve</summary>
    public void dfd(DataGridRowEventArgs p_Event)
    {
        if (color != null)
            color(this, p_Event);
        DbDataRecord record = p_Event.Row.Item as DbDataRecord;
        if (image != null && record != null)
            p_Event.Row.Header = new System.Windows.Controls.Image { Source = image(record, this) as System.Windows.Media.ImageSource, Width = 16, Height = 16 };
        if (record != null && ddw.Length > 0)
            p_Event.Row.FontWeight = IsMarked(Shared.MyQuery.AsText(record[ddw])) ? FontWeights.Bold : FontWeights.Normal;
    }

    /// <summary>A rácsban kiválasztott oszlop neve</summary>
    public string ofs() { return column; }

    /// <summary>A sorok a rácsba, az oszlopok a definíció szerint</summary>
    void Show()
    {
        dbz.IsReadOnly = true;
        dbz.SelectionMode = DataGridSelectionMode.Single;
        if (dbz.Columns.Count == 0)
        {
            dbz.AutoGenerateColumns = columns.Count == 0;
            foreach (string[] definition in columns)
            {
                int width = int.Parse(definition[2]);
                dbz.Columns.Add(new DataGridTextColumn
                {
                    Header = definition[1],
                    Binding = new System.Windows.Data.Binding("[" + definition[0] + "]"),
                    SortMemberPath = definition[0],
                    Width = width > 0 ? new DataGridLength(width) : DataGridLength.Auto
                });
            }
        }
        dbz.ItemsSource = null;
        dbz.ItemsSource = rows;
        if (position >= 0)
            dbz.SelectedIndex = position;
    }

    /// <summary>Sortörlés lapozás előtt: a rács kiürül, és az új lap sorai betöltődnek</summary>
    public void dfh()
    {
        rows.Clear();
        position = -1;
        if (grid)
            NextPage();
    }

    void NextPage()
    {
        dbz.ItemsSource = null;
        dbz.Dispatcher.BeginInvoke(new Action(Refresh));
    }

    bool IsMarked(string p_Code)
    {
        return ddm.Exists(m => m.dqq == p_Code);
    }

    /// <summary>Egy sor kijelölése, vagy a kijelölés levétele; egy soros kijelölésnél a többi kijelölés törlődik</summary>
    public void Mark(string p_Code)
    {
        if (IsMarked(p_Code))
            ddm.RemoveAll(m => m.dqq == p_Code);
        else
        {
            if (dby == ShowMode.RadioButton)
                ddm.Clear();
            ddm.Add(new ps { dqq = p_Code, dqm = markKey });
        }
    }

    /// <summary>A kijelölések újrarajzolása</summary>
    public void ofv()
    {
        if (grid)
            RefreshGrid();
    }

    void RefreshGrid()
    {
        dbz.Items.Refresh();
    }

    /// <summary>A kijelölések törlése</summary>
    public void ofu()
    {
        ddm.Clear();
        ofv();
    }

    /// <summary>A kijelölések mentése a JELOLESEK táblába (a lista bezárásakor törlődnek)</summary>
    public bool ogd()
    {
        QueryOptions transaction = connection.BeginTransaction();
        bool success = transaction != null;
        foreach (ps item in ddm)
        {
            if (!success)
                break;
            Shared.MyQuery query = connection.AddQuery(string.Empty, null, false);
            query.FieldPut(StringTable.Get(-371510117), item.dqm, 0, false);
            query.FieldPut(StringTable.Get(-371509892), ddw);
            query.FieldPut(StringTable.Get(-371513287), item.dqq);
            success = query.Insert("JELOLESEK", transaction) >= 0;
        }
        if (success)
            success = connection.Commit(transaction);
        else if (transaction != null)
            connection.Rollback(transaction);
        ddd = ddd || success;
        return success;
    }

    /// <summary>A listából nyíló ablakok tulajdonosa</summary>
    public Window Owner { get { return Window; } }
    public Window OwnerWindow { get { return Window; } }
    public Window MainWindow { get { return Window; } }
    public Window CallerWindow { get { return Window; } }
    public Window ParentWindow { get { return Window; } }
    /// <summary>A lista maga (a kiválasztott sorának értékeivel)</summary>
    public ReportRequest Record { get { return this; } }

    public bool Changed { get { return Saved; } set { Saved = value; } }
    public bool IsChanged { get { return Saved; } set { Saved = value; } }
    public bool Succeeded { get { return Saved; } set { Saved = value; } }
    public bool LastCommit { get { return Saved; } set { Saved = value; } }
    public bool Committed { get { return Saved; } set { Saved = value; } }
    public ReportRequest Source { get { return Parent; } }
    public ReportRequest SelectedRow { get { return Parent; } }
    public ReportRequest Parameters { get { return Parent; } }
    public string CallerCode { get { return Argument; } }
    public string Code { get { return Argument; } }
    public string InitialValue { get { return Argument; } }
    public string Parameter { get { return Argument; } }
    public string Table { get { return Argument; } }
    public string ID { get { return Argument; } }
    public string FirstCode { get { return Argument; } }
    public string SecondCode { get { return dea; } }
    public string CallerWhere { get { return dea; } }
    public string StartValue { get { return deb; } }
    public string CallerClassName { get { return deb; } }
    public string EndValue { get { return dec; } }
    public string Sorrend { get { return dec; } }
    public string Kind { get { return ded; } }
    public string Dk { get { return ded; } }
    public string GetField(string p_Column) { return GetValue(p_Column); }
    public string FieldValue(string p_Column) { return GetValue(p_Column); }
    public string GetParameter(string p_Column) { return GetValue(p_Column); }
    public string Get(string p_Column) { return GetValue(p_Column); }
}
