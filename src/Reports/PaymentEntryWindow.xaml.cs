/*
 * A window where the user enters a client code and a billing period, then builds a tree of nodes
 * from the matching database rows and saves it in one transaction together with an update query.
 * Both constructors set the owner and the starting code, then call InitializeFields. That method
 * registers the code and period fields with a BindingHost and wires RefreshName as the load
 * handler, SaveEntries as the save handler, ValidateCode for the code field and BrowseCode on F1.
 * SaveEntries reads codeBox and periodBox, adds two entries per result row to invoiceDraft, and
 * either commits both the draft and the update or rolls both back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Shared;

namespace Reports
{
  public sealed partial class PaymentEntryWindow:BaseWindow
  {
    /// <summary>
    /// Created in InitializeFields rather than at declaration, so it stays null until the
    /// constructor calls that method; it holds the field list, the cursor order and the load and
    /// save callbacks.
    /// </summary>
    private BindingHost host;                                      // Az ablak működését segítő osztály
    /// <summary>
    /// Set only by the first constructor when its argument is not null; otherwise null, which is
    /// why SaveEntries checks it before writing Saved or calling RefreshMain.
    /// </summary>
    private readonly CalculationContext context;                   // A törzs ablak és objektumainak eléréséhez 

    // Az ablak osztályai
    private ItemRegistry itemRegistry = new ItemRegistry();
    /// <summary>
    /// Reused on every save: each SaveEntries call starts it with Create before adding nodes.
    /// </summary>
    private InvoiceDraft invoiceDraft = new InvoiceDraft();
    private readonly CodeValidator codeValidator = new CodeValidator();
    private readonly Formatter formatter=new Formatter();
    /// <summary>
    /// Resolved during field initialization, before either constructor body runs; the explicit cast
    /// throws if the registered service is of another type.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)Formatter.GetService(StringTable.Get(-371555370)); // Adatbázis kapcsolat
    private readonly Localizer localizer = new Localizer((string)Formatter.GetService(StringTable.Get(-371555386))); // Függőségi injektálás, ennek az ablaknak a szövegei
    private readonly QueryService queryService = new QueryService();

    /// <summary>
    /// Empty by default, meaning no preset client; it becomes the initial value of the code field
    /// in InitializeFields.
    /// </summary>
    private readonly string clientCode=string.Empty;           // Meghatározott ügyfél kódja esetén erre szűri

    //... Konstruktor ......................................................................
    public PaymentEntryWindow(CalculationContext b)
    {
      // A null argument is allowed: the window then opens with no owner, no context and no preset
      // code.
      if (b != null)
      {
        // Keeping the context lets a successful save report back through Saved and RefreshMain.
        context = b; Owner = b.MainWindow;

        // The preset code comes from the selected row only when a row is selected.
        if (b.SelectedRow!=null) // Meghatározott ügyfél szerint?
          clientCode = b.SelectedRow.GetField(StringTable.Get(-371555574));
      }
      // InitializeComponent must run before InitializeFields, because the field bindings use the
      // named controls (codeBox, nameBox, periodBox, the buttons), which are null until then; Show
      // is non-modal, so the constructor returns while the window stays open.
      InitializeComponent();
      InitializeFields();
      Show();
    }

    /// <summary>
    /// Takes the code directly instead of from a selected row; context stays null here, so saving
    /// neither sets Saved nor refreshes the main window.
    /// </summary>
    public PaymentEntryWindow(Window b,string e)
    {
      clientCode = e;
      Owner = b;
      InitializeComponent();
      InitializeFields();
      Show();
    }

    /// <summary>
    /// Opens the window from the caller window and code carried by b, not from b itself, so the new
    /// window has no context; a null b throws before any window is made.
    /// </summary>
    public static string OpenFor(CalculationContext b) // Statikus
    {
      new PaymentEntryWindow(b.CallerWindow,b.CallerCode);
      // The window is shown non-modally, so this returns at once with an empty string, not with
      // any result of the entry.
      return string.Empty;
    }


    //... strukturálást segítő ..............................................................

    private void InitializeFields()
    {
      //... Kontorl tartalom töltése ...
      host = new BindingHost(this)
      {
        Title = string.Empty, Window = this, LoadHandler = new InitializeCallback(RefreshName), Mode = EditMode.Delete,
        SaveHandler = new SaveCallback(SaveEntries), StatusPanel = grid, SaveButton = saveButton,
      };
      // The code field starts with clientCode, is checked by ValidateCode, opens BrowseCode on F1
      // or the lookup button, and passes nameBox as its last argument.
      host.Fields.Add(host.CreateField(StringTable.Get(-371542214),clientCode,localizer.Text(StringTable.Get(-371542214)),StringTable.Get(-371555410),3,0,StringTable.Get(-371555434),new ValidationHandler(ValidateCode), codeLabel, codeBox,
        new List<KeyBinding>  { new KeyBinding{Key=Key.F1, Handler=new CommandHandler(BrowseCode), Button=lookupButton}}, nameBox));

      // The period field uses the host's own validation and has neither key bindings nor a linked
      // name box.
      host.Fields.Add(host.CreateField(StringTable.Get(-371543774), string.Empty, localizer.Text(StringTable.Get(-371543774)), StringTable.Get(-371588832), 7, 0, StringTable.Get(-371588824),
        new ValidationHandler(host.ValidateField), periodLabel, periodBox,null,null));

      // Called after both fields are added, so the cursor order covers both of them.
      host.BuildCursorList(); // Kurzor mezőlista
    }


    // Kód ellenőrzése
    private bool ValidateCode()
    {
      // A single parameter with an empty value goes to the validator together with the current
      // code, and nameBox is passed in as well; the bool result is returned to the host.
      var parameter = new QueryParameter();
      parameter.SetName(StringTable.Get(-371555574));
      parameter.SetValue(string.Empty);
      return codeValidator.Validate(host,StringTable.Get(-371542214),host.GetValue(StringTable.Get(-371542214)),3,ValidationMode.Normal,StringTable.Get(-371555577),new List<QueryParameter> { parameter },StringTable.Get(-371555588),nameBox);
    }


    // Kód tallózása
    private bool BrowseCode()
    {
      // The lookup dialog is bound directly to codeBox and nameBox, so a choice made there lands
      // in those boxes without further code here.
      var dialog = new InputDialog(StringTable.Get(-371488706),
        new List<DialogField> { new DialogField { Caption = StringTable.Get(-371555574), InputBox = codeBox }, new DialogField {Caption=StringTable.Get(-371555588),InputBox=nameBox}}
        ,DialogKind.Lookup
        );
      dialog.Owner = this;
      // ShowDialog blocks until the lookup closes; the method returns true whatever the dialog
      // result was.
      dialog.ShowDialog();
      return true;
    }

    // Megnevezés meghatározása
    private bool RefreshName()
    {
      // Looks up the name for the current codeBox text; this runs as the host's load handler.
      nameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeBox.Text, StringTable.Get(-371555588), null);
      return true;
    }


    // Átutalás XML fájl készítése
    private bool SaveEntries()
    {
      // Create and WriteHeader come before any node; AddNode with a null parent then makes the
      // root.
      invoiceDraft.Create(StringTable.Get(-371584181));
      invoiceDraft.WriteHeader(StringTable.Get(-371485636));

      var document = invoiceDraft.AddNode(null, new TreeNode(StringTable.Get(-371488033)));
      var group = invoiceDraft.AddNode(document, new TreeNode(StringTable.Get(-371557214)));
      invoiceDraft.AddNode(group, new TreeNode(StringTable.Get(-371460790), queryService.SaveRecordFields(StringTable.Get(-371484305), null, null, null)));
      invoiceDraft.AddNode(group, new TreeNode(StringTable.Get(-371460826),
        queryService.SaveRecordFields(StringTable.Get(-371482834), null, null, null)));
      invoiceDraft.AddNode(group, new TreeNode(StringTable.Get(-371557249),codeBox.Text));
      // The creation stamp uses local time from DateTime.Now.
      invoiceDraft.AddNode(group, new TreeNode(StringTable.Get(-371460846),formatter.FormatIsoDate(DateTime.Now)));

      var code = codeBox.Text;
      var period = periodBox.Text; // Terhelési időszak

      // The period text plus a fixed suffix is parsed into the first date of the period; periodEnd
      // then takes the last day of the same month, for example DaysInMonth returns 30 for month 4,
      // so periodEnd falls on day 30.
      var periodStart = formatter.ParseDate(period + StringTable.Get(-371588792));
      var periodEnd = new DateTime(periodStart.Year, periodStart.Month,DateTime.DaysInMonth(periodStart.Year, periodStart.Month));

      var name = queryService.ReadFieldByKey(code, null);
      // Both statements use the same parameter list built below, so the update at the end uses the
      // same code and date values as the select.
      string selectSql = StringTable.Get(-371460863), updateSql = StringTable.Get(-371461033);

      var codeParameter = new QueryParameter();
      codeParameter.SetName(StringTable.Get(-371543716));
      codeParameter.SetValue(code);
      var startParameter = new QueryParameter();
      startParameter.SetName(StringTable.Get(-371543774));
      startParameter.SetValue(formatter.FormatDbDate(periodStart));
      var endParameter = new QueryParameter();
      endParameter.SetName(StringTable.Get(-371543774));
      endParameter.SetValue(formatter.FormatDbDate(periodEnd));
      List<QueryParameter> parameters = new List<QueryParameter> { codeParameter, startParameter, endParameter };


      // Status false here means no row to read, which skips straight to the warning branch; in
      // that case only the header nodes were built and nothing is saved.
      MyQuery query = connection.AddQuery(selectSql, parameters, true);
      bool success = query.Status;

      if (success)
      {
        // Counts source rows, not entries, although each row adds two entries.
        int count = 0;
        //... Eseti adatok
        var batch = invoiceDraft.AddNode(group, new TreeNode(StringTable.Get(-371557232)));
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557267),StringTable.Get(-371471957)));
        // This field is read from the first row, before the loop moves the query on.
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557306),query.FieldGet(StringTable.Get(-371481715))));
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557302),name));
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557318), StringTable.Get(-371551224)));
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557331), StringTable.Get(-371551224)));
        invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557366), formatter.FormatNumber(Formatter.BaseValue, 0)));

        var entries = invoiceDraft.AddNode(batch, new TreeNode(StringTable.Get(-371557248)));

        // Each row produces a mirrored pair of entries: the second swaps the two account fields of
        // the first and puts the amount into the opposite pair of amount nodes, with the fixed
        // text filling the remaining slots.
        while (query.Status)
        {
          //... Alap (kötelező) adatok
          List<TreeNode> entry = invoiceDraft.AddNode(entries, new TreeNode(StringTable.Get(-371460125)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556370),query.FieldGet(StringTable.Get(-371543828))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556385),formatter.FormatIsoDate(query.FieldGetDate(StringTable.Get(-371543774)))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556425),formatter.FormatIsoDate(query.FieldGetDate(StringTable.Get(-371481813)))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556448),query.FieldGet(StringTable.Get(-371543730))));
          invoiceDraft.AddNode(entry,new TreeNode(StringTable.Get(-371556452),query.FieldGet(StringTable.Get(-371543814))));

          // The Length check keeps Substring from throwing on an empty value; the optional nodes
          // are added only when the first character equals the marker string, and each is skipped
          // when blank after Trim.
          if (query.FieldGet(StringTable.Get(-371543828)).Length > 0 && query.FieldGet(StringTable.Get(-371543828)).Substring(0, 1) == StringTable.Get(-371560691))
          {
            if (query.FieldGet(StringTable.Get(-371543828)).Trim()!=string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556489), query.FieldGet(StringTable.Get(-371543828))));
            if (query.FieldGet(StringTable.Get(-371543400)).Trim() != string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556508), query.FieldGet(StringTable.Get(-371543400))));
            if (query.FieldGet(StringTable.Get(-371481689)).Trim() != string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556526), query.FieldGet(StringTable.Get(-371481689))));
          }
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556530), query.FieldGet(StringTable.Get(-371543842))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556548), StringTable.Get(-371548163)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556571), formatter.FormatNumber(query.FieldGetDouble(StringTable.Get(-371543802)),2)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556652), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556675), formatter.FormatNumber(query.FieldGetDouble(StringTable.Get(-371543802)),2)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556716), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556591), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556637), string.Empty));
          invoiceDraft.AddNode(entry,new TreeNode(StringTable.Get(-371556669), string.Empty));
          invoiceDraft.AddNode(entry,new TreeNode(StringTable.Get(-371556722), StringTable.Get(-371487431)));

          //... Másodlagos adatok
          entry = invoiceDraft.AddNode(entries, new TreeNode(StringTable.Get(-371460125)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556370), query.FieldGet(StringTable.Get(-371543842))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556385), formatter.FormatIsoDate(query.FieldGetDate(StringTable.Get(-371543774)))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556425), formatter.FormatIsoDate(query.FieldGetDate(StringTable.Get(-371481813)))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556448), query.FieldGet(StringTable.Get(-371543730))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556452), query.FieldGet(StringTable.Get(-371543814))));

          // This test uses the other account field, but the optional nodes it adds read the same
          // fields as in the first entry.
          if (query.FieldGet(StringTable.Get(-371543842)).Length > 0 && query.FieldGet(StringTable.Get(-371543842)).Substring(0, 1) == StringTable.Get(-371560691))
          {
            if (query.FieldGet(StringTable.Get(-371543828)).Trim() != string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556489), query.FieldGet(StringTable.Get(-371543828))));
            if (query.FieldGet(StringTable.Get(-371543400)).Trim() != string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556508), query.FieldGet(StringTable.Get(-371543400))));
            if (query.FieldGet(StringTable.Get(-371481689)).Trim() != string.Empty)
              invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556526), query.FieldGet(StringTable.Get(-371481689))));
          }
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556530), query.FieldGet(StringTable.Get(-371543828))));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556548), StringTable.Get(-371549568)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556571), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556652), formatter.FormatNumber(query.FieldGetDouble(StringTable.Get(-371543802)), 2)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556675), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556716), formatter.FormatNumber(query.FieldGetDouble(StringTable.Get(-371543802)), 2)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556591), StringTable.Get(-371550229)));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556637), string.Empty));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556669), string.Empty));
          invoiceDraft.AddNode(entry, new TreeNode(StringTable.Get(-371556722), StringTable.Get(-371487431)));

          // Skip moves to the next row, and the loop ends when Status turns false.
          count++;
          query.Skip();
        }

        // The draft is closed only after every row has been added, and before it is saved.
        invoiceDraft.Close(StringTable.Get(-371460140), true);  // XML fájlok lezárása

        // SaveInvoice and the update share this transaction, so both take effect together or not
        // at all.
        DbTransaction transaction = connection.BeginTransaction();
        success = itemRegistry.SaveInvoice(invoiceDraft, false, transaction);
        // Any result of zero or more counts as success, so an update that touches no rows still
        // leads to a commit.
        if (success) success = connection.Execute(updateSql, parameters, transaction) >= 0;
        if (success)
        {
          // The commit result goes into context.Saved when a context exists; the refresh and the
          // row-count message follow only if the commit succeeded.
          bool committed = connection.Commit(transaction);
          if (context != null) context.Saved = committed;
          if (committed)
          {
            context?.RefreshMain();                      // Főablakon lévő függvények aktualizálása
            DialogHelper.Show(this, localizer.Text(StringTable.Get(-371460148)), string.Format(localizer.Text(StringTable.Get(-371460162)), count),MessageKind.Info);
          }

        }
        else
        {
          // Reached when either the draft save or the update failed, and undoes both.
          connection.Rollback(transaction);
          DialogHelper.Show(this, localizer.Text(StringTable.Get(-371460148)), localizer.Text(StringTable.Get(-371460184)), MessageKind.Stop);
        }
      }
      else
      {
        DialogHelper.Show(this, localizer.Text(StringTable.Get(-371460148)), localizer.Text(StringTable.Get(-371460222)), MessageKind.Warning);
      }

      // Runs after both branches, so the query is released whether the select found rows or not.
      query.FreeQuery();

      // Returns false on every path; the outcome reaches the user only through the dialogs and
      // context.Saved.
      return false;
    }
  }
}
