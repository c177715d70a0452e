/*
 * Runs a WPF form that takes a search value, eight editable text fields and a from/to date range,
 * then writes the text fields back to the store and exports a tree-shaped document built from
 * several queries. The constructors store their arguments, build the markup controls with
 * InitializeComponent, and then call InitializeForm, which gives each field to a FormController
 * together with delegates back into this class: LoadResult as the ready check, Export as the
 * export action and ValidateSearch as the search validator. Export first updates the eight text
 * values inside one transaction and commits them. It then opens an InvoiceDraft and fills a
 * header, company, customer and counts part and seven sections, several of them by walking query
 * cursors row by row. The count placeholders are filled in only after every section is built. The
 * result is saved under a folder named after the looked-up record, next to the running executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Reports
{
  public sealed partial class ExportWindow2 : BaseWindow
  {
    /// <summary>
    /// Shared helper for number and date formatting, date parsing and file-name conversion; every
    /// number written by Export goes through FormatNumber with 0 or 2 decimals.
    /// </summary>
    private readonly Formatter formatter = new();
    /// <summary>
    /// Created in InitializeForm, so it is null until a constructor has reached that call;
    /// ValidateSearch and Export both read field values through it.
    /// </summary>
    private FormController controller;

    /// <summary>
    /// Used only by ValidateSearch to check the search code.
    /// </summary>
    private readonly ConfigStore configStore = new();
    /// <summary>
    /// Field initializers run before the constructor body, so this global is fetched and cast when
    /// the window is constructed; the cast throws if the stored object is not a Shared.MyConnect.
    /// Export uses it to begin and commit its transaction.
    /// </summary>
    private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

    /// <summary>
    /// These five values are set only by the five-argument constructor; the search-text constructor
    /// leaves the strings empty and the index at -1.
    /// </summary>
    private readonly string firstValue = string.Empty;
    private readonly string secondValue = string.Empty;
    private readonly string thirdValue = string.Empty;
    private readonly string fourthValue = string.Empty;
    private readonly int indexValue = -1;

    /// <summary>
    /// Built from a globally stored string and used to translate field captions and the export
    /// result messages.
    /// </summary>
    private readonly Localizer localizer = new((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
    /// <summary>
    /// All record reads, writes and cursor queries in this window go through this one instance.
    /// </summary>
    private readonly QueryService queryService = new();
    /// <summary>
    /// Passed to InitializeForm as the search field's starting value, so it must be set before that
    /// call; it stays empty when the five-argument constructor is used.
    /// </summary>
    private string initialSearch = string.Empty;

    /// <summary>
    /// Read once in InitializeForm and prepended to the default values of both date fields.
    /// </summary>
    private string periodPrefix;

    /// <summary>
    /// Opens the form owned by the application's main window with an empty starting search, and
    /// shows it without blocking the caller.
    /// </summary>
    public ExportWindow2(string b, string e, string g, string r, int index)
    {
      this.Owner = Application.Current.MainWindow;

      // The values are stored before InitializeComponent so that they are already in place when
      // the form is set up.
      firstValue = b;
      secondValue = e;
      thirdValue = g;
      fourthValue = r;
      indexValue = index;

      // InitializeForm passes named controls such as searchBox and closeButton to the controller,
      // so the markup must be loaded first.
      InitializeComponent();

      InitializeForm();

      // Show is non-modal: the constructor returns while the window stays open, and the user
      // drives the export from there.
      this.Show();
    }

    /// <summary>
    /// Opens the form for a given owner with the search field filled in beforehand. This is the
    /// path ShowFromRequest uses.
    /// </summary>
    public ExportWindow2(Window owner, string searchText)
    {
      // Set before InitializeForm, because the search field is created from this value.
      initialSearch = searchText;

      this.Owner = owner;

      InitializeComponent();

      InitializeForm();

      this.Show();
    }

    /// <summary>
    /// Opens a window for the request's owner and argument and returns an empty string at once;
    /// because Show does not block, nothing the user does in the window is reflected in the return
    /// value.
    /// </summary>
    public static string ShowFromRequest(ReportRequest request)
    {
      new ExportWindow2(request.Owner, request.Argument);

      return string.Empty;
    }

    /// <summary>
    /// Builds the FormController and adds eleven fields in this order: the search field, eight text
    /// fields and two date fields. It then activates the controller. Each CreateField call takes a
    /// key, a starting value, a translated caption, a format string, a number, 0, another string, a
    /// validator, a label and an input box. The search field uses 3 as that number, the text fields
    /// 100 and the date fields 10.
    /// </summary>
    private void InitializeForm()
    {
      // Must run before the two date fields are created, because their default values are built as
      // periodPrefix plus a suffix.
      periodPrefix = queryService.SaveRecordFields(StringTable.Get(-371555379));

      // The controller gets this window, the export mode, LoadResult as its ready check and Export
      // as its export action; it has no save button and an empty title.
      controller = new FormController()
      {
        Title = string.Empty,

        Window = this,
        ReadyCheck = new IsReadyCheck(LoadResult),
        Mode = EditMode.Export,
        ExportAction = new IsEnabledCheck(Export),
        SaveButton = null,
        CloseButton = closeButton
      };

      // The search field is the only one with a custom validator, ValidateSearch, and the only one
      // with a key binding: F1 calls ShowHelp, tied to helpButton. The 3 here is the same value
      // that ValidateSearch passes to CheckCode.
      controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), initialSearch, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidateSearch), searchLabel, searchBox, new List<KeyBinding>()
      {
        new KeyBinding() { Shortcut = Key.F1, Handler = new IsValidCheck(ShowHelp), Button = helpButton, }
      }, null));

      // Each of the eight text fields starts with SaveRecordFields for one key, and Export later
      // writes that field's box back with ReadFieldAndUpdate under the same key. Changing a key
      // here therefore also means changing the matching line in Export, or the saved value will
      // land under a different name.
      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485263), queryService.SaveRecordFields(StringTable.Get(-371485266)), localizer.Translate(StringTable.Get(-371485263)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), firstNameLabel, firstNameBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485293), queryService.SaveRecordFields(StringTable.Get(-371485300)), localizer.Translate(StringTable.Get(-371485293)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), lastNameLabel, lastNameBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485315), queryService.SaveRecordFields(StringTable.Get(-371485335)), localizer.Translate(StringTable.Get(-371485315)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), addressLabel, addressBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485351), queryService.SaveRecordFields(StringTable.Get(-371485386)), localizer.Translate(StringTable.Get(-371485351)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), cityLabel, cityBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485381), queryService.SaveRecordFields(StringTable.Get(-371485418)), localizer.Translate(StringTable.Get(-371485381)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), stateLabel, stateBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485415), queryService.SaveRecordFields(StringTable.Get(-371485449)), localizer.Translate(StringTable.Get(-371485415)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), zipLabel, zipBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485447), queryService.SaveRecordFields(StringTable.Get(-371485481)), localizer.Translate(StringTable.Get(-371485447)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), phoneLabel, phoneBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485479), queryService.SaveRecordFields(StringTable.Get(-371485514)), localizer.Translate(StringTable.Get(-371485479)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(controller.ValidateText), emailLabel, emailBox));

      // Both date fields share dateLabel and the same caption key, and they are checked with
      // ValidateDate. Export reads their values back by these field keys when it builds the file
      // name, and parses fromDateBox and toDateBox for the query date range.
      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485509), periodPrefix + StringTable.Get(-371485527), localizer.Translate(StringTable.Get(-371485542)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), dateLabel, fromDateBox));

      controller.Fields.Add(controller.CreateField(StringTable.Get(-371485578), periodPrefix + StringTable.Get(-371485594), localizer.Translate(StringTable.Get(-371485542)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), dateLabel, toDateBox));

      // Called only after all fields have been added, so the controller is activated with the full
      // set of eleven fields.
      controller.Activate();
    }

    /// <summary>
    /// Fills resultBox from BuildSelectedFieldValue, using the current search text and the same
    /// three keys that ValidateSearch passes to CheckCode. It always returns true, so this ready
    /// check never blocks the controller.
    /// </summary>
    private bool LoadResult()
    {
      resultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), searchBox.Text, StringTable.Get(-371555588), null);

      return true;
    }

    /// <summary>
    /// Replaces each of the eight text boxes with JoinFieldValues for the search text under its own
    /// key, overwriting anything the user typed. The keys used here are different from the ones
    /// used to load and save those fields.
    /// </summary>
    private void ExportButton_Click(object sender, RoutedEventArgs e)
    {
      firstNameBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371546903));
      lastNameBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371489001));
      addressBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371489263));
      cityBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371485589));
      stateBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371485616));
      zipBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371485607));
      phoneBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371485618));
      emailBox.Text = queryService.JoinFieldValues(searchBox.Text, StringTable.Get(-371485641));
    }

    /// <summary>
    /// Opens a modal lookup dialog that edits searchBox and resultBox directly through
    /// TextInputHolder entries. It returns true whatever the dialog outcome, so the F1 binding
    /// always counts as handled.
    /// </summary>
    private bool ShowHelp()
    {
      LookupDialog dialog = new(StringTable.Get(-371488706), new List<TextInputHolder> { 
        new TextInputHolder { Caption = StringTable.Get(-371555574), InputBox = searchBox }, new TextInputHolder { Caption = StringTable.Get(-371555588), InputBox = resultBox } }, DialogMode.Lookup);
      dialog.Owner = this;
      dialog.ShowDialog();

      return true;
    }

    /// <summary>
    /// Checks the search field's text with configStore.CheckCode and copies CheckCode's output
    /// string into resultBox. This happens whether or not the code is valid, so an invalid code can
    /// still change resultBox.
    /// </summary>
    private bool ValidateSearch()
    {
      // A single query parameter is passed, named with the same key LoadResult uses for the search
      // value, and its value is left empty.
      List<QueryParameter> parameters = new List<QueryParameter>();
      QueryParameter parameter = new QueryParameter();
      parameter.SetName(StringTable.Get(-371555574));
      parameter.SetValue(string.Empty);
      parameters.Add(parameter);

      // The field is read by key through the controller rather than from searchBox, with the same
      // 3 used when the search field was created.
      bool valid = configStore.CheckCode(controller, StringTable.Get(-371555396), controller.FieldText(StringTable.Get(-371555396)), 3, ExecutionMode.Success, StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), out string result);

      resultBox.Text = result;

      return valid;
    }

    /// <summary>
    /// Runs the whole export in one pass: open the searched record, write back the eight text
    /// fields in one transaction, build the document tree, fill in the section counts, save the
    /// file and report the outcome. It returns false on every path that reaches the end.
    /// </summary>
    private bool Export()
    {
      // IsChecked is a nullable bool, so comparing it with true sends both false and null (the
      // indeterminate state) to the second column key.
      bool checkedValue = true;

      // Opened once for the search text and kept open until the very end, because its fields are
      // read for the company part, for comparisons inside all three line-item loops, and for the
      // folder and file names.
      Shared.MyQuery record = queryService.OpenByIdWithTransaction(searchBox.Text, null);
      // Read again here rather than reusing periodPrefix, so the export uses the value current at
      // export time, not the one loaded when the form opened.
      string currentPrefix = queryService.SaveRecordFields(StringTable.Get(-371555379));

      // The chosen column key is read from mainQuery rows and passed to FormatRangeSummary and
      // SumAmountBetween, so the radio choice affects both group nodes and line totals.
      string hoursField = allRadio.IsChecked == checkedValue ? StringTable.Get(-371546891) : StringTable.Get(-371523840);

      // The wait cursor is cleared only after the save, just before the result message is shown.
      Mouse.OverrideCursor = Cursors.Wait;
      // The eight writes go into one transaction and are committed before any document building
      // starts. The customer part later reads the same boxes, so the file shows exactly the values
      // that were just committed.
      QueryOptions transaction = connection.BeginTransaction();

      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485266), firstNameBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485300), lastNameBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485335), addressBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485386), cityBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485418), stateBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485449), zipBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485481), phoneBox.Text);
      queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371485514), emailBox.Text);

      connection.Commit(transaction);

      // The template is loaded and the root set before any nodes are added.
      InvoiceDraft document = new();
      document.LoadTemplate(StringTable.Get(-371584181));

      document.SetRoot(StringTable.Get(-371485636));

      // AddNode returns a List<TreeNode> that serves as the parent for later calls; passing null
      // places the node at the top, and every other section hangs off this root.
      List<TreeNode> root = document.AddNode(null, new(StringTable.Get(-371484731)));
      List<TreeNode> header = document.AddNode(root, new(StringTable.Get(-371484746)));

      List<TreeNode> company = document.AddNode(root, new(StringTable.Get(-371484762)));

      // The header holds a fixed pair, a software child with a fixed value and a stored value, and
      // the export timestamp.
      document.AddNode(header, new(StringTable.Get(-371484778), StringTable.Get(-371484773)));

      List<TreeNode> software = document.AddNode(header, new(StringTable.Get(-371484787)));

      document.AddNode(software, new(StringTable.Get(-371484828), StringTable.Get(-371488033)));

      document.AddNode(software, new(StringTable.Get(-371484778), queryService.SaveRecordFields(StringTable.Get(-371482834))));

      // Each '.' in the formatted date is turned into '-'; the same replacement is applied to the
      // per-line dates further down.
      document.AddNode(header, new(StringTable.Get(-371484822), formatter.FormatDate(DateTime.Now).Replace('.', '-')));

      // The company part takes most of its values from the searched record, plus two prefix-based
      // values and a few fixed strings.
      document.AddNode(company, new(StringTable.Get(-371484828), record.FieldGet(StringTable.Get(-371555588))));
      document.AddNode(company, new(StringTable.Get(-371484837), record.FieldGet(StringTable.Get(-371585680))));

      // Both values are currentPrefix with a fixed suffix, so they follow the prefix read at the
      // start of Export.
      document.AddNode(company, new(StringTable.Get(-371484851), currentPrefix + StringTable.Get(-371484870)));
      document.AddNode(company, new(StringTable.Get(-371484881), currentPrefix + StringTable.Get(-371484900)));
      document.AddNode(company, new(StringTable.Get(-371484927), record.FieldGet(StringTable.Get(-371549322))));
      document.AddNode(company, new(StringTable.Get(-371484941), StringTable.Get(-371484960)));

      // Four address values come from the record, two share one fixed string and four are left
      // empty.
      List<TreeNode> address = document.AddNode(company, new(StringTable.Get(-371484963)));

      document.AddNode(address, new(StringTable.Get(-371484989), record.FieldGet(StringTable.Get(-371546170))));
      document.AddNode(address, new(StringTable.Get(-371485004), record.FieldGet(StringTable.Get(-371540044))));
      document.AddNode(address, new(StringTable.Get(-371485020), record.FieldGet(StringTable.Get(-371540030))));
      document.AddNode(address, new(StringTable.Get(-371485015), record.FieldGet(StringTable.Get(-371540058))));
      document.AddNode(address, new(StringTable.Get(-371485031), StringTable.Get(-371552548)));
      document.AddNode(address, new(StringTable.Get(-371485066), StringTable.Get(-371552548)));
      document.AddNode(address, new(StringTable.Get(-371485064), string.Empty));
      document.AddNode(address, new(StringTable.Get(-371485075), string.Empty));
      document.AddNode(address, new(StringTable.Get(-371485091), string.Empty));
      document.AddNode(address, new(StringTable.Get(-371485106), string.Empty));

      document.AddNode(company, new(StringTable.Get(-371485131), record.FieldGet(StringTable.Get(-371577382))));
      document.AddNode(company, new(StringTable.Get(-371485138), record.FieldGet(StringTable.Get(-371577414))));

      // The customer data repeats the eight box values committed above, in the same order as the
      // write-back.
      List<TreeNode> customerSection = document.AddNode(root, new(StringTable.Get(-371485156)));

      List<TreeNode> customerData = document.AddNode(customerSection, new(StringTable.Get(-371485174)));

      document.AddNode(customerData, new(StringTable.Get(-371486215), firstNameBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486228), lastNameBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371582493), addressBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486241), cityBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486270), stateBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486281), zipBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486277), phoneBox.Text));
      document.AddNode(customerData, new(StringTable.Get(-371486289), emailBox.Text));

      List<TreeNode> counts = document.AddNode(customerSection == null ? root : root, new(StringTable.Get(-371486317)));

      // Seven placeholders are added with empty values, one for each section added later. Each
      // uses the same key as its section node (section1 through section7), so the counts part
      // lists the sections in order.
      document.AddNode(counts, new(StringTable.Get(-371486336), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486347), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486363), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486384), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486400), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486413), string.Empty));
      document.AddNode(counts, new(StringTable.Get(-371486417), string.Empty));

      // The placeholders are kept as nodes so that their values can be filled in after every
      // section has been built, once the counts are known.
      TreeNode countNode1 = document.FindNode(counts, StringTable.Get(-371486336));
      TreeNode countNode2 = document.FindNode(counts, StringTable.Get(-371486347));
      TreeNode countNode3 = document.FindNode(counts, StringTable.Get(-371486363));
      TreeNode countNode4 = document.FindNode(counts, StringTable.Get(-371486384));
      TreeNode countNode5 = document.FindNode(counts, StringTable.Get(-371486400));
      TreeNode countNode6 = document.FindNode(counts, StringTable.Get(-371486413));
      TreeNode countNode7 = document.FindNode(counts, StringTable.Get(-371486417));

      // Section 1 gets one entry for each row linked to the search text. Like every cursor loop
      // here, it runs while Status is true, advances with Skip and releases the query with
      // FreeQuery once the loop ends.
      List<TreeNode> section1 = document.AddNode(root, new(StringTable.Get(-371486336)));

      Shared.MyQuery linkedQuery = queryService.OpenByLinked(searchBox.Text);
      while (linkedQuery.Status)
      {
        List<TreeNode> entry = document.AddNode(section1, new(StringTable.Get(-371486433)));

        // The first value of each entry is a number from the row, formatted with no decimals.
        document.AddNode(entry, new(StringTable.Get(-371486461), formatter.FormatNumber(linkedQuery.FieldGetDouble(StringTable.Get(-371548984)), 0)));
        document.AddNode(entry, new(StringTable.Get(-371484828), linkedQuery.FieldGet(StringTable.Get(-371549012))));

        linkedQuery.Skip();
      }
      linkedQuery.FreeQuery();

      // Section 2 always receives exactly one item: a fixed string and currentPrefix.
      List<TreeNode> section2 = document.AddNode(root, new(StringTable.Get(-371486347)));
      List<TreeNode> section2Item = document.AddNode(section2, new(StringTable.Get(-371486455)));

      document.AddNode(section2Item, new(StringTable.Get(-371486461), StringTable.Get(-371550229)));

      document.AddNode(section2Item, new(StringTable.Get(-371484828), currentPrefix));

      List<TreeNode> section3 = document.AddNode(root, new(StringTable.Get(-371486363)));

      // Section 3 lists rows of one type for the search text; each entry ends with two empty
      // values.
      Shared.MyQuery typeQuery = queryService.OpenByTypeOnly(searchBox.Text);
      while (typeQuery.Status)
      {
        List<TreeNode> entry = document.AddNode(section3, new(StringTable.Get(-371486469)));

        document.AddNode(entry, new(StringTable.Get(-371486461), formatter.FormatNumber(typeQuery.FieldGetDouble(StringTable.Get(-371486488)), 0)));
        document.AddNode(entry, new(StringTable.Get(-371486502), typeQuery.FieldGet(StringTable.Get(-371548411))));

        document.AddNode(entry, new(StringTable.Get(-371484828), typeQuery.FieldGet(StringTable.Get(-371549400))));

        document.AddNode(entry, new(StringTable.Get(-371486527), string.Empty));
        document.AddNode(entry, new(StringTable.Get(-371486539), string.Empty));

        typeQuery.Skip();
      }
      typeQuery.FreeQuery();

      List<TreeNode> section4 = document.AddNode(root, new(StringTable.Get(-371486384)));

      Shared.MyQuery codeQuery = queryService.OpenByCodeOnly(searchBox.Text);
      while (codeQuery.Status)
      {
        List<TreeNode> entry = document.AddNode(section4, new(StringTable.Get(-371486536)));

        // The same column is written twice, once as a number with no decimals and once as the raw
        // field text.
        document.AddNode(entry, new(StringTable.Get(-371486461), formatter.FormatNumber(codeQuery.FieldGetDouble(StringTable.Get(-371525667)), 0)));
        document.AddNode(entry, new(StringTable.Get(-371486502), codeQuery.FieldGet(StringTable.Get(-371525667))));

        document.AddNode(entry, new(StringTable.Get(-371484828), codeQuery.FieldGet(StringTable.Get(-371546817))));

        codeQuery.Skip();
      }
      codeQuery.FreeQuery();

      List<TreeNode> section5 = document.AddNode(root, new(StringTable.Get(-371486400)));

      // Section 5 is filled from OpenAllRecords, which takes no search text, so its rows are not
      // narrowed by the search.
      Shared.MyQuery allQuery = queryService.OpenAllRecords();
      while (allQuery.Status)
      {
        List<TreeNode> entry = document.AddNode(section5, new(StringTable.Get(-371486550)));

        document.AddNode(entry, new(StringTable.Get(-371486461), formatter.FormatNumber(allQuery.FieldGetDouble(StringTable.Get(-371486564)), 0)));
        document.AddNode(entry, new(StringTable.Get(-371486502), allQuery.FieldGet(StringTable.Get(-371561946))));
        document.AddNode(entry, new(StringTable.Get(-371484828), allQuery.FieldGet(StringTable.Get(-371561960))));

        allQuery.Skip();
      }
      allQuery.FreeQuery();

      // Sections 6 and 7 are both filled by the three grouped loops below: each loop adds one
      // group node to section 6 for every run of rows sharing the same three key fields, and one
      // line node to section 7 for every qualifying row in that run.
      List<TreeNode> section6 = document.AddNode(root, new(StringTable.Get(-371486413)));

      List<TreeNode> section7 = document.AddNode(root, new(StringTable.Get(-371486417)));

      // Both date boxes are parsed and passed as the range. The same parsed range is passed again
      // to FormatRangeSummary for each line.
      Shared.MyQuery mainQuery = queryService.OpenByNameAndDatesAlt(searchBox.Text, formatter.ParseDate(fromDateBox.Text), formatter.ParseDate(toDateBox.Text));
      // Each pass of the outer loop starts a group at the current row. The inner loop then moves
      // past every row whose three key fields still match that first row. Because the first row
      // always matches itself, each outer pass consumes at least one row, so the loop ends. A
      // group is formed only from adjacent rows: with keys A, A, B, A you get three groups, of
      // two, one and one rows.
      while (mainQuery.Status)
      {
        List<TreeNode> groupNode = document.AddNode(section6, new(StringTable.Get(-371486577)));

        document.AddNode(groupNode, new(StringTable.Get(-371486603), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371567313)), 0)));
        document.AddNode(groupNode, new(StringTable.Get(-371486433), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371555462)), 0)));
        document.AddNode(groupNode, new(StringTable.Get(-371486599), mainQuery.FieldGet(hoursField)));
        document.AddNode(groupNode, new(StringTable.Get(-371486613), formatter.FormatDateTime(mainQuery.FieldGetDate(StringTable.Get(-371546914)))));
        document.AddNode(groupNode, new(StringTable.Get(-371486455), StringTable.Get(-371550229)));

        // The keys are captured from the group's first row and compared as strings against each
        // following row.
        string groupKey1 = mainQuery.FieldGet(StringTable.Get(-371524298));
        string groupKey2 = mainQuery.FieldGet(StringTable.Get(-371546905));
        string groupKey3 = mainQuery.FieldGet(StringTable.Get(-371523756));

        while (mainQuery.Status && groupKey1 == mainQuery.FieldGet(StringTable.Get(-371524298)) && groupKey2 == mainQuery.FieldGet(StringTable.Get(-371546905)) && groupKey3 == mainQuery.FieldGet(StringTable.Get(-371523756)))
        {
          // Only rows whose field has no comma get a line node: "x" splits into one part and
          // qualifies, while "x,y" splits into two and is skipped. An empty string also splits
          // into one part, so it qualifies. Skipped rows still belong to the group and are still
          // moved past by the Skip below.
          if (mainQuery.FieldGet(StringTable.Get(-371586833)).Split(',').Length == 1)
          {
            List<TreeNode> lineNode = document.AddNode(section7, new(StringTable.Get(-371486625)));

            document.AddNode(lineNode, new(StringTable.Get(-371486603), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371567313)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486651), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371560364)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486647), mainQuery.FieldGet(StringTable.Get(-371586891)).Trim()));
            document.AddNode(lineNode, new(StringTable.Get(-371486662), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371486675)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486692), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371486706)), 0)));

            // The row's field is compared with a fixed value to choose which pair of amount
            // columns, first and second, is written with 2 decimals.
            if (mainQuery.FieldGet(StringTable.Get(-371560266)) == StringTable.Get(-371548163))
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371586779)), 2)));

              // The second amount is written as 0.00 when the row's field equals the searched
              // record's field, and otherwise taken from the row. The three loops repeat this same
              // rule.
              if (record.FieldGet(StringTable.Get(-371549322)) != mainQuery.FieldGet(StringTable.Get(-371586683)))
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371586793)), 2)));

              else
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
            }
            else
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371586791)), 2)));

              if (record.FieldGet(StringTable.Get(-371549322)) != mainQuery.FieldGet(StringTable.Get(-371586683)))
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371586805)), 2)));

              else
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
            }

            document.AddNode(lineNode, new(StringTable.Get(-371485742), mainQuery.FieldGet(StringTable.Get(-371586683))));

            // Both conditions must hold, non-blank text and a non-zero number; otherwise the two
            // values are still added, but empty, so every line node has the same set of children.
            if (mainQuery.FieldGet(StringTable.Get(-371559438)).Trim() != string.Empty && mainQuery.FieldGetDouble(StringTable.Get(-371559452)) != 0)
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485753), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371559452)), 2)));
              document.AddNode(lineNode, new(StringTable.Get(-371485751), mainQuery.FieldGet(StringTable.Get(-371485768))));
            }
            else
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485753), string.Empty));
              document.AddNode(lineNode, new(StringTable.Get(-371485751), string.Empty));
            }

            document.AddNode(lineNode, new(StringTable.Get(-371486536), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371546803)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371485782), string.Empty));

            // Dates that fail IsValidDate produce an empty value instead of a formatted one, which
            // keeps the child present.
            if (formatter.IsValidDate(mainQuery.FieldGetDate(StringTable.Get(-371546944))))
              document.AddNode(lineNode, new(StringTable.Get(-371485794), formatter.FormatDateTime(mainQuery.FieldGetDate(StringTable.Get(-371546944)))));

            else
              document.AddNode(lineNode, new(StringTable.Get(-371485794), string.Empty));

            if (formatter.IsValidDate(mainQuery.FieldGetDate(StringTable.Get(-371546958))))
              document.AddNode(lineNode, new(StringTable.Get(-371485810), formatter.FormatDateTime(mainQuery.FieldGetDate(StringTable.Get(-371546958)))));

            else
              document.AddNode(lineNode, new(StringTable.Get(-371485810), string.Empty));

            // When the field is non-blank, the line gets a fixed marker and a summary from
            // FormatRangeSummary over the search text, two row fields, the chosen hours column and
            // the date range. Otherwise it gets a second fixed marker and an empty summary.
            if (mainQuery.FieldGet(StringTable.Get(-371570604)).Trim() != string.Empty)
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485828), StringTable.Get(-371548322)));

              document.AddNode(lineNode, new(StringTable.Get(-371485854), queryService.FormatRangeSummary(searchBox.Text, mainQuery.FieldGet(StringTable.Get(-371546905)), mainQuery.FieldGet(StringTable.Get(-371570604)), hoursField, formatter.ParseDate(fromDateBox.Text), formatter.ParseDate(toDateBox.Text))));
            }
            else
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485828), StringTable.Get(-371548330)));
              document.AddNode(lineNode, new(StringTable.Get(-371485854), string.Empty));
            }

            document.AddNode(lineNode, new(StringTable.Get(-371486550), formatter.FormatNumber(mainQuery.FieldGetDouble(StringTable.Get(-371486564)), 0)));

            if (formatter.IsValidDate(mainQuery.FieldGetDate(StringTable.Get(-371560264))))
              document.AddNode(lineNode, new(StringTable.Get(-371485867), formatter.FormatDate(mainQuery.FieldGetDate(StringTable.Get(-371560264))).Replace('.', '-')));

            else
              document.AddNode(lineNode, new(StringTable.Get(-371485867), string.Empty));
          }

          // Skip runs for every row in the group, whether or not it produced a line node; without
          // it the inner loop would never leave the first row.
          mainQuery.Skip();
        }
      }
      mainQuery.FreeQuery();

      // For each row, a detail query is opened by the row's key field, which is also the third
      // group key. All rows of one group therefore share a single detail row.
      Shared.MyQuery secondQuery = queryService.OpenByNameAndDatesB(searchBox.Text, formatter.ParseDate(fromDateBox.Text), formatter.ParseDate(toDateBox.Text));
      while (secondQuery.Status)
      {
        Shared.MyQuery detailQuery = queryService.OpenByTypeAndValue(searchBox.Text, secondQuery.FieldGet(StringTable.Get(-371525711)));
        // If the detail query finds nothing, only the current row is skipped and no group is
        // written. The next outer pass then tries the next row on its own.
        if (detailQuery.Status)
        {
          List<TreeNode> groupNode = document.AddNode(section6, new(StringTable.Get(-371486577)));

          // The detail number is shifted by 1000000: a detail value of 42 is written as 1000042.
          // The third loop adds 2000000 to its own number, so the same 42 becomes 2000042 there.
          document.AddNode(groupNode, new(StringTable.Get(-371486603), formatter.FormatNumber(detailQuery.FieldGetDouble(StringTable.Get(-371485884)) + 1000000, 0)));
          document.AddNode(groupNode, new(StringTable.Get(-371486433), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371555462)), 0)));
          // The second detail text field is used whenever the first is blank after trimming.
          document.AddNode(groupNode, new(StringTable.Get(-371486599), detailQuery.FieldGet(StringTable.Get(-371569671)).Trim() == string.Empty ? detailQuery.FieldGet(StringTable.Get(-371571084)) : detailQuery.FieldGet(StringTable.Get(-371569671))));

          // The first date is used only when the first text field is non-blank and its date passes
          // IsValidDate; otherwise the second date is written without a validity check.
          if (detailQuery.FieldGet(StringTable.Get(-371569671)).Trim() != string.Empty && formatter.IsValidDate(detailQuery.FieldGetDate(StringTable.Get(-371570080))))
            document.AddNode(groupNode, new(StringTable.Get(-371486613), formatter.FormatDateTime(detailQuery.FieldGetDate(StringTable.Get(-371570080)))));

          else
            document.AddNode(groupNode, new(StringTable.Get(-371486613), formatter.FormatDateTime(detailQuery.FieldGetDate(StringTable.Get(-371532695)))));

          document.AddNode(groupNode, new(StringTable.Get(-371486455), StringTable.Get(-371550229)));

          string groupKey1 = secondQuery.FieldGet(StringTable.Get(-371525725));
          string groupKey2 = secondQuery.FieldGet(StringTable.Get(-371525681));
          string groupKey3 = secondQuery.FieldGet(StringTable.Get(-371525711));

          while (secondQuery.Status && groupKey1 == secondQuery.FieldGet(StringTable.Get(-371525725)) && groupKey2 == secondQuery.FieldGet(StringTable.Get(-371525681)) && groupKey3 == secondQuery.FieldGet(StringTable.Get(-371525711)))
          {
            if (secondQuery.FieldGet(StringTable.Get(-371586833)).Split(',').Length == 1)
            {
              List<TreeNode> lineNode = document.AddNode(section7, new(StringTable.Get(-371486625)));

              // Line nodes in this loop take their number from the detail row, with the same
              // 1000000 offset as the group node, and take the other values from secondQuery.
              document.AddNode(lineNode, new(StringTable.Get(-371486603), formatter.FormatNumber(detailQuery.FieldGetDouble(StringTable.Get(-371485884)) + 1000000, 0)));
              document.AddNode(lineNode, new(StringTable.Get(-371486651), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371560364)), 0)));
              document.AddNode(lineNode, new(StringTable.Get(-371486647), secondQuery.FieldGet(StringTable.Get(-371586891)).Trim()));
              document.AddNode(lineNode, new(StringTable.Get(-371486662), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371486675)), 0)));
              document.AddNode(lineNode, new(StringTable.Get(-371486692), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371486706)), 0)));

              if (secondQuery.FieldGet(StringTable.Get(-371560266)) == StringTable.Get(-371548163))
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371586779)), 2)));

                if (record.FieldGet(StringTable.Get(-371549322)) != secondQuery.FieldGet(StringTable.Get(-371586683)))
                  document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371586793)), 2)));

                else
                  document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
              }
              else
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371586791)), 2)));

                if (record.FieldGet(StringTable.Get(-371549322)) != secondQuery.FieldGet(StringTable.Get(-371586683)))
                  document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371586805)), 2)));

                else
                  document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
              }

              document.AddNode(lineNode, new(StringTable.Get(-371485742), secondQuery.FieldGet(StringTable.Get(-371586683))));

              if (secondQuery.FieldGet(StringTable.Get(-371559438)).Trim() != string.Empty && secondQuery.FieldGetDouble(StringTable.Get(-371559452)) != 0)
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485753), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371559452)), 2)));
                document.AddNode(lineNode, new(StringTable.Get(-371485751), secondQuery.FieldGet(StringTable.Get(-371485768))));
              }
              else
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485753), string.Empty));
                document.AddNode(lineNode, new(StringTable.Get(-371485751), string.Empty));
              }

              // Compared with the first grouped loop, two of these values are always empty, and
              // only the first date is filled, from the detail row.
              document.AddNode(lineNode, new(StringTable.Get(-371486536), string.Empty));
              document.AddNode(lineNode, new(StringTable.Get(-371485782), string.Empty));

              document.AddNode(lineNode, new(StringTable.Get(-371485794), formatter.IsValidDate(detailQuery.FieldGetDate(StringTable.Get(-371570094))) ? formatter.FormatDateTime(detailQuery.FieldGetDate(StringTable.Get(-371570094))) : string.Empty));
              document.AddNode(lineNode, new(StringTable.Get(-371485810), string.Empty));

              // The test looks at a detail field, and the total comes from SumAmountBetween over
              // the search text, a detail field, the chosen hours column and the date range.
              if (detailQuery.FieldGet(StringTable.Get(-371569673)).Trim() != string.Empty)
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485828), StringTable.Get(-371548322)));

                document.AddNode(lineNode, new(StringTable.Get(-371485854), queryService.SumAmountBetween(searchBox.Text, detailQuery.FieldGet(StringTable.Get(-371485898)), hoursField, formatter.ParseDate(fromDateBox.Text), formatter.ParseDate(toDateBox.Text))));
              }
              else
              {
                document.AddNode(lineNode, new(StringTable.Get(-371485828), StringTable.Get(-371548330)));
                document.AddNode(lineNode, new(StringTable.Get(-371485854), string.Empty));
              }

              document.AddNode(lineNode, new(StringTable.Get(-371486550), formatter.FormatNumber(secondQuery.FieldGetDouble(StringTable.Get(-371486564)), 0)));

              if (formatter.IsValidDate(secondQuery.FieldGetDate(StringTable.Get(-371560264))))
                document.AddNode(lineNode, new(StringTable.Get(-371485867), formatter.FormatDate(secondQuery.FieldGetDate(StringTable.Get(-371560264))).Replace('.', '-')));

              else
                document.AddNode(lineNode, new(StringTable.Get(-371485867), string.Empty));
            }

            // Moves past every row of the group. Status and the three keys are checked again
            // before the next row is handled.
            secondQuery.Skip();
          }
        }
        else
          secondQuery.Skip();
        // The detail query is released on each outer pass, whether or not a group was written.
        detailQuery.FreeQuery();
      }
      secondQuery.FreeQuery();

      // The third grouped loop mirrors the first one, but its group and line numbers are taken
      // from the third key field plus 2000000. Its line nodes use fixed empty values and the
      // second fixed marker in place of dates and range totals.
      Shared.MyQuery thirdQuery = queryService.OpenByNameAndDates(searchBox.Text, formatter.ParseDate(fromDateBox.Text), formatter.ParseDate(toDateBox.Text));
      while (thirdQuery.Status)
      {
        List<TreeNode> groupNode = document.AddNode(section6, new(StringTable.Get(-371486577)));

        document.AddNode(groupNode, new(StringTable.Get(-371486603), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371525711)) + 2000000, 0)));
        document.AddNode(groupNode, new(StringTable.Get(-371486433), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371555462)), 0)));
        document.AddNode(groupNode, new(StringTable.Get(-371486599), thirdQuery.FieldGet(StringTable.Get(-371551166))));
        document.AddNode(groupNode, new(StringTable.Get(-371486613), formatter.FormatDateTime(thirdQuery.FieldGetDate(StringTable.Get(-371586863)))));
        document.AddNode(groupNode, new(StringTable.Get(-371486455), StringTable.Get(-371550229)));

        string groupKey1 = thirdQuery.FieldGet(StringTable.Get(-371525725));
        string groupKey2 = thirdQuery.FieldGet(StringTable.Get(-371525681));
        string groupKey3 = thirdQuery.FieldGet(StringTable.Get(-371525711));

        while (thirdQuery.Status && groupKey1 == thirdQuery.FieldGet(StringTable.Get(-371525725)) && groupKey2 == thirdQuery.FieldGet(StringTable.Get(-371525681)) && groupKey3 == thirdQuery.FieldGet(StringTable.Get(-371525711)))
        {
          if (thirdQuery.FieldGet(StringTable.Get(-371586833)).Split(',').Length == 1)
          {
            List<TreeNode> lineNode = document.AddNode(section7, new(StringTable.Get(-371486625)));

            document.AddNode(lineNode, new(StringTable.Get(-371486603), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371525711)) + 2000000, 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486651), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371560364)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486647), thirdQuery.FieldGet(StringTable.Get(-371586891)).Trim()));
            document.AddNode(lineNode, new(StringTable.Get(-371486662), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371486675)), 0)));
            document.AddNode(lineNode, new(StringTable.Get(-371486692), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371486706)), 0)));

            if (thirdQuery.FieldGet(StringTable.Get(-371560266)) == StringTable.Get(-371548163))
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371586779)), 2)));

              if (record.FieldGet(StringTable.Get(-371549322)) != thirdQuery.FieldGet(StringTable.Get(-371586683)))
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371586793)), 2)));

              else
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
            }
            else
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485711), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371586791)), 2)));

              if (record.FieldGet(StringTable.Get(-371549322)) != thirdQuery.FieldGet(StringTable.Get(-371586683)))
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371586805)), 2)));

              else
                document.AddNode(lineNode, new(StringTable.Get(-371485726), formatter.FormatNumber(0, 2)));
            }

            document.AddNode(lineNode, new(StringTable.Get(-371485742), thirdQuery.FieldGet(StringTable.Get(-371586683))));

            // This test checks the same text field that is written at 592, whereas the other two
            // loops test a different text field alongside the same non-zero number.
            if (thirdQuery.FieldGet(StringTable.Get(-371485768)).Trim() != string.Empty && thirdQuery.FieldGetDouble(StringTable.Get(-371559452)) != 0)
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485753), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371559452)), 2)));
              document.AddNode(lineNode, new(StringTable.Get(-371485751), thirdQuery.FieldGet(StringTable.Get(-371485768))));
            }
            else
            {
              document.AddNode(lineNode, new(StringTable.Get(-371485753), string.Empty));
              document.AddNode(lineNode, new(StringTable.Get(-371485751), string.Empty));
            }

            document.AddNode(lineNode, new(StringTable.Get(-371486536), string.Empty));
            document.AddNode(lineNode, new(StringTable.Get(-371485782), string.Empty));
            document.AddNode(lineNode, new(StringTable.Get(-371485794), string.Empty));
            document.AddNode(lineNode, new(StringTable.Get(-371485810), string.Empty));
            document.AddNode(lineNode, new(StringTable.Get(-371485828), StringTable.Get(-371548330)));
            document.AddNode(lineNode, new(StringTable.Get(-371485854), string.Empty));

            document.AddNode(lineNode, new(StringTable.Get(-371486550), formatter.FormatNumber(thirdQuery.FieldGetDouble(StringTable.Get(-371486564)), 0)));

            if (formatter.IsValidDate(thirdQuery.FieldGetDate(StringTable.Get(-371560264))))
              document.AddNode(lineNode, new(StringTable.Get(-371485867), formatter.FormatDate(thirdQuery.FieldGetDate(StringTable.Get(-371560264))).Replace('.', '-')));

            else
              document.AddNode(lineNode, new(StringTable.Get(-371485867), string.Empty));
          }

          thirdQuery.Skip();
        }
      }
      thirdQuery.FreeQuery();

      // Each placeholder found earlier now receives the Count of its section's list, formatted
      // with no decimals, through ReplaceDate.
      countNode1.ReplaceDate(formatter.FormatNumber(section1.Count, 0));
      countNode3.ReplaceDate(formatter.FormatNumber(section3.Count, 0));
      countNode2.ReplaceDate(formatter.FormatNumber(section2.Count, 0));
      countNode4.ReplaceDate(formatter.FormatNumber(section4.Count, 0));
      countNode5.ReplaceDate(formatter.FormatNumber(section5.Count, 0));
      countNode6.ReplaceDate(formatter.FormatNumber(section6.Count, 0));
      countNode7.ReplaceDate(formatter.FormatNumber(section7.Count, 0));

      // The folder lies in the directory of the running executable, and its name is the format
      // string applied to the record's value after ToFileName.
      string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371485896), formatter.ToFileName(record.FieldGet(StringTable.Get(-371555588)))));
      // The file name is the record's converted value, a separator, the compact from-date, the
      // separator again, the compact to-date and a fixed ending. The dates come from the
      // controller's field values, not from the parsed boxes.
      string fileName = Path.Combine(folder, formatter.ToFileName(record.FieldGet(StringTable.Get(-371555588))) + StringTable.Get(-371548739) + formatter.ToCompactDate(controller.FieldValue(StringTable.Get(-371485509))) + StringTable.Get(-371548739) + formatter.ToCompactDate(controller.FieldValue(StringTable.Get(-371485578))) + StringTable.Get(-371489664));

      // The folder is created before saving, so the first export for a record has somewhere to
      // write.
      ArchiveService.CreateFolder(folder);
      // Save reports success as a bool; the message below depends on that flag.
      bool saved = document.Save(fileName, true);
      // The wait cursor is cleared before the message dialog opens, so the dialog shows the normal
      // cursor.
      Mouse.OverrideCursor = null;
      if (saved)
        MessageDialog.Show(this, localizer.Translate(StringTable.Get(-371485946)), string.Format(localizer.Translate(StringTable.Get(-371485942)), fileName), MessageKind.Info);
      else
        MessageDialog.Show(this, localizer.Translate(StringTable.Get(-371485946)), string.Format(localizer.Translate(StringTable.Get(-371485978))), MessageKind.Warning);

      // Released only here, after its last use in the folder and file names.
      record.FreeQuery();

      // The controller receives false whether or not the save succeeded; the outcome is reported
      // to the user only through the message dialog above.
      return false;
    }
  }
}
