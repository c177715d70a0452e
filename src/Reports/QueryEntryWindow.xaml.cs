/*
 * Runs a non-modal entry form that turns up to ten typed item rows into ItemRow entries and
 * appends them to two collections owned by the calling window. The constructor stores the caller's
 * list views, collections and four total boxes, groups the named XAML controls into ten FieldRow
 * entries, then registers seven header fields and forty row fields with a DocumentController that
 * holds their validators, key bindings and the prepare and save callbacks. Rows 0 to 4 feed the
 * first collection and rows 5 to 9 the second. Tax-code validation fills a row's tax name and
 * splits the gross amount into net parts, and a template picked with F2 or a button prefills the
 * rows. Saving gives each item a number from its own committed transaction, refreshes both list
 * views, clears the inputs and recomputes the caller's totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Reports
{
    /// <summary>Interaction logic for the item entry window</summary>
    public sealed partial class QueryEntryWindow : BaseWindow
    {
        /// <summary>
        /// Used only by ValidateTaxCode, which asks it to validate the typed tax code and hand back
        /// the matching name through an out parameter.
        /// </summary>
        private readonly ConfigStore configStore = new ConfigStore();

        private readonly Formatter formatter = new Formatter();

        /// <summary>
        /// Looked up through Formatter.GetGlobal when the window is built. SaveRows opens and
        /// commits one transaction on it for every row it saves.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        /// <summary>
        /// Created in SetupForm. Every validator and F-key handler below reads document.Fields and
        /// document.CurrentIndex, so none of them can run before SetupForm has finished.
        /// </summary>
        private DocumentController document;

        /// <summary>
        /// Supplied by the caller and never changed here. It is shown in Input2, formats the item
        /// lookup filter, keys the item check in ValidateItemCode, and is passed to the item-name
        /// and header-value reads in SaveRows.
        /// </summary>
        private string headerCode;

        private EditMode editMode;

        /// <summary>
        /// Translates every caption and status message in this window. It is built from a string
        /// fetched through Formatter.GetGlobal.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        private readonly QueryService queries = new QueryService();

        /// <summary>
        /// The four total boxes belong to the owner window. This class only passes them to
        /// UpdateTotals after a save.
        /// </summary>
        private TextBox totalBox1;

        private TextBox totalBox2;

        private TextBox totalBox3;

        private TextBox totalBox4;

        /// <summary>
        /// The owner's list views. SaveRows refreshes the default view of each one's ItemsSource
        /// after it adds items.
        /// </summary>
        private ListView firstListView;

        private ListView secondListView;

        /// <summary>
        /// References to the owner's collections, not copies, so each item SaveRows adds shows up
        /// in the owner immediately. Rows 0 to 4 go into firstItems and rows 5 to 9 into
        /// secondItems.
        /// </summary>
        private ObservableCollection<ItemRow> firstItems;

        private ObservableCollection<ItemRow> secondItems;

        private Window parentWindow;

        /// <summary>
        /// Holds ten entries in the order BuildFieldRows adds them. Indexes 0 to 4 are the first
        /// side and 5 to 9 the second, and SetupForm, ValidateTaxCode, LoadTemplate and SaveRows
        /// all depend on that split.
        /// </summary>
        private readonly List<FieldRow> fieldRows = new List<FieldRow>();

        /// <summary>
        /// Takes references to the owner's controls and collections so that saved rows and totals
        /// land directly in the owner window.
        /// </summary>
        public QueryEntryWindow(
          Window owner,
          string code,
          ListView firstList,
          ListView secondList,
          ObservableCollection<ItemRow> firstCollection,
          ObservableCollection<ItemRow> secondCollection,
          TextBox firstTotal,
          TextBox secondTotal,
          TextBox thirdTotal,
          TextBox fourthTotal)
        {
            Owner = owner;
            parentWindow = owner;
            headerCode = code;
            firstListView = firstList;
            secondListView = secondList;
            firstItems = firstCollection;
            secondItems = secondCollection;
            totalBox1 = firstTotal;
            totalBox2 = secondTotal;
            totalBox3 = thirdTotal;
            totalBox4 = fourthTotal;
            // Must run before BuildFieldRows, because the generated control fields such as Input28
            // and Button29 are still null until the XAML is loaded.
            InitializeComponent();
            // Must precede SetupForm, which indexes fieldRows[row + 5] up to index 9. With an
            // empty list that indexing would throw.
            BuildFieldRows();
            SetupForm();
            // Show is non-modal, so the constructor returns while the window stays open. The
            // owner's collections change later, whenever a save runs.
            Show();
        }

        /// <summary>
        /// Builds the DocumentController and registers its fields in a fixed order. The header
        /// fields take indexes 0 to 6, then eight row fields per pass for five passes.
        /// ValidateTaxCode computes neighbouring fields from these positions, so inserting or
        /// reordering a field shifts every offset it uses.
        /// </summary>
        private void SetupForm()
        {
            int row = 0;
            // Prepare is wired to InitializeHeader and Save to SaveRows. Mode takes whatever value
            // editMode holds at this moment.
            document = new DocumentController(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new IsReadyCheck(InitializeHeader),
                Mode = editMode,
                Save = new IsEnabledCheck(SaveRows),
                StatusPanel = StatusBar,
                SaveButton = Button111
            };
            // First of seven header fields, which become indexes 0 to 6. The row-field arithmetic
            // in ValidateTaxCode assumes that exactly seven fields come before the rows.
            document.Fields.Add(document.CreateField(StringTable.Get(-371549098), string.Empty, localizer.Translate(StringTable.Get(-371549098)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(document.ValidateRequired), Label4, Input5, null, null));
            document.Fields.Add(document.CreateField(StringTable.Get(-371549070), string.Empty, localizer.Translate(StringTable.Get(-371549070)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(document.ValidateValue), Label6, Input7, null, null));
            document.Fields.Add(document.CreateField(StringTable.Get(-371549084), string.Empty, localizer.Translate(StringTable.Get(-371549084)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(document.ValidateValue), Label8, Input9, null, null));
            // The three date fields (indexes 3, 4 and 5) share the same type and format strings
            // and an F1 binding to document.ShowCalendar. Only this first one uses ValidateDate;
            // the other two use document.cut.
            document.Fields.Add(document.CreateField(StringTable.Get(-371549056), string.Empty, localizer.Translate(StringTable.Get(-371549056)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(document.ValidateDate), Label10, Input11, new List<KeyBinding>
            {
                new KeyBinding()
                {
                    Key = Key.F1,
                    Handler = new IsValidCheck(document.ShowCalendar)
                }
            }, null));
            document.Fields.Add(document.CreateField(StringTable.Get(-371557088), string.Empty, localizer.Translate(StringTable.Get(-371557088)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(document.cut), Label12, Input13, new List<KeyBinding>
            {
                new KeyBinding()
                {
                    Key = Key.F1,
                    Handler = new IsValidCheck(document.ShowCalendar)
                }
            }, null));
            document.Fields.Add(document.CreateField(StringTable.Get(-371549538), string.Empty, localizer.Translate(StringTable.Get(-371549538)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(document.cut), Label14, Input15, new List<KeyBinding>
            {
                new KeyBinding()
                {
                    Key = Key.F1,
                    Handler = new IsValidCheck(document.ShowCalendar)
                }
            }, null));
            // The gross amount field, at index 6. Its name (-371461261) is read back by
            // DefaultRowAmounts, ValidateTaxCode and LoadTemplate, while its caption is translated
            // from a different entry (-371461279). DefaultRowAmounts runs as its handler.
            document.Fields.Add(document.CreateField(StringTable.Get(-371461261), string.Empty, localizer.Translate(StringTable.Get(-371461279)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ActionHandler(DefaultRowAmounts), Label16, Input17, null, null));
            // Each pass adds eight fields: item, tax, amount and account for fieldRows[row], then
            // the same four for fieldRows[row + 5]. Pass i fills indexes 7 + 8(i-1) through 14 +
            // 8(i-1), so i = 1 gives 7 to 14, i = 5 gives 39 to 46, and the total is 47 fields.
            for (int i = 1; i <= 5; i++)
            {
                // Item-code field, named from the row's ocr() prefix plus the first-side separator
                // and formatter.blj(i, 2). F1 opens the item lookup on the current field and F2
                // loads a template.
                document.Fields.Add(document.CreateField(fieldRows[row].ocr() + StringTable.Get(-371548163) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row].ocr()), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateItemCode), null, fieldRows[row].cmf(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupItemForCurrentField)
                    },
                    new KeyBinding()
                    {
                        Key = Key.F2,
                        Handler = new IsValidCheck(LoadTemplate)
                    }
                }, null));
                // Tax-code field, at offset 1 within each block of eight (index 8 on the first
                // pass). ValidateTaxCode works out which side it is on from that position.
                document.Fields.Add(document.CreateField(fieldRows[row].oct() + StringTable.Get(-371548163) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row].oct()), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateTaxCode), null, fieldRows[row].cmg(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupTaxForCurrentField)
                    }
                }, null));
                // Cast to FormController to reach the CreateField overload that takes a double
                // default (0.0), which the amount fields use in place of an empty string.
                document.Fields.Add(((FormController)document).CreateField(fieldRows[row].ocv() + StringTable.Get(-371548163) + formatter.blj(i, 2), 0.0, localizer.Translate(fieldRows[row].ocv()), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ActionHandler(document.ValidateValue), null, fieldRows[row].cmi(), null, null));
                document.Fields.Add(document.CreateField(fieldRows[row].ocx() + StringTable.Get(-371548163) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row].ocx()), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(document.ValidateValue), null, fieldRows[row].cmj(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupAccountForCurrentField)
                    }
                }, null));
                // The second-side fields use fieldRows[row + 5] and the other separator string,
                // but the same blj(i, 2) suffix, so the paired rows on both sides share a suffix.
                document.Fields.Add(document.CreateField(fieldRows[row + 5].ocr() + StringTable.Get(-371549568) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row + 5].ocr()), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateItemCode), null, fieldRows[row + 5].cmf(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupItemForCurrentField)
                    },
                    new KeyBinding()
                    {
                        Key = Key.F2,
                        Handler = new IsValidCheck(LoadTemplate)
                    }
                }, null));
                document.Fields.Add(document.CreateField(fieldRows[row + 5].oct() + StringTable.Get(-371549568) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row + 5].oct()), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateTaxCode), null, fieldRows[row + 5].cmg(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupTaxForCurrentField)
                    }
                }, null));
                document.Fields.Add(((FormController)document).CreateField(fieldRows[row + 5].ocv() + StringTable.Get(-371549568) + formatter.blj(i, 2), 0.0, localizer.Translate(fieldRows[row + 5].ocv()), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ActionHandler(document.ValidateValue), null, fieldRows[row + 5].cmi(), null, null));
                document.Fields.Add(document.CreateField(fieldRows[row + 5].ocx() + StringTable.Get(-371549568) + formatter.blj(i, 2), string.Empty, localizer.Translate(fieldRows[row + 5].ocx()), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(document.ValidateValue), null, fieldRows[row + 5].cmj(), new List<KeyBinding>
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new IsValidCheck(LookupAccountForCurrentField)
                    }
                }, null));
                // Keeps row equal to i - 1, so pass i reads fieldRows[i - 1] and fieldRows[i + 4].
                row++;
            }
            // Called only after all 47 fields are in place.
            document.Start();
        }

        /// <summary>
        /// Handler for the gross field. It copies the gross raw text into the amount boxes of rows
        /// 0 and 5, but only when both are empty. If either already has text, neither box changes.
        /// It always returns true, so it never blocks leaving the field.
        /// </summary>
        private bool DefaultRowAmounts()
        {
            if (fieldRows[0].cmi().Text == string.Empty && fieldRows[5].cmi().Text == string.Empty)
            {
                fieldRows[0].cmi().Text = document.GetRawText(StringTable.Get(-371461261));
                fieldRows[5].cmi().Text = document.GetRawText(StringTable.Get(-371461261));
            }
            return true;
        }

        /// <summary>
        /// Builds the ten row groupings from the XAML controls through the cmf, cmg, cmh, cmi and
        /// cmj overloads, passing a button, a TextBox or a string. The string passed to each
        /// overload is the same for every row. Rows 0 to 4 use the control blocks starting at 28,
        /// 44, 60, 76 and 92, and rows 5 to 9 the blocks starting at 36, 52, 68, 84 and 100. The
        /// Click handlers below follow the same pairing of buttons and boxes.
        /// </summary>
        private void BuildFieldRows()
        {
            FieldRow row1 = new FieldRow();
            row1.cmf(Button29);
            row1.cmg(Button31);
            row1.cmh(Button35);
            row1.cmf(Input28);
            row1.cmf(StringTable.Get(-371549026));
            row1.cmg(Input30);
            row1.cmg(StringTable.Get(-371551648));
            row1.cmh(Input32);
            row1.cmi(Input33);
            row1.cmh(StringTable.Get(-371557069));
            row1.cmi(StringTable.Get(-371549159));
            row1.cmj(Input34);
            fieldRows.Add(row1);
            FieldRow row2 = new FieldRow();
            row2.cmf(Button45);
            row2.cmg(Button47);
            row2.cmh(Button51);
            row2.cmf(Input44);
            row2.cmf(StringTable.Get(-371549026));
            row2.cmg(Input46);
            row2.cmg(StringTable.Get(-371551648));
            row2.cmh(Input48);
            row2.cmi(Input49);
            row2.cmh(StringTable.Get(-371557069));
            row2.cmi(StringTable.Get(-371549159));
            row2.cmj(Input50);
            fieldRows.Add(row2);
            FieldRow row3 = new FieldRow();
            row3.cmf(Button61);
            row3.cmg(Button63);
            row3.cmh(Button67);
            row3.cmf(Input60);
            row3.cmf(StringTable.Get(-371549026));
            row3.cmg(Input62);
            row3.cmg(StringTable.Get(-371551648));
            row3.cmh(Input64);
            row3.cmi(Input65);
            row3.cmh(StringTable.Get(-371557069));
            row3.cmi(StringTable.Get(-371549159));
            row3.cmj(Input66);
            fieldRows.Add(row3);
            FieldRow row4 = new FieldRow();
            row4.cmf(Button77);
            row4.cmg(Button79);
            row4.cmh(Button83);
            row4.cmf(Input76);
            row4.cmf(StringTable.Get(-371549026));
            row4.cmg(Input78);
            row4.cmg(StringTable.Get(-371551648));
            row4.cmh(Input80);
            row4.cmi(Input81);
            row4.cmh(StringTable.Get(-371557069));
            row4.cmi(StringTable.Get(-371549159));
            row4.cmj(Input82);
            fieldRows.Add(row4);
            FieldRow row5 = new FieldRow();
            row5.cmf(Button93);
            row5.cmg(Button95);
            row5.cmh(Button99);
            row5.cmf(Input92);
            row5.cmf(StringTable.Get(-371549026));
            row5.cmg(Input94);
            row5.cmg(StringTable.Get(-371551648));
            row5.cmh(Input96);
            row5.cmi(Input97);
            row5.cmh(StringTable.Get(-371557069));
            row5.cmi(StringTable.Get(-371549159));
            row5.cmj(Input98);
            fieldRows.Add(row5);
            // row6 is fieldRows[5], the first row of the second side.
            FieldRow row6 = new FieldRow();
            row6.cmf(Button37);
            row6.cmg(Button39);
            row6.cmh(Button43);
            row6.cmf(Input36);
            row6.cmf(StringTable.Get(-371549026));
            row6.cmg(Input38);
            row6.cmg(StringTable.Get(-371551648));
            row6.cmh(Input40);
            row6.cmi(Input41);
            row6.cmh(StringTable.Get(-371557069));
            row6.cmi(StringTable.Get(-371549159));
            row6.cmj(Input42);
            fieldRows.Add(row6);
            FieldRow row7 = new FieldRow();
            row7.cmf(Button53);
            row7.cmg(Button55);
            row7.cmh(Button59);
            row7.cmf(Input52);
            row7.cmf(StringTable.Get(-371549026));
            row7.cmg(Input54);
            row7.cmg(StringTable.Get(-371551648));
            row7.cmh(Input56);
            row7.cmi(Input57);
            row7.cmh(StringTable.Get(-371557069));
            row7.cmi(StringTable.Get(-371549159));
            row7.cmj(Input58);
            fieldRows.Add(row7);
            FieldRow row8 = new FieldRow();
            row8.cmf(Button69);
            row8.cmg(Button71);
            row8.cmh(Button75);
            row8.cmf(Input68);
            row8.cmf(StringTable.Get(-371549026));
            row8.cmg(Input70);
            row8.cmg(StringTable.Get(-371551648));
            row8.cmh(Input72);
            row8.cmi(Input73);
            row8.cmh(StringTable.Get(-371557069));
            row8.cmi(StringTable.Get(-371549159));
            row8.cmj(Input74);
            fieldRows.Add(row8);
            FieldRow row9 = new FieldRow();
            row9.cmf(Button85);
            row9.cmg(Button87);
            row9.cmh(Button91);
            row9.cmf(Input84);
            row9.cmf(StringTable.Get(-371549026));
            row9.cmg(Input86);
            row9.cmg(StringTable.Get(-371551648));
            row9.cmh(Input88);
            row9.cmi(Input89);
            row9.cmh(StringTable.Get(-371557069));
            row9.cmi(StringTable.Get(-371549159));
            row9.cmj(Input90);
            fieldRows.Add(row9);
            FieldRow row10 = new FieldRow();
            row10.cmf(Button101);
            row10.cmg(Button103);
            row10.cmh(Button107);
            row10.cmf(Input100);
            row10.cmf(StringTable.Get(-371549026));
            row10.cmg(Input102);
            row10.cmg(StringTable.Get(-371551648));
            row10.cmh(Input104);
            row10.cmi(Input105);
            row10.cmh(StringTable.Get(-371557069));
            row10.cmi(StringTable.Get(-371549159));
            row10.cmj(Input106);
            fieldRows.Add(row10);
        }

        /// <summary>
        /// Each account button opens the account lookup on the account box grouped with it through
        /// cmj in BuildFieldRows.
        /// </summary>
        private void Button35_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input34);
        }

        private void Button51_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input50);
        }

        private void Button67_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input66);
        }

        private void Button83_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input82);
        }

        private void Button99_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input98);
        }

        private void Button43_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input42);
        }

        private void Button59_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input58);
        }

        private void Button75_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input74);
        }

        private void Button91_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input90);
        }

        private void Button107_Click(object sender, RoutedEventArgs e)
        {
            OpenAccountLookup(Input106);
        }

        /// <summary>
        /// Opens the account LookupDialog modally in select mode, passing the given box as its only
        /// input holder. ShowDialog blocks until the user closes the dialog.
        /// </summary>
        private void OpenAccountLookup(TextBox target)
        {
            LookupDialog accountDialog = new LookupDialog(StringTable.Get(-371541546), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371541540),
                    InputBox = target
                }
            }, DialogMode.Select)
            {
                Owner = (Window)this
            };
            accountDialog.ShowDialog();
        }

        /// <summary>
        /// F1 handler for the account fields. It opens the same dialog aimed at the current
        /// document field's sr and returns true so the key binding reports success.
        /// </summary>
        private bool LookupAccountForCurrentField()
        {
            LookupDialog accountDialog = new LookupDialog(StringTable.Get(-371541546), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371541540),
                    InputBox = document.Fields[document.CurrentIndex].sr
                }
            }, DialogMode.Select)
            {
                Owner = (Window)this
            };
            accountDialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Each item button opens the item lookup on the item box grouped with it through cmf.
        /// </summary>
        private void Button29_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input28);
        }

        private void Button45_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input44);
        }

        private void Button61_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input60);
        }

        private void Button77_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input76);
        }

        private void Button93_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input92);
        }

        private void Button37_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input36);
        }

        private void Button53_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input52);
        }

        private void Button69_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input68);
        }

        private void Button85_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input84);
        }

        private void Button101_Click(object sender, RoutedEventArgs e)
        {
            OpenItemLookup(Input100);
        }

        /// <summary>
        /// Builds the dialog filter by formatting entry -371541437 with headerCode.
        /// LookupItemForCurrentField builds it the same way, so the button path and the F1 path use
        /// identical filters.
        /// </summary>
        private void OpenItemLookup(TextBox target)
        {
            string filter = string.Format(StringTable.Get(-371541437), headerCode);
            LookupDialog itemDialog = new LookupDialog(StringTable.Get(-371488655), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = target
                }
            }, filter, DialogMode.Select)
            {
                Owner = (Window)this
            };
            itemDialog.ShowDialog();
        }

        /// <summary>
        /// F1 handler for the item fields. It is the same lookup as OpenItemLookup but targets the
        /// document's current field, and it returns true.
        /// </summary>
        private bool LookupItemForCurrentField()
        {
            string filter = string.Format(StringTable.Get(-371541437), headerCode);
            LookupDialog itemDialog = new LookupDialog(StringTable.Get(-371488655), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = document.Fields[document.CurrentIndex].sr
                }
            }, filter, DialogMode.Select)
            {
                Owner = (Window)this
            };
            itemDialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validator for the item fields. It checks a non-empty code against a forbidden substring
        /// and, unless unrestricted, four configured prefixes. It then writes the zero-padded code
        /// back and looks it up under headerCode, putting a translated message on the status bar
        /// whenever it rejects the code.
        /// </summary>
        private bool ValidateItemCode()
        {
            bool valid = true;
            // An empty field is accepted as it is, and valid stays true.
            if (document.Fields[document.CurrentIndex].sr.Text != string.Empty)
            {
                // Codes are trimmed and right-padded with '0' to eight characters; for example
                // "4711" becomes "47110000", and that padded form is what gets checked.
                string code = document.Fields[document.CurrentIndex].sr.Text.Trim().PadRight(8, '0');
                // A code that contains this string is rejected at once, before any configuration
                // is read.
                if (!code.Contains(StringTable.Get(-371548964)))
                {
                    // When the value read for key -371471800 converts through formatter.ToInt to
                    // more than zero, all four prefix checks are skipped.
                    bool unrestricted = formatter.ToInt(queries.SaveRecordFields(StringTable.Get(-371471800), null, null, null)) > 0;
                    bool allowed = true;
                    if (!unrestricted)
                    {
                        // The four prefixes are read and compared one after another. Each
                        // comparison runs only while the previous ones passed, and the first match
                        // sets allowed to false.
                        string prefix = queries.SaveRecordFields(StringTable.Get(-371565530), null, null, null);
                        allowed = code.Substring(0, prefix.Length) != prefix;
                        if (allowed)
                        {
                            prefix = queries.SaveRecordFields(StringTable.Get(-371565495), null, null, null);
                            allowed = code.Substring(0, prefix.Length) != prefix;
                        }
                        if (allowed)
                        {
                            prefix = queries.SaveRecordFields(StringTable.Get(-371565562), null, null, null);
                            allowed = code.Substring(0, prefix.Length) != prefix;
                        }
                        if (allowed)
                        {
                            prefix = queries.SaveRecordFields(StringTable.Get(-371565546), null, null, null);
                            allowed = code.Substring(0, prefix.Length) != prefix;
                        }
                    }
                    if (allowed)
                    {
                        // The padded code is written back before the lookup, so the field shows
                        // the form that was actually checked.
                        document.Fields[document.CurrentIndex].sr.Text = code;
                        // Status false means no record exists for this headerCode and code, and
                        // the message includes the code. When a record exists, the code is
                        // rejected if its -371547357 field equals the fixed value -371555223.
                        Shared.MyQuery myQuery = queries.OpenByNameCode(headerCode, code);
                        valid = myQuery.Status;
                        if (valid)
                        {
                            valid = myQuery.FieldGet(StringTable.Get(-371547357)) != StringTable.Get(-371555223);
                            if (!valid)
                            {
                                StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371467896));
                            }
                        }
                        else
                        {
                            StatusBar.MessageText.Text = string.Format(localizer.Translate(StringTable.Get(-371467930)), code);
                        }
                        // The query is freed on both the found and the not-found paths.
                        myQuery.FreeQuery();
                    }
                    else
                    {
                        StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371467948));
                        valid = false;
                    }
                }
                else
                {
                    StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371467966));
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// Each tax button passes the row's code box (cmg) and name box (cmh), so the dialog can
        /// fill both.
        /// </summary>
        private void Button31_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input30, Input32);
        }

        private void Button47_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input46, Input48);
        }

        private void Button63_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input62, Input64);
        }

        private void Button79_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input78, Input80);
        }

        private void Button95_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input94, Input96);
        }

        private void Button39_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input38, Input40);
        }

        private void Button55_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input54, Input56);
        }

        private void Button71_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input70, Input72);
        }

        private void Button87_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input86, Input88);
        }

        private void Button103_Click(object sender, RoutedEventArgs e)
        {
            OpenTaxLookup(Input102, Input104);
        }

        /// <summary>
        /// Opens the tax LookupDialog with two input holders, code then name, both bound to the
        /// given boxes.
        /// </summary>
        private void OpenTaxLookup(TextBox codeBox, TextBox nameBox)
        {
            LookupDialog taxDialog = new LookupDialog(StringTable.Get(-371487965), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371572162),
                    InputBox = codeBox
                },
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371551662),
                    InputBox = nameBox
                }
            }, DialogMode.Select)
            {
                Owner = (Window)this
            };
            taxDialog.ShowDialog();
        }

        /// <summary>
        /// F1 handler for the tax fields. It binds only the current field, so the tax name is
        /// filled later, when ValidateTaxCode runs for that field.
        /// </summary>
        private bool LookupTaxForCurrentField()
        {
            LookupDialog taxDialog = new LookupDialog(StringTable.Get(-371487965), new List<TextInputHolder>
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371572162),
                    InputBox = document.Fields[document.CurrentIndex].sr
                }
            }, DialogMode.Select)
            {
                Owner = (Window)this
            };
            taxDialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validator for the tax fields. An empty code clears the row's tax name. A non-empty code
        /// is validated through configStore, and then the row's tax name, net amount and two
        /// neighbouring fields are filled from the gross amount and the rate of that code.
        /// </summary>
        private bool ValidateTaxCode()
        {
            // This maps the field index to its position in its block of eight: the first-side tax
            // field at 8 + 8k gives 8, and the second-side one at 12 + 8k gives 12. For example,
            // index 20 gives (13 % 8) + 7 = 12.
            int column = (document.CurrentIndex - 7) % 8 + 7;
            // Here result is true when the field is blank, and that choice selects the clearing
            // branch below.
            bool result = document.GetText(document.CurrentIndex).Trim().Length == 0;
            // A column of 8 or less means the first side, and picks the separator SetupForm used
            // in the first-side field names.
            string separator = (column <= 8) ? StringTable.Get(-371548163) : StringTable.Get(-371549568);
            if (!result)
            {
                int index = 0;
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371572162));
                parameter.SetValue(string.Empty);
                parameters.Add(parameter);
                string taxName;
                // Passes a single parameter with an empty value. The boolean comes back as the
                // validator's result, and taxName receives the name found for the code.
                result = configStore.Validate((FormController)document, document.Fields[document.CurrentIndex].Name, document.GetText(document.Fields[document.CurrentIndex].Name), 5, ExecutionMode.Validate, StringTable.Get(-371479902), parameters, StringTable.Get(-371551662), out taxName);
                // Walks the rows, building each name as prefix + separator + blj(index + 1, 2),
                // and acts only on the first one that equals the current field's name. The index
                // variable always equals i.
                for (int i = 0; i < fieldRows.Count; i++)
                {
                    string fieldName = fieldRows[i].oct() + separator + formatter.blj(index + 1, 2);
                    string currentName = document.Fields[document.CurrentIndex].Name;
                    if (fieldName == currentName)
                    {
                        // If no rate record is found for the raw code, the loop stops. The tax
                        // name, amounts and result then stay as they were after
                        // configStore.Validate.
                        Shared.MyQuery myQuery = queries.OpenByRateCode(document.GetRawText(document.Fields[document.CurrentIndex].Name));
                        if (!myQuery.Status)
                        {
                            break;
                        }
                        // Finds the row whose cmg() is the very same object as the current field's
                        // sr by comparing references, and writes taxName into that row's cmh().
                        for (int j = 0; j < fieldRows.Count; j++)
                        {
                            if (fieldRows[j].cmg() == document.Fields[document.CurrentIndex].sr)
                            {
                                fieldRows[j].cmh().Text = taxName;
                                break;
                            }
                        }
                        double gross = document.GetNumber(StringTable.Get(-371461261));
                        // Takes the net amount out of a gross that includes the rate: a gross of
                        // 1270 at rate 27 gives 1270 / 127 * 100 = 1000.
                        double net = gross / (myQuery.FieldGetDouble(StringTable.Get(-371588604)) + 100.0) * 100.0;
                        // Writes the net amount, at two decimals, into the amount field named for
                        // row i with the same separator and suffix.
                        document.SetValue(fieldRows[i].ocv() + separator + formatter.blj(index + 1, 2), net, 2);
                        if (column <= 8)
                        {
                            // On the first side, with the tax field at index 8, gross goes into
                            // the sr of field 13 and gross - net into field 17. The bounds check
                            // skips the second write on the last pass, because index 40 + 9 is
                            // past the 47 fields.
                            document.Fields[document.CurrentIndex + 5].sr.Text = gross.ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                            if (document.CurrentIndex + 9 < document.Fields.Count)
                                document.Fields[document.CurrentIndex + 9].sr.Text = (gross - net).ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // On the second side, with the tax field at index 12, gross goes into
                            // field 9 and gross - net into field 21, again only if index + 9 is
                            // inside the field list.
                            document.Fields[document.CurrentIndex - 3].sr.Text = gross.ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                            if (document.CurrentIndex + 9 < document.Fields.Count)
                                document.Fields[document.CurrentIndex + 9].sr.Text = (gross - net).ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    }
                    index++;
                }
            }
            else
            {
                // For a blank code, the field value is cleared and the tax name box of the
                // matching row is emptied. The result stays true.
                document.SetValue(document.Fields[document.CurrentIndex].Name, string.Empty);
                int index = 0;
                for (int k = 0; k < fieldRows.Count; k++)
                {
                    string fieldName = fieldRows[k].oct() + separator + formatter.blj(index + 1, 2);
                    string currentName = document.Fields[document.CurrentIndex].Name;
                    if (fieldName == currentName)
                    {
                        fieldRows[k].cmh().Text = string.Empty;
                        break;
                    }
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// Empties every row box and the header inputs 5 through 17. Input2 and Input3, which hold
        /// the header code and its looked-up text, are left alone.
        /// </summary>
        private void ClearInputs()
        {
            foreach (FieldRow fieldRow in fieldRows)
            {
                fieldRow.cmf().Text = string.Empty;
                fieldRow.cmg().Text = string.Empty;
                fieldRow.cmh().Text = string.Empty;
                fieldRow.cmi().Text = string.Empty;
                fieldRow.cmj().Text = string.Empty;
            }
            Input5.Text = string.Empty;
            Input7.Text = string.Empty;
            Input9.Text = string.Empty;
            Input11.Text = string.Empty;
            Input13.Text = string.Empty;
            Input15.Text = string.Empty;
            Input17.Text = string.Empty;
        }

        private void Button110_Click(object sender, RoutedEventArgs e)
        {
            // The button and the F2 key on the item fields share the same template loader.
            LoadTemplate();
        }

        /// <summary>
        /// Asks for a template key in Input109 and, if one is given, replaces all row contents with
        /// the template's lines. Each line's percentage is applied to the current gross amount. It
        /// always returns true.
        /// </summary>
        private bool LoadTemplate()
        {
            // Input109 is cleared first, so it is still empty afterwards if the dialog closed
            // without a choice, and in that case nothing is changed.
            Input109.Text = string.Empty;
            string templateKey = StringTable.Get(-371472759);
            InputDialog templateDialog = new InputDialog(
              StringTable.Get(-371479968),
              new List<TextInputHolder>
              {
                new TextInputHolder()
                {
                  Caption = templateKey,
                  InputBox = Input109
                }
              },
              DialogMode.Select);
            templateDialog.Owner = (Window)this;
            templateDialog.ShowDialog();
            if (Input109.Text != string.Empty)
            {
                // The rows are cleared only after a key was chosen, so that cancelling keeps what
                // the user had typed.
                foreach (FieldRow fieldRow in fieldRows)
                {
                    fieldRow.cmf().Text = string.Empty;
                    fieldRow.cmg().Text = string.Empty;
                    fieldRow.cmh().Text = string.Empty;
                    fieldRow.cmi().Text = string.Empty;
                    fieldRow.cmj().Text = string.Empty;
                }
                // Gross is read once, before the loop, so every template line is scaled from the
                // same value.
                double gross = document.GetNumber(StringTable.Get(-371461261));
                Shared.MyQuery myQuery = queries.OpenByIdentifier(Input109.Text);
                while (myQuery.Status)
                {
                    // The template's slot number is one-based; a stored 3 becomes slot 2. Lines
                    // with slot 5 or higher are skipped.
                    int slot = formatter.ToInt(myQuery.FieldGet(StringTable.Get(-371468172))) - 1;
                    if (slot < 5)
                    {
                        int offset;
                        // A side value equal to the first-side separator keeps offset 0, and any
                        // other value adds 5. So slot 2 fills fieldRows[2] or fieldRows[7].
                        offset = !(myQuery.FieldGet(StringTable.Get(-371468186)) == StringTable.Get(-371548163)) ? 5 : 0;
                        fieldRows[slot + offset].cmf().Text = myQuery.FieldGet(StringTable.Get(-371468096));
                        fieldRows[slot + offset].cmg().Text = myQuery.FieldGet(StringTable.Get(-371468110));
                        // The tax name is looked up only for a non-blank tax code; a blank code
                        // leaves the name empty.
                        fieldRows[slot + offset].cmh().Text = myQuery.FieldGet(StringTable.Get(-371468110)).Trim() == string.Empty ? string.Empty : queries.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), myQuery.FieldGet(StringTable.Get(-371468110)), StringTable.Get(-371551662), null);
                        fieldRows[slot + offset].cmj().Text = myQuery.FieldGet(StringTable.Get(-371468138));
                        // The line's percentage is applied to gross: a gross of 2000 at 25 gives
                        // 2000 * 25 / 100 = 500, formatted with the -371549110 format in the
                        // invariant culture.
                        double amount = gross * myQuery.FieldGetDouble(StringTable.Get(-371468124)) / 100.0;
                        fieldRows[slot + offset].cmi().Text = amount.ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // Skip advances the query, and the loop ends when Status turns false.
                    myQuery.Skip();
                }
            }
            return true;
        }

        /// <summary>
        /// Prepare callback for the DocumentController. It shows headerCode in Input2 and the value
        /// looked up for it in Input3, and returns true.
        /// </summary>
        private bool InitializeHeader()
        {
            Input2.Text = headerCode;
            Input3.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), headerCode, StringTable.Get(-371555588), null);
            return true;
        }

        /// <summary>
        /// Save callback. Every row with a non-empty item box becomes an ItemRow that is added to
        /// the collection for its side. After that it refreshes the owner's views, clears the
        /// inputs, recomputes the four totals and puts focus back on Input5.
        /// </summary>
        private bool SaveRows()
        {
            InvoiceController controller = new InvoiceController();
            string headerValue = queries.ReadFieldByKey(headerCode, null);
            int index = 0;
            foreach (FieldRow current in fieldRows)
            {
                if (current.cmf().Text != string.Empty)
                {
                    string sideKey;
                    ObservableCollection<ItemRow> targetItems;
                    string pairedItems;
                    // Rows 0 to 4 go to firstItems, and their pairedItems lists the filled item
                    // codes of rows 5 to 9. Second-side rows get the mirror of this.
                    if (index < 5)
                    {
                        sideKey = StringTable.Get(-371548163);
                        targetItems = firstItems;
                        pairedItems = string.Empty;
                        for (int i = 5; i < 10; i++)
                        {
                            if (fieldRows[i].cmf().Text != string.Empty)
                            {
                                // Codes are joined with the -371549532 string placed after each
                                // one. For example, codes A and B give A, separator, B, separator
                                // before the trim.
                                pairedItems = pairedItems + fieldRows[i].cmf().Text + StringTable.Get(-371549532);
                            }
                        }
                        if (pairedItems.Length > 0)
                        {
                            // Drops the last character of the joined text. When nothing on the
                            // other side is filled, pairedItems stays empty.
                            pairedItems = pairedItems.Substring(0, pairedItems.Length - 1);
                        }
                    }
                    else
                    {
                        sideKey = StringTable.Get(-371549568);
                        targetItems = secondItems;
                        pairedItems = string.Empty;
                        for (int j = 0; j < 5; j++)
                        {
                            if (fieldRows[j].cmf().Text != string.Empty)
                            {
                                pairedItems = pairedItems + fieldRows[j].cmf().Text + StringTable.Get(-371549532);
                            }
                        }
                        if (pairedItems.Length > 0)
                        {
                            pairedItems = pairedItems.Substring(0, pairedItems.Length - 1);
                        }
                    }
                    string itemName;
                    // itemName receives the name read for this code under headerCode, and it
                    // becomes the item's AccountName.
                    queries.TryGetFieldWithTransaction(headerCode, current.cmf().Text, out itemName, null);
                    // Each saved row opens, numbers and commits its own transaction, so three
                    // filled rows use three transactions and get three numbers.
                    QueryOptions transaction = connection.BeginTransaction();
                    string number;
                    number = queries.NextNumberCode(StringTable.Get(-371556359), transaction);
                    connection.Commit(transaction);
                    ItemRow item = new ItemRow
                    {
                        T001_02 = current.cmf().Text,
                        AccountName = itemName,
                        Amount = formatter.ParseNumber(current.cmi().Text.Replace(StringTable.Get(-371549532), string.Empty)),
                        CounterAccount = pairedItems,
                        DocumentNumber = Input7.Text,
                        Group = Input9.Text,
                        Text = Input5.Text,
                        VatCode = current.cmg().Text,
                        VatRate = queries.GetAmountTotal(current.cmg().Text, null),
                        DueDate = Input13.Text,
                        FulfilmentDate = Input15.Text,
                        CostCentre = string.Empty,
                        Project = string.Empty,
                        JobNumber = current.cmj().Text
                    };
                    // Stores the side separator string on the item through cwv.
                    item.cwv(sideKey);
                    item.EntryDate = Input11.Text;
                    item.Sequence = number;
                    item.Source = StringTable.Get(-371557116);
                    item.Currency = headerValue;
                    item.CurrencyAmount = formatter.ParseNumber(current.cmi().Text.Replace(StringTable.Get(-371549532), string.Empty));
                    item.Rate = 1.0;
                    item.DocumentType = StringTable.Get(-371556368);
                    item.LinkedItem = StringTable.Get(-371487431);
                    item.RecordType = Formatter.bku;
                    item.cwk(0);
                    item.cxb(string.Empty);
                    item.cwn(0.0);
                    item.Icon = InvoiceController.StatusIcons[1];
                    // The item text is updated before the item is added, so the owner's list never
                    // shows it without that text.
                    controller.UpdateItemText(item);
                    targetItems.Add(item);
                }
                index++;
            }
            // Refreshes both default views so the owner's lists show the added items.
            CollectionViewSource.GetDefaultView(firstListView.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(secondListView.ItemsSource).Refresh();
            // Clears the inputs before totalling; the totals come from the collections, not from
            // the boxes.
            ClearInputs();
            double firstTotal;
            // Both running totals start at zero and are passed by reference to UpdateTotals.
            double secondTotal = firstTotal = 0.0;
            controller.UpdateTotals(firstItems, secondItems, totalBox1, totalBox2, totalBox3, totalBox4, ref firstTotal, ref secondTotal);
            Input5.Focus();
            // Always returns false to the DocumentController's Save check, after the items have
            // already been added.
            return false;
        }
    }
}
