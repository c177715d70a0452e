/*
 * Edit window for a record identified by the values in CodeBox, NameBox and NoteBox, driven by a
 * DocumentController. It also works without a ReportRequest: it then opens in new mode with an
 * empty code and a default title. CodeBox is never editable, and with a request in new mode it is
 * prefilled from queryService. NameBox and NoteBox each have an F1 lookup and an F2 editor, and
 * their validators fill DescriptionBox and MessageBox. SaveRecord inserts, updates or deletes
 * inside a transaction and returns true only after a successful modify or delete.
 */
using Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class RecordEditWindow7 : BaseWindow
    {

        private DocumentController controller;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        private readonly ReportRequest request;

        public RecordEditWindow7(ReportRequest source)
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
            string[] sa = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            // Without a request, the title uses a translated default name and sa[0], the same
            // suffix a request in the first mode would get.
            Title = request != null ? request.GetTitle() + StringTable.Get(-371551719) + sa[(int)request.Mode] : localizer.Translate(StringTable.Get(-371463912)) + StringTable.Get(-371551719) + sa[0];
            controller = new DocumentController(this)
            {
                TableName = StringTable.Get(-371564856),
                OwnerWindow = this,
                InitHandler = new IsReadyCheck(OnInitialize),
                Mode = request != null ? request.Mode : EditMode.New,
                SaveHandler = new IsEnabledCheck(SaveRecord),
                StatusControl = StatusBar,
                CloseControl = CloseButton
            };
            // The code comes from queryService for a new record, from the request when modifying
            // or deleting, and is empty with no request. ValidateRequired is its only check.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371472868), request != null ? request.Mode == EditMode.New ? queryService.SaveRecordFields(StringTable.Get(-371555379)) : request.GetFieldValue(StringTable.Get(-371472868)) : string.Empty, new ActionHandler(controller.ValidateRequired), CodeLabel, CodeBox));
            // Besides its own box, the name field is given DescriptionBox, which its validator and
            // lookups fill.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371463921), request != null ? request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371463921)) : string.Empty, new ActionHandler(ValidateNameCode), NameLabel, NameBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Shortcut = Key.F1,
                    Button = CodeLookupButton,
                    Handler = new IsValidCheck(ShowNameLookup),
                },
                new KeyBinding()
                {
                    Shortcut = Key.F2,
                    Button = NameLookupButton,
                    Handler = new IsValidCheck(OpenNameEditor),          
                }
            }
            , DescriptionBox));
            // The note field is likewise given MessageBox, where its validator writes the
            // looked-up text.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371564865), request != null ? request.Mode == EditMode.New ? string.Empty : request.GetFieldValue(StringTable.Get(-371564865)) : string.Empty, new ActionHandler(ValidateNote), NoteLabel, NoteBox, new List<KeyBinding>()
            {
                new KeyBinding()
                {
                    Shortcut = Key.F1,
                    Button = NoteSearchButton,
                    Handler = new IsValidCheck(ShowNoteSearch),          
                },
                new KeyBinding()
                {
                    Shortcut = Key.F2,
                    Button = NoteEditButton,
                    Handler = new IsValidCheck(OpenNoteEditor),          
                }
            }
            , MessageBox));
            controller.Initialize();
        }

        private bool ValidateNameCode()
        {
            // The name is left-padded with '0' to at least 3 characters, so "7" becomes "007". The
            // code and name pair is then looked up. A hit fills DescriptionBox and a miss clears
            // it, and the query's Status is the validation result.
            NameBox.Text = NameBox.Text.PadLeft(3, '0');
            MyQuery mp = queryService.OpenByPairValues(CodeBox.Text, NameBox.Text);
            bool b = mp.Status;
            if (b == true)
            {
                DescriptionBox.Text = mp.FieldGet(StringTable.Get(-371463714));
            }
            else
            {
                DescriptionBox.Text = string.Empty;
            }
            mp.FreeQuery();
            return b;
        }

        private bool ShowNameLookup()
        {
            // The lookup is filtered by a format string combined with the same queryService value
            // that prefills a new code.
            string s = string.Format(StringTable.Get(-371463951), queryService.SaveRecordFields(StringTable.Get(-371555379)));
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371463959), new List<TextInputHolder>()
            {
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371572650),
                    InputBox = NameBox       
                },
                new TextInputHolder()
                {
                    Caption = StringTable.Get(-371463714),
                    InputBox = DescriptionBox       
                }
            }, s, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool OpenNameEditor()
        {
            // F2 opens RecordEditWindow8 on the name and description boxes and reports success
            // right away.
            new RecordEditWindow8(this, NameBox, DescriptionBox);
            return true;
        }

        private bool ValidateNote()
        {
            // An empty note fails validation and clears MessageBox. A non-empty note has two
            // checks to pass.
            bool x = NoteBox.Text != string.Empty;
            if (x == true)
            {
                // The first check validates the note against a lookup table using the limit 5 and
                // ExecutionMode.Lookup, writing the found text into MessageBox.
                x = configStore.ValidateCode(controller, StringTable.Get(-371564865), controller.GetFieldValue(StringTable.Get(-371564865)), 5, ExecutionMode.Lookup, StringTable.Get(-371479902), new List<QueryParameter>()
                {
                    new QueryParameter()
                    {
                        Name = StringTable.Get(-371572162),
                        Value = string.Empty
                    }
                }
                , StringTable.Get(-371551662), MessageBox);
                if (x == true)
                {
                    // The second check queries the code, name and note combination. When that
                    // query's Status is true, x becomes false and a translated message appears in
                    // the status bar.
                    MyQuery mp = connection.AddQuery(StringTable.Get(-371463969), new List<QueryParameter>()
                    {
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371472868),
                            Value = CodeBox.Text       
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371463921),
                            Value = NameBox.Text       
                        },
                        new QueryParameter()
                        {
                            Name = StringTable.Get(-371564865),
                            Value = NoteBox.Text            
                        }
                    }
                    , true);
                    x = !mp.Status;
                    if (x == false)
                    {
                        StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371464052));
                    }
                    mp.FreeQuery();
                }
            }
            else
            {
                MessageBox.Text = string.Empty;
            }
            return x;
        }

        private bool ShowNoteSearch()
        {
            // F1 on the note delegates to the controller's confirm dialog, and its result becomes
            // the binding's result.
            return controller.ShowConfirmDialog(NoteBox, MessageBox);
        }

        private bool OpenNoteEditor()
        {
            new RecordDetailWindow(this, NoteBox, MessageBox);
            return true;
        }

        private bool OnInitialize()
        {
            // CodeBox is disabled in every mode, because its value always comes from the request
            // or from queryService.
            CodeBox.IsEnabled = false;
            // Modify and delete lock the name and note inputs and all four lookup buttons.
            // MessageBox and DescriptionBox are filled by the same lookups the validators would
            // run.
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                NameBox.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                NameLookupButton.IsEnabled = false;
                NoteSearchButton.IsEnabled = false;
                NoteEditButton.IsEnabled = false;
                MessageBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), NoteBox.Text, StringTable.Get(-371551662));
                MyQuery mp = queryService.OpenByPairValues(CodeBox.Text, NameBox.Text);
                if (mp.Status == true)
                {
                    DescriptionBox.Text = mp.FieldGet(StringTable.Get(-371463714));
                }
                mp.FreeQuery();
            }
            return true;
        }

        private bool SaveRecord()
        {
            // s is appended to the query text and reused as the Update and Delete condition, with
            // the three key parameters.
            string s = StringTable.Get(-371464070);
            List<QueryParameter> parameters = new List<QueryParameter>()
            {
                new QueryParameter()
                {
                    Name = StringTable.Get(-371472868),
                    Value = CodeBox.Text       
                },
                new QueryParameter()
                {
                    Name = StringTable.Get(-371463921),
                    Value = NameBox.Text         
                },
                new QueryParameter()
                {
                    Name = StringTable.Get(-371564865),
                    Value = NoteBox.Text            
                }             
            };
            MyQuery mp = connection.AddQuery(StringTable.Get(-371464142) + s, parameters, true);
            QueryOptions kh = connection.BeginTransaction();
            // Field values are written into the query only for a new record, just before the
            // insert.
            if (controller.Mode == EditMode.New)
            {
                mp.FieldPut(StringTable.Get(-371472868), CodeBox.Text);
                mp.FieldPut(StringTable.Get(-371463921), NameBox.Text);
                mp.FieldPut(StringTable.Get(-371564865), NoteBox.Text);
            }
            int x;
            if (controller.Mode == EditMode.New)
            {
                x = mp.Insert(controller.TableName, kh);
            }
            else if (controller.Mode == EditMode.Modify)
            {
                x = mp.Update(controller.TableName, s, parameters, kh);
            }
            else
            {
                x = mp.Delete(controller.TableName, s, parameters, kh);
            }
            if (x >= 0)
            {
                var committed = connection.Commit(kh);
                // With no request, a successful commit is not reported anywhere. A failed
                // operation rolls back in either case.
                if (request != null)
                {
                    request.Saved = committed;
                    if (request.Saved == true)
                    {
                        request.Refresh();
                    }
                }
            }
            else
            {
                connection.Rollback(kh);
            }
            mp.FreeQuery();
            // Focus returns to NameBox after every save attempt.
            NameBox.Focus();
            // A successful insert still returns false, while a successful update or delete returns
            // true. An insert result of 1 in new mode gives false, and an update result of 1 gives
            // true.
            return controller.Mode != EditMode.New && x >= 0;
        }
    }
}
