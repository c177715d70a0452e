/*
 * Edit window for one record of a fixed table, opened in new, modify or delete mode from a
 * ReportRequest, and shown as soon as it is constructed. SetupForm registers four fields with a
 * FormController. Each field gets a label, a text box and a validator, and three of them also get
 * an F1 key bound to a lookup button. The controller receives OnInitialize as its init handler and
 * SaveRecord as its save handler. Lookups open LookupDialog instances that write the picked values
 * straight into the bound boxes. SaveRecord inserts, updates or deletes inside a transaction,
 * commits or rolls back, and records in the request whether the change was committed.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ItemEditWindow : BaseWindow
    {

        private FormController controller;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        private readonly ReportRequest request;

        /// <summary>
        /// Owner is taken from the request before InitializeComponent, and Show runs at the end of
        /// the constructor, so creating an instance is all it takes to display the window.
        /// </summary>
        public ItemEditWindow(ReportRequest source)
        {
            if (source != null)
            {
                request = source;
                this.Owner = source.OwnerWindow;
            }
            InitializeComponent();
            SetupForm();
            Show();
        }

        private void SetupForm()
        {
            // The title suffix is s[(int)request.Mode], so the mode's integer value must be 0, 1
            // or 2 and must follow this array's order; any other value is out of range.
            string[] s = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = request.GetTitle() + StringTable.Get(-371551719) + s[(int)request.Mode];
            controller = new FormController()
            {
                TableName = StringTable.Get(-371478076),
                OwnerWindow = this,
                InitHandler = new IsReadyCheck(OnInitialize),
                Mode = request.Mode,
                SaveHandler = new IsEnabledCheck(SaveRecord),
                StatusControl = StatusBar,
                CloseControl = CloseButton
            };
            // In new mode every field starts empty. In the other modes each field starts from the
            // request's value under the same field name. The code field's validator also fills
            // NameBox as a side effect.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371472854), request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371472854)), new ActionHandler(ValidateCode), CodeLabel, CodeBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Shortcut = Key.F1,
                    Handler = new IsValidCheck(ShowCodeLookup),
                    Button = CodeLookupButton        
                }
            }));
            // The description field accepts any value through the controller's NoValidation
            // handler.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371465706), request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371465706)), new ActionHandler(controller.NoValidation), DescriptionLabel, DescriptionBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371465886), request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371465886)), new ActionHandler(ValidateTaxCode), TaxCodeLabel, TaxCodeBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Shortcut = Key.F1,
                    Handler = new IsValidCheck(ShowTaxCodeLookup),
                    Button = TaxCodeLookupButton     
                }
            }));
            // The account field, like the tax code field, is padded by its validator and has an F1
            // lookup.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371465900), request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371465900)), new ActionHandler(ValidateAccount), AccountLabel, AccountBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Shortcut = Key.F1,
                    Handler = new IsValidCheck(ShowAccountLookup),
                    Button = AccountLookupButton        
                }
            }));
            controller.Initialize();
        }

        private bool ValidateCode()
        {
            string s;
            // The store checks the current code value against a lookup table using the limit 6,
            // ExecutionMode.Normal and one empty-valued parameter. It returns validity and hands
            // back a text through s, which is trimmed into NameBox.
            bool x = configStore.ValidateCode(controller, StringTable.Get(-371472854), controller.GetFieldValue(StringTable.Get(-371472854)), 6, ExecutionMode.Normal, StringTable.Get(-371478063), new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-371472842), 
                    Value = string.Empty
                }
            }
            , StringTable.Get(-371540853), out s);
            NameBox.Text = s.Trim();
            return x;
        }

        private bool ShowCodeLookup()
        {
            // The dialog is bound to CodeBox and NameBox, so a selection fills both. The method
            // returns true whether or not anything was picked.
            LookupDialog il1 = new LookupDialog(StringTable.Get(-371464998), new List<TextInputHolder>()
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371472842),
                    InputBox = CodeBox       
                },
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371540853),
                    InputBox = NameBox       
                }
            }, DialogMode.Select);
            il1.Owner = this;
            il1.ShowDialog();
            return true;
        }

        private bool ValidateTaxCode()
        {
            // A non-empty tax code is right-padded with '0' to at least 8 characters, so "123"
            // becomes "12300000". Longer values are left alone, and an empty box stays empty and
            // still passes.
            if (TaxCodeBox.Text != string.Empty)
            {
                TaxCodeBox.Text = TaxCodeBox.Text.PadRight(8, '0');
            }
            return true;
        }

        private bool ShowTaxCodeLookup()
        {
            // The dialog gets an extra format string built from two table entries.
            // ShowAccountLookup uses the same title, caption and format but writes into AccountBox
            // instead.
            string wmf = string.Format(StringTable.Get(-371541437), StringTable.Get(-371538986));
            LookupDialog mfl = new LookupDialog(StringTable.Get(-371488655), new List<TextInputHolder>()
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = TaxCodeBox       
                }
            }, wmf, DialogMode.Select);
            mfl.Owner = this;
            mfl.ShowDialog();
            return true;
        }

        private bool ValidateAccount()
        {
            if (AccountBox.Text.Length > 0)
            {
                // As with the tax code, a non-empty account becomes at least 8 characters long, so
                // "45" becomes "45000000".
                AccountBox.Text = AccountBox.Text.PadRight(8, '0');
            }
            return true;
        }

        private bool ShowAccountLookup()
        {
            string wmf = string.Format(StringTable.Get(-371541437), StringTable.Get(-371538986));
            LookupDialog mfl = new LookupDialog(StringTable.Get(-371488655), new List<TextInputHolder>()
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371548411),
                    InputBox = AccountBox       
                }
            }, wmf, DialogMode.Select);
            mfl.Owner = this;
            mfl.ShowDialog();
            return true;
        }

        private bool OnInitialize()
        {
            // Modify and delete lock the code, description and code lookup. NameBox is filled by
            // looking up CodeBox's value. The checkbox is ticked when the stored flag equals a
            // fixed string. Delete also locks the remaining lookups and the checkbox, leaving
            // nothing editable.
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                CodeBox.IsEnabled = false;
                DescriptionBox.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                NameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371478063), StringTable.Get(-371472842), CodeBox.Text, StringTable.Get(-371540853));
                ActiveCheckBox.IsChecked = request.GetFieldValue(StringTable.Get(-371465704)) == StringTable.Get(-371548322);
                if (controller.Mode == EditMode.Delete)
                {
                    TaxCodeLookupButton.IsEnabled = false;
                    AccountLookupButton.IsEnabled = false;
                    ActiveCheckBox.IsEnabled = false;
                }
            }
            return true;
        }
        private bool SaveRecord()
        {
            bool x = true;
            // s is appended to the query text and reused as the condition for Update and Delete,
            // together with the code and description parameters.
            string s = StringTable.Get(-371465718);
            List<QueryParameter> parameters = new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-371472854), 
                    Value = CodeBox.Text       
                },
                new QueryParameter()
                {
                    Name = StringTable.Get(-371465706), 
                    Value = DescriptionBox.Text       
                }
            };
            MyQuery mp = connection.AddQuery(StringTable.Get(-371458604) + s, parameters, true);
            QueryOptions kh = connection.BeginTransaction();
            // Field info is cleared before the controller's field values are copied in. The two
            // following lines then write the account and active columns themselves, after the
            // copy.
            mp.ClearFieldsInfo();
            queryService.CopyRecordFields(controller, mp);
            mp.SetNull(StringTable.Get(-371465900));
            // x is still true at this point, so this tests IsChecked == true; an indeterminate
            // checkbox is stored as inactive.
            mp.FieldPut(StringTable.Get(-371465704), ActiveCheckBox.IsChecked == x ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
            // Any mode other than New and Modify deletes. A negative result from the query counts
            // as failure.
            if (controller.Mode == EditMode.New)
            {
                x = mp.Insert(controller.TableName, kh) >= 0;
            }
            else if (controller.Mode == EditMode.Modify)
            {
                x = mp.Update(controller.TableName, s, parameters, kh) >= 0;
            }
            else
            {
                x = mp.Delete(controller.TableName, s, parameters, kh) >= 0;
            }
            if (x == true)
            {
                // request.Saved holds the commit result, and the caller's view is refreshed only
                // after a successful commit. The method still returns x, the outcome of the
                // operation itself.
                request.Saved = connection.Commit(kh);
                if (request.Saved == true)
                {
                    request.Refresh();
                }
            }
            else
            {
                connection.Rollback(kh);
            }
            // The query is freed on both the commit and the rollback paths.
            mp.FreeQuery();
            return x;
        }
    }
}
