/*
 * Backs a data-entry form whose handlers find its items by name, check or complete the typed codes
 * against database lookups, and open modal input dialogs bound straight to the form's text boxes.
 * Most handlers first locate their own item and the page-code item through FindControlByName over
 * the inherited Fields list. They then pass the page code and the item's boxes to a shared dialog
 * or verification helper. Verifiers pad the box text, run a lookup through _query, copy the found
 * name into a companion box and put either an empty or a translated error line on StatusPanel.
 * Every dialog is owned by the window given to the constructor.
 */
using Reports;
using Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Controls;

public sealed partial class DocumentController : FormController
{

  //###########################################################
  private BaseWindow _Ablak;
  /// <summary>
  /// Shared connection fetched from a global slot by key; SaveRecordAsync runs its insert through
  /// it, while the lookups go through _query.
  /// </summary>
  private readonly MyConnect _mycon = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
  private QueryService _query = new QueryService();
  private ConfigStore _config = new ConfigStore();
  private Formatter _formatter = new Formatter();
  /// <summary>
  /// The localizer is built from a global string value and translates the message keys before the
  /// offending code is appended to them.
  /// </summary>
  private Localizer _localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

  /// <summary>
  /// konstruktor
  /// </summary>
  /// <param name="_ablak"></param>
  public DocumentController(BaseWindow _ablak)
  {
    _Ablak = _ablak;
  }

  //###########################################################

  #region[Public Methods]

  public async Task<bool> SaveRecordAsync(string code, string title, string description, string reference, TextBox resultBox)
  {
    // Supplies the exchange-rate lookup once the insert has succeeded.
    InvoiceController invoice = new InvoiceController();

    // The parameters are added in a fixed order as name/value pairs: code, title, description.
    List<QueryParameter> _parameterek = new List<QueryParameter>();
    QueryParameter codeParam = new QueryParameter();
    codeParam.SetName(StringTable.Get(-371524298));
    codeParam.SetValue(code);
    _parameterek.Add(codeParam);
    QueryParameter titleParam = new QueryParameter();
    titleParam.SetName(StringTable.Get(-371546905));
    titleParam.SetValue(title);
    _parameterek.Add(titleParam);
    QueryParameter descriptionParam = new QueryParameter();
    descriptionParam.SetName(StringTable.Get(-371523756));
    descriptionParam.SetValue(description);
    _parameterek.Add(descriptionParam);

    // The true flag is passed on to AddQuery as given; the returned query carries the status and
    // the fields read below.
    MyQuery _record = _mycon.AddQuery(StringTable.Get(-371571096), _parameterek, true);

    // Only a successful insert leads to the rate lookup, which uses the reference and a date field
    // read back from the new record.
    if (_record.Status)
    {
      string _ertek = await invoice.GetExchangeRateAsync(reference, _record.FieldGetDate(StringTable.Get(-371546944)));
      // An empty rate leaves whatever text the result box already holds.
      if (_ertek != String.Empty) resultBox.Text = _ertek;
    }
    // The query is released on both paths, and the method returns true whether or not the insert
    // succeeded.
    _record.FreeQuery();
    return true;
  }

  /// <summary>F1 a cégkódon: választás a cégek listájából</summary>
  public bool ShowDetailsDialog()
  {
    // Nothing opens when the form has no item of that name; the method still returns true.
    ViewItem item = FindControlByName(StringTable.Get(-371555396));
    if (item != null)
    {
      // The dialog edits the item's value box and hint box in place, so whatever is typed lands
      // directly in the form.
      InputDialog dialog = new InputDialog(StringTable.Get(-371488706),
                                           new List<TextInputHolder>()
                                           {
                                             new TextInputHolder() { Caption = StringTable.Get(-371555574), InputBox = item.ValueBox },
                                             new TextInputHolder() { Caption = StringTable.Get(-371555588), InputBox = item.HintBox }
                                           },
                                           DialogMode.Edit);
      dialog.Owner = _Ablak;
      dialog.ShowDialog();
    }
    return true;
  }

  /// <summary>A cégkód ellenőrzése (a T103 cégei között); a cég neve a mező név-dobozába kerül</summary>
  public bool RunReportProcedure()
  {
    // Validate receives one parameter whose value is empty.
    List<QueryParameter> _parameterek = new List<QueryParameter>();
    QueryParameter _parameter = new QueryParameter();
    _parameter.SetName(StringTable.Get(-371555574));
    _parameter.SetValue(String.Empty);
    _parameterek.Add(_parameter);

    // Validate gets this controller, the field name, its current text, the number 3 and Standard
    // mode, and hands back a found value through _ertek; the boolean it returns is this method's
    // result.
    bool _valasz = _config.Validate(this, StringTable.Get(-371555396), GetText(StringTable.Get(-371555396)), 3, ExecutionMode.Standard, StringTable.Get(-371555577), _parameterek, StringTable.Get(-371555588), out string _ertek);
    // The value is written only when the current field has a hint box.
    if (Fields[CurrentIndex].HintBox != null) Fields[CurrentIndex].HintBox.Text = _ertek;
    return _valasz;
  }

  /// <summary>
  /// Opens a one-box dialog on the value of a named item; same dialog title and caption as
  /// ShowPreviewDialog, only the item name differs.
  /// </summary>
  public bool ShowViewDialog()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371588736));
    if (item != null)
    {
      InputDialog dialog = new InputDialog(StringTable.Get(-371488732),
                                           new List<TextInputHolder>()
                                           {
                                             new TextInputHolder() { Caption = StringTable.Get(-371571746), InputBox = item.ValueBox }
                                           },
                                           DialogMode.Edit);
      dialog.Owner = _Ablak;
      dialog.ShowDialog();
    }
    return true;
  }

  /// <summary>
  /// Differs from ShowViewDialog only in the item it looks up.
  /// </summary>
  public bool ShowPreviewDialog()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371588754));
    if (item != null)
    {
      InputDialog dialog = new InputDialog(StringTable.Get(-371488732),
                                           new List<TextInputHolder>()
                                           {
                                             new TextInputHolder() { Caption = StringTable.Get(-371571746), InputBox = item.ValueBox }
                                           },
                                           DialogMode.Edit);
      dialog.Owner = _Ablak;
      dialog.ShowDialog();
    }
    return true;
  }

  /// <summary>
  /// Each AddEntry method needs both its own item and the page-code item, and passes the page code
  /// as the dialog's text argument.
  /// </summary>
  public bool AddEntryFromSelection()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371555432));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowMessageDialog(page.ValueBox.Text, item.ValueBox, null);
    }
    return true;
  }

  public bool AddEntryWithoutOptions()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371555476));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowMessageDialog(page.ValueBox.Text, item.ValueBox, null);
    }
    return true;
  }

  /// <summary>
  /// Unlike the other two AddEntry methods, this one passes the hint box too, so the dialog shows a
  /// second row.
  /// </summary>
  public bool AddEntryWithSecondary()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371555462));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowMessageDialog(page.ValueBox.Text, item.ValueBox, item.HintBox);
    }
    return true;
  }

  /// <summary>
  /// The code is formatted into the dialog text; the second row appears only when hintBox is not
  /// null.
  /// </summary>
  public bool ShowMessageDialog(string code, TextBox valueBox, TextBox hintBox)
  {
    string _szoveg = String.Format(StringTable.Get(-371488688), code);
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371548984), InputBox = valueBox }
    };
    if (hintBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371549012), InputBox = hintBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371488696), _mezok, _szoveg, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// The first box always gets a row; a non-null second box brings the second, third and fourth
  /// rows in together.
  /// </summary>
  public bool ShowFourFieldDialog(string code, TextBox first, TextBox second, TextBox third, TextBox fourth)
  {
    string _szoveg = String.Format(StringTable.Get(-371539059), code);
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371539093), InputBox = first }
    };
    if (second != null)
    {
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371539107), InputBox = second });
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371488726), InputBox = third });
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371549400), InputBox = fourth });
    }

    InputDialog dialog = new InputDialog(StringTable.Get(-371539099), _mezok, _szoveg, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// Checks the current field's number against the page code taken from the page item; returns
  /// false when no page item exists.
  /// </summary>
  public bool CheckPageCode()
  {
    bool _valasz = false;
    ViewItem page = FindControlByName(StringTable.Get(-371555396));
    if (page != null)
    {
      _valasz = VerifyPageNumber(page.ValueBox.Text, Fields[CurrentIndex].ValueBox, Fields[CurrentIndex].HintBox);
    }
    return _valasz;
  }

  /// <summary>
  /// Pads the number to three digits first, for example 7 becomes 007, while 1234 stays 1234; the
  /// padded text is written back to the box before the lookup.
  /// </summary>
  public bool VerifyPageNumber(string code, TextBox numberBox, TextBox nameBox)
  {
    numberBox.Text = numberBox.Text.PadLeft(3, '0');
    bool _valasz = _query.TryGetFieldValue(code, numberBox.Text, out string _nev);
    // The name box takes the lookup's out value on success and on failure alike.
    nameBox.Text = _nev;
    if (!_valasz)
    {
      // On failure the status line reads the translated message followed by the padded number; on
      // success it is cleared.
      StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371488665)) + numberBox.Text;
      return _valasz;
    }
    StatusPanel.MessageText.Text = String.Empty;
    return _valasz;
  }

  /// <summary>
  /// Same flow as VerifyPageNumber, but looks the number up through TryGetFieldByName and reports
  /// with a different message key.
  /// </summary>
  public bool VerifyPageRange(string code, TextBox numberBox, TextBox nameBox)
  {
    numberBox.Text = numberBox.Text.PadLeft(3, '0');
    bool _valasz = _query.TryGetFieldByName(code, numberBox.Text, out string _nev);
    nameBox.Text = _nev;
    if (!_valasz)
    {
      StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371488740)) + numberBox.Text;
      return _valasz;
    }
    StatusPanel.MessageText.Text = String.Empty;
    return _valasz;
  }

  /// <summary>
  /// Pads the code on the right to eight characters, so 12 becomes 12000000, then opens the record
  /// of the given type with that code.
  /// </summary>
  public bool VerifyCodeState(string type, TextBox codeBox, TextBox nameBox, bool mustMatch)
  {
    codeBox.Text = codeBox.Text.PadRight(8, '0');
    MyQuery _record = _query.OpenByNameCode(type, codeBox.Text);
    // A missing record gives false; a found one is then judged by its state field.
    bool _valasz = _record.Status;
    if (_record.Status)
    {
      if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371549400));

      // With mustMatch the state field has to equal the fixed value, and without it the state
      // field has to differ from it.
      if (mustMatch)
        _valasz = _record.FieldGet(StringTable.Get(-371547357)) == StringTable.Get(-371555223);
      else
        _valasz = _record.FieldGet(StringTable.Get(-371547357)) != StringTable.Get(-371555223);

      // The rejection text joins the translated message (chosen by mustMatch), the record's code
      // field, a separator and its name field.
      if (!_valasz)
        StatusPanel.MessageText.Text = _localizer.Translate(mustMatch ? StringTable.Get(-371487752) : StringTable.Get(-371488759)) + _record.FieldGet(StringTable.Get(-371548411)) + StringTable.Get(-371548964) + _record.FieldGet(StringTable.Get(-371549400));
    }
    else
    {
      // When no record is found the name box is cleared and the status line names the padded code.
      if (nameBox != null) nameBox.Text = String.Empty;
      StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371488574)) + codeBox.Text;
    }
    _record.FreeQuery();
    return _valasz;
  }

  /// <summary>
  /// ReviewRecord, ApproveRecord, CloseRecord and ArchiveRecord differ only in the item they look
  /// up; each passes the page code and the item's current text to ShowLinkedMessage, without a name
  /// box and without the extended part.
  /// </summary>
  public bool ReviewRecord()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371585857));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowLinkedMessage(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null, false);
    }
    return true;
  }

  public bool ApproveRecord()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371585891));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowLinkedMessage(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null, false);
    }
    return true;
  }

  /// <summary>F1 a „számlától” mezőn: választás a cég számlatükréből</summary>
  public bool CloseRecord()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371548378));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowLinkedMessage(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null, false);
    }
    return true;
  }

  /// <summary>F1 a „számláig” mezőn: választás a cég számlatükréből</summary>
  public bool ArchiveRecord()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371548446));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowLinkedMessage(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null, false);
    }
    return true;
  }

  /// <summary>
  /// The dialog text takes one of two formats: with a usable value it carries the code, the
  /// formatted value and that value's length; otherwise it carries only the code.
  /// </summary>
  public bool ShowLinkedMessage(string code, string value, TextBox valueBox, TextBox nameBox, bool extended)
  {
    string _szoveg;
    // A value is usable when it is non-empty and matches neither of the two fixed strings; the
    // length is counted after FormatValue has run.
    if (value != StringTable.Get(-371548398) && value != StringTable.Get(-371548464) && value != String.Empty)
    {
      value = _formatter.FormatValue(value);
      // extended adds one more fixed piece of text to either format; otherwise an empty string
      // fills that slot.
      _szoveg = String.Format(StringTable.Get(-371487785), code, value.Length, value, extended ? StringTable.Get(-371487827) : String.Empty);
    }
    else
    {
      _szoveg = String.Format(StringTable.Get(-371487872), code, extended ? StringTable.Get(-371487827) : String.Empty);
    }

    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371548411), InputBox = valueBox }
    };
    // The name row is added only when a name box is given.
    if (nameBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371549400), InputBox = nameBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371488655), _mezok, _szoveg, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// ShowNotice and ShowWarning differ only in the item they look up, and both pass no note box to
  /// ShowDetailDialog.
  /// </summary>
  public bool ShowNotice()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371531269));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowDetailDialog(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null);
    }
    return true;
  }

  public bool ShowWarning()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371531335));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null) ShowDetailDialog(page.ValueBox.Text, item.ValueBox.Text, item.ValueBox, null);
    }
    return true;
  }

  public bool ShowDetailDialog(string code, string value, TextBox valueBox, TextBox noteBox)
  {
    // The extra line is appended only when the note box holds non-blank text; it shows the value
    // with a fixed substring removed.
    string _szoveg = String.Format(StringTable.Get(-371487897), code);
    if (noteBox != null && noteBox.Text.Trim() != String.Empty)
      _szoveg += String.Format(StringTable.Get(-371487905), value.Replace(StringTable.Get(-371553918), String.Empty));

    List<TextInputHolder> _mezok;
    // Rows are chosen by which boxes exist: value and note, the note alone when the value box is
    // null, or otherwise the value row alone.
    if (valueBox != null && noteBox != null)
    {
      _mezok = new List<TextInputHolder>()
      {
        new TextInputHolder() { Caption = StringTable.Get(-371525667), InputBox = valueBox },
        new TextInputHolder() { Caption = StringTable.Get(-371546817), InputBox = noteBox }
      };
    }
    else if (valueBox == null && noteBox != null)
    {
      _mezok = new List<TextInputHolder>()
      {
        new TextInputHolder() { Caption = StringTable.Get(-371546817), InputBox = noteBox }
      };
    }
    else
    {
      _mezok = new List<TextInputHolder>()
      {
        new TextInputHolder() { Caption = StringTable.Get(-371525667), InputBox = valueBox }
      };
    }

    InputDialog dialog = new InputDialog(StringTable.Get(-371487939), _mezok, _szoveg, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// ShowConfirmDialog, ShowWarningPrompt and ShowErrorPrompt share this shape: a code row, and a
  /// name row only when both boxes are non-null.
  /// </summary>
  public bool ShowConfirmDialog(TextBox codeBox, TextBox nameBox)
  {
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371572162), InputBox = codeBox }
    };
    if (codeBox != null && nameBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371551662), InputBox = nameBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371487965), _mezok, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// An empty or blank code counts as valid; it blanks the code box to five spaces and disables and
  /// clears the amount box and the four field/button pairs.
  /// </summary>
  public bool LookupAndToggleFields(TextBox codeBox, TextBox nameBox, double percent, TextBox amountBox, TextBox field1, Button button1, TextBox field2, Button button2, TextBox field3, Button button3, TextBox field4, Button button4)
  {
    bool _valasz = codeBox.Text.Trim() == String.Empty;
    if (!_valasz)
    {
      // For a non-blank code the rate record decides the result: when found, the name is filled
      // and every dependent control is enabled.
      MyQuery _record = _query.OpenByRateCode(codeBox.Text);
      _valasz = _record.Status;
      if (_valasz)
      {
        if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371551662));

        amountBox.IsEnabled = field1.IsEnabled = button1.IsEnabled = field2.IsEnabled = button2.IsEnabled = field3.IsEnabled = button3.IsEnabled = field4.IsEnabled = button4.IsEnabled = true;
        StatusPanel.MessageText.Text = String.Empty;

        // The default amount is percent/100 times the record's numeric field, for example 27 and
        // 1000 give 270; it is only filled into an empty amount box, so a typed amount is kept.
        double _osszeg = percent / 100d * _record.FieldGetDouble(StringTable.Get(-371588604));
        if (amountBox.Text.Trim() == String.Empty)
          amountBox.Text = _osszeg.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
      }
      else
      {
        // When no record is found, every dependent control is disabled and cleared, and the amount
        // box then ends up holding a formatted zero.
        StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371539121)) + codeBox.Text;

        amountBox.IsEnabled = field1.IsEnabled = button1.IsEnabled = field2.IsEnabled = button2.IsEnabled = field3.IsEnabled = button3.IsEnabled = field4.IsEnabled = button4.IsEnabled = false;
        amountBox.Text = field1.Text = field2.Text = field3.Text = field4.Text = String.Empty;
        if (nameBox != null) nameBox.Text = String.Empty;
        amountBox.Text = 0.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
      }
      _record.FreeQuery();
    }
    else
    {
      // A blank code is normalised to five spaces, like the empty branch of LookupAndToggleFields,
      // but nothing else is changed.
      codeBox.Text = String.Empty.PadLeft(5, ' ');
      if (nameBox != null) nameBox.Text = String.Empty;
      amountBox.Text = 0.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);

      amountBox.IsEnabled = field1.IsEnabled = button1.IsEnabled = field2.IsEnabled = button2.IsEnabled = field3.IsEnabled = button3.IsEnabled = field4.IsEnabled = button4.IsEnabled = false;
      amountBox.Text = field1.Text = field2.Text = field3.Text = field4.Text = String.Empty;
    }
    return _valasz;
  }

  /// <summary>
  /// Name-only version of LookupAndToggleFields: it checks the same rate code and fills the name,
  /// leaving amounts and enabled states alone.
  /// </summary>
  public bool LookupAndFill(TextBox codeBox, TextBox nameBox)
  {
    bool _valasz = codeBox.Text.Trim() == String.Empty;
    if (!_valasz)
    {
      MyQuery _record = _query.OpenByRateCode(codeBox.Text);
      _valasz = _record.Status;
      if (_valasz)
      {
        if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371551662));
        StatusPanel.MessageText.Text = String.Empty;
      }
      else
      {
        StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371539121)) + codeBox.Text;
      }
      _record.FreeQuery();
    }
    else
    {
      codeBox.Text = String.Empty.PadLeft(5, ' ');
    }
    return _valasz;
  }

  public bool ShowWarningPrompt(TextBox codeBox, TextBox nameBox)
  {
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371541540), InputBox = codeBox }
    };
    if (codeBox != null && nameBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371541667), InputBox = nameBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371541546), _mezok, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  public bool ShowErrorPrompt(TextBox codeBox, TextBox nameBox)
  {
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371540449), InputBox = codeBox }
    };
    if (codeBox != null && nameBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371541579), InputBox = nameBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371540439), _mezok, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  public bool ShowAlertPrompt(TextBox codeBox, TextBox nameBox)
  {
    List<TextInputHolder> _mezok = new List<TextInputHolder>()
    {
      new TextInputHolder() { Caption = StringTable.Get(-371541532), InputBox = codeBox }
    };
    if (codeBox != null && nameBox != null)
      _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371541631), InputBox = nameBox });

    InputDialog dialog = new InputDialog(StringTable.Get(-371541506), _mezok, DialogMode.Edit);
    dialog.Owner = _Ablak;
    dialog.ShowDialog();
    return true;
  }

  /// <summary>
  /// Only a completely empty code counts as valid here; spaces are not trimmed, so a code of spaces
  /// is looked up.
  /// </summary>
  public bool FindByCode(TextBox codeBox, TextBox nameBox)
  {
    bool _valasz = codeBox.Text == String.Empty;
    if (!_valasz)
    {
      MyQuery _record = _query.OpenBySubClassKey(codeBox.Text);
      _valasz = _record.Status;
      if (_valasz)
      {
        if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371541667));
        StatusPanel.MessageText.Text = String.Empty;
      }
      else
      {
        StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371539121)) + codeBox.Text;
      }
    }
    return _valasz;
  }

  /// <summary>
  /// Pads the code on the right to eight characters before the group lookup, and clears the name
  /// box when no record is found.
  /// </summary>
  public bool FindByNumber(TextBox codeBox, TextBox nameBox)
  {
    bool _valasz = codeBox.Text == String.Empty;
    if (!_valasz)
    {
      codeBox.Text = codeBox.Text.PadRight(8, '0');
      MyQuery _record = _query.OpenByGroupKey(codeBox.Text);
      _valasz = _record.Status;
      if (_valasz)
      {
        if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371541579));
        StatusPanel.MessageText.Text = String.Empty;
      }
      else
      {
        StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371539121)) + codeBox.Text;
        if (nameBox != null) nameBox.Text = String.Empty;
      }
    }
    return _valasz;
  }

  /// <summary>
  /// Same as FindByNumber but looks the code up by class key and reads a different name field.
  /// </summary>
  public bool FindByReference(TextBox codeBox, TextBox nameBox)
  {
    bool _valasz = codeBox.Text == String.Empty;
    if (!_valasz)
    {
      codeBox.Text = codeBox.Text.PadRight(8, '0');
      MyQuery _record = _query.OpenByClassKey(codeBox.Text);
      _valasz = _record.Status;
      if (_valasz)
      {
        if (nameBox != null) nameBox.Text = _record.FieldGet(StringTable.Get(-371541631));
        StatusPanel.MessageText.Text = String.Empty;
      }
      else
      {
        StatusPanel.MessageText.Text = _localizer.Translate(StringTable.Get(-371539121)) + codeBox.Text;
        if (nameBox != null) nameBox.Text = String.Empty;
      }
    }
    return _valasz;
  }

  /// <summary>
  /// The code is left-padded with zeros to five characters, for example 42 becomes 00042; the name
  /// box is only written on success, so a failed lookup keeps its old text.
  /// </summary>
  public bool FillNameFromCode(string code, TextBox codeBox, TextBox nameBox)
  {
    codeBox.Text = codeBox.Text.PadLeft(5, '0');
    MyQuery _record = _query.OpenByCodeAndLabel(code, codeBox.Text);
    bool _valasz = _record.Status;
    if (_valasz) nameBox.Text = _record.FieldGet(StringTable.Get(-371546817));
    _record.FreeQuery();
    return _valasz;
  }

  /// <summary>
  /// Opens the same dialog as ShowFourFieldDialog with the same title and text, but takes its boxes
  /// from a fixed item and adds at most a second row for the item's hint box.
  /// </summary>
  public bool ShowDeleteConfirmation()
  {
    ViewItem item = FindControlByName(StringTable.Get(-371538980));
    if (item != null)
    {
      ViewItem page = FindControlByName(StringTable.Get(-371555396));
      if (page != null)
      {
        string _szoveg = String.Format(StringTable.Get(-371539059), page.ValueBox.Text);
        List<TextInputHolder> _mezok = new List<TextInputHolder>()
        {
          new TextInputHolder() { Caption = StringTable.Get(-371539093), InputBox = item.ValueBox }
        };
        if (item.HintBox != null)
          _mezok.Add(new TextInputHolder() { Caption = StringTable.Get(-371539107), InputBox = item.HintBox });

        InputDialog dialog = new InputDialog(StringTable.Get(-371539099), _mezok, _szoveg, DialogMode.Edit);
        dialog.Owner = _Ablak;
        dialog.ShowDialog();
      }
    }
    return true;
  }

  /// <summary>
  /// Pads the current field to three digits in place before the lookup, even when no page item is
  /// found.
  /// </summary>
  public bool RefreshPageRange()
  {
    bool _valasz = false;

    Fields[CurrentIndex].ValueBox.Text = Fields[CurrentIndex].ValueBox.Text.PadLeft(3, '0');

    var page = FindControlByName(StringTable.Get(-371555396));

    if (page != null)
    {
      // The lookup pairs the page code with the current field's value.
      _valasz = _query.TryGetFieldByName(page.ValueBox.Text, Fields[CurrentIndex].ValueBox.Text, out string nev);
      // The failure message formats the lower-cased title of the current field and its padded
      // value into the translated text.
      if (!_valasz) StatusPanel.MessageText.Text = String.Format(_localizer.Translate(StringTable.Get(-371539121)) + StringTable.Get(-371539140), Fields[CurrentIndex].TitleBlock.Text.ToLower(), Fields[CurrentIndex].ValueBox.Text);

      // The hint box takes the lookup's out value whether the lookup succeeded or not.
      Fields[CurrentIndex].HintBox.Text = nev;
    }
    return _valasz;
  }

  public bool RunCheckProcedure()
  {
    List<QueryParameter> _parameterek = new List<QueryParameter>();
    QueryParameter _parameter = new QueryParameter();
    _parameter.SetName(StringTable.Get(-371555574));
    _parameter.SetValue(String.Empty);
    _parameterek.Add(_parameter);

    // Like RunReportProcedure but with a different field, the number 8 and Extended mode; the
    // returned value goes to the current hint box.
    bool _valasz = _config.Validate(this, StringTable.Get(-371571746), GetText(StringTable.Get(-371571746)), 8, ExecutionMode.Extended, StringTable.Get(-371564915), _parameterek, StringTable.Get(-371588557), out string _ertek);
    if (Fields[CurrentIndex].HintBox != null) Fields[CurrentIndex].HintBox.Text = _ertek;
    return _valasz;
  }

  /// <summary>
  /// Checks a comma-separated list of codes and, on success, rewrites codes through the ref
  /// parameter into its padded, normalised form.
  /// </summary>
  public bool ValidateCodeList(string type, ref string codes)
  {
    bool _valasz = true;
    // Every character must pass _formatter.bli or be a comma; the first failing character ends the
    // check with false.
    for (int i = 0; i < codes.Length; i++)
    {
      if (!_formatter.bli(codes[i]) && codes[i] != ',')
      {
        _valasz = false;
        break;
      }
    }

    if (_valasz)
    {
      string[] _kodok = codes.Split(new char[] { ',' });
      string _lista = String.Empty;
      // Each code is padded on the right to eight characters and has to exist for the given type;
      // the first missing one makes the whole list fail.
      foreach (string _kod in _kodok)
      {
        MyQuery _record = _query.OpenByNameCode(type, _kod.PadRight(8, '0'));
        if (!_record.Status)
        {
          _record.FreeQuery();
          _valasz = false;
          break;
        }
        // Every padded code is followed by a separator, so the final list carries a trailing one.
        _lista = _lista + _kod.PadRight(8, '0') + StringTable.Get(-371549532);
        _record.FreeQuery();
      }

      if (_valasz)
      {
        // The last character is cut to remove the trailing separator, and a joined list longer
        // than 26 characters fails; with a one-character separator, three codes make 27 and are
        // rejected, so at most two fit.
        if (_lista.Length <= 26)
          codes = _lista.Substring(0, _lista.Length - 1);
        else
          _valasz = false;
      }
    }
    return _valasz;
  }

  /// <summary>
  /// The range check runs only when the inherited ValidateDate accepts the current field.
  /// </summary>
  public bool ValidateDateRange(string id)
  {
    bool _valasz = ValidateDate();
    if (_valasz)
    {
      // The record looked up by id gives the lower and upper dates for the current field.
      MyQuery _record = _query.OpenByIdWithTransaction(id, null);
      _valasz = _record.Status;
      if (_valasz)
      {
        DateTime _datum = _formatter.ParseDate(Fields[CurrentIndex].ValueBox.Text);
        // Both ends are inclusive, so a date equal to either bound passes.
        _valasz = _datum >= _record.FieldGetDate(StringTable.Get(-371487959)) && _datum <= _record.FieldGetDate(StringTable.Get(-371487973));
        // The message shows the entered date and both bounds, formatted as date text.
        if (!_valasz)
          StatusPanel.MessageText.Text = String.Format(_localizer.Translate(StringTable.Get(-371487987)), _formatter.ToDateText(_datum), _formatter.ToDateText(_record.FieldGetDate(StringTable.Get(-371487959))), _formatter.ToDateText(_record.FieldGetDate(StringTable.Get(-371487973))));
      }
      _record.FreeQuery();
    }
    return _valasz;
  }

  /// <summary>
  /// A linear scan of Fields that returns the first item whose Name matches exactly, or null when
  /// none does; the handlers above use that null to skip their dialog or check.
  /// </summary>
  public ViewItem FindControlByName(string name)
  {
    foreach (ViewItem item in Fields)
    {
      if (item.Name == name) return item;
    }
    return null;
  }

  #endregion

}
