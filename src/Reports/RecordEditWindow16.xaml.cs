using Newtonsoft.Json;
using Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class RecordEditWindow16 : BaseWindow
    {
        private BindingHost controller;
        private string ledgerKey;
        private string listType;
        private EditMode editMode;
        private TextBox firstTotalBox;
        private TextBox secondTotalBox;
        private TextBox thirdTotalBox;
        private TextBox fourthTotalBox;
        private ListView firstListView;
        private ListView secondListView;
        private ObservableCollection<RecordItem> firstItems;
        private ObservableCollection<RecordItem> secondItems;
        private RecordItem selectedItem;
        private bool splitMode;
        private bool initialActive;
        private readonly Window ownerWindow;
        private bool singleTag;

        private readonly CodeValidator validator = new CodeValidator();
        private readonly Formatter formatter = new Formatter();
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private List<ListItem> listTypes = new List<ListItem>();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queries = new QueryService();
        private bool firstStep = true;
        private readonly ItemRegistry registry = new ItemRegistry();
        private readonly string[] pendingCodes = new string[8];
        private string[] pendingTags = new string[8];
        private int codeIndex = -1;
        private int lastCodeIndex = -1;
        private int tagIndex = -1;
        private int lastTagIndex = -1;
        private ObservableCollection<RecordItem> newItems = new ObservableCollection<RecordItem>();

        public RecordEditWindow16(Window owner, string ledger, ListView firstList, ListView secondList, ObservableCollection<RecordItem> firstRows, ObservableCollection<RecordItem> secondRows,
                                  string type, TextBox firstTotal, TextBox secondTotal, TextBox thirdTotal, TextBox fourthTotal, EditMode mode, bool split)
        {
            Owner = owner;
            ownerWindow = owner;
            ledgerKey = ledger;
            firstListView = firstList;
            secondListView = secondList;
            firstItems = firstRows;
            secondItems = secondRows;
            listType = type;
            firstTotalBox = firstTotal;
            secondTotalBox = secondTotal;
            thirdTotalBox = thirdTotal;
            fourthTotalBox = fourthTotal;
            editMode = mode;
            splitMode = split;

            if (mode == EditMode.Modify)
            {
                if (type == StringTable.Get(-371548163))
                {
                    selectedItem = (RecordItem)firstList.SelectedItem;
                }
                else
                {
                    selectedItem = (RecordItem)secondList.SelectedItem;
                }

                initialActive = selectedItem.IsActive();
            }
            else
            {
                initialActive = false;
            }

            InitializeComponent();
            SetupFields();
            Show();
        }


        private void SetupFields()
        {
            string[] titles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = localizer.Translate(StringTable.Get(-371471984)) + StringTable.Get(-371551719) + titles[(int)editMode];
            controller = new BindingHost(this)
            {
                TableName = string.Empty,
                HostWindow = this,
                InitializeHandler = InitializeForm,
                Mode = editMode,
                SaveHandler = Save,
                Status = statusBar,
                SaveButton = saveButton
            };
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549026), selectedItem != null ? selectedItem.T001_02 : string.Empty, localizer.Translate(StringTable.Get(-371549026)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), ValidateCode, codeLabel, codeTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = LookupCode, Button = lookupCodeButton},
                new KeyBinding{Key = Key.F2, Handler = SearchCode, Button = searchCodeButton},
                new KeyBinding{Key = Key.F4, Handler = FillFromPending}
            }, nameTextBox));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549560), selectedItem != null ? selectedItem.AltName : queries.ReadFieldByKey(ledgerKey, null), localizer.Translate(StringTable.Get(-371549560)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), ValidateAltName, nameLabel, altNameTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickAltName, Button = pickAltNameButton}
            }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371467804), selectedItem != null ? selectedItem.Quantity : 0, localizer.Translate(StringTable.Get(-371467804)), StringTable.Get(-371548330), 13, 2, StringTable.Get(-371467824), controller.ValidateAny, nameLabel, quantityTextBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371557108), selectedItem != null ? selectedItem.UnitFactor : 1, localizer.Translate(StringTable.Get(-371557108)), StringTable.Get(-371548330), 12, 6, StringTable.Get(-371467832), RecalculatePrice, quantityLabel, unitTextBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371557069), selectedItem != null ? selectedItem.Price : 0, localizer.Translate(StringTable.Get(-371557069)), StringTable.Get(-371548330), 13, 2, StringTable.Get(-371467824), PriceChanged, unitLabel, priceTextBox));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549147), selectedItem != null ? selectedItem.GroupCode : string.Empty, localizer.Translate(StringTable.Get(-371549147)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), ValidateGroup, priceLabel, groupTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickGroup, Button = pickGroupButton},
                new KeyBinding{Key = Key.F2, Handler = ShowGroupDetail, Button = groupDetailButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549161), selectedItem != null ? selectedItem.CategoryCode : string.Empty, localizer.Translate(StringTable.Get(-371549161)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), ValidateCategory, groupLabel, categoryTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickCategory, Button = pickCategoryButton},
                new KeyBinding{Key = Key.F2, Handler = ShowCategoryDetail, Button = categoryDetailButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549159), selectedItem != null ? selectedItem.SubcategoryCode : string.Empty, localizer.Translate(StringTable.Get(-371549159)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), ValidateSubcategory, categoryLabel, subcategoryTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickSubcategory, Button = pickSubcategoryButton},
                new KeyBinding{Key = Key.F2, Handler = ShowSubcategoryDetail, Button = subcategoryDetailButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549133), selectedItem != null ? selectedItem.Tags : string.Empty, localizer.Translate(StringTable.Get(-371549133)), StringTable.Get(-371555410), 26, 0, StringTable.Get(-371467872), ValidateTags, subcategoryLabel, tagsTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = AppendTag, Button = appendTagButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549070), selectedItem != null ? selectedItem.Notes : string.Empty, localizer.Translate(StringTable.Get(-371549070)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), controller.ValidateAny, notesLabel, notesTextBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549084), selectedItem != null ? selectedItem.OwnerCode : string.Empty, localizer.Translate(StringTable.Get(-371549084)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), controller.ValidateLookup, ownerLabel, ownerTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickOwner, Button = pickOwnerButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549098), selectedItem != null ? selectedItem.Location : string.Empty, localizer.Translate(StringTable.Get(-371549098)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), controller.ValidateAny, locationLabel, locationTextBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371551648), selectedItem != null ? selectedItem.ContactCode : string.Empty, localizer.Translate(StringTable.Get(-371551648)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), ValidateContact, contactLabel, contactTextBox, new List<KeyBinding>
            {
                new KeyBinding{Key = Key.F1, Handler = PickContact, Button = pickContactButton}
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549056), selectedItem != null ? selectedItem.Remarks : string.Empty, localizer.Translate(StringTable.Get(-371549056)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateText, remarksLabel, remarksTextBox, new List<KeyBinding>
            {
                new KeyBinding{ Key = Key.F1, Handler = controller.OpenTextEditor },
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371557088), selectedItem != null ? selectedItem.Reference : string.Empty, localizer.Translate(StringTable.Get(-371557088)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateOptionalText, referenceLabel, referenceTextBox, new List<KeyBinding>
            {
                new KeyBinding{ Key = Key.F1, Handler = controller.OpenTextEditor },
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371549538), selectedItem != null ? selectedItem.Comment : string.Empty, localizer.Translate(StringTable.Get(-371549538)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), controller.ValidateOptionalText, commentLabel, commentTextBox, new List<KeyBinding>
            {
                new KeyBinding{ Key = Key.F1, Handler = controller.OpenTextEditor },
            }));

            controller.BindFields();
        }

        private bool FillFromPending()
        {
            typeComboBox.SelectedIndex = 1;

            double debit = 0;
            double credit = 0;

            registry.UpdateTotals(firstItems, secondItems, firstTotalBox, secondTotalBox, thirdTotalBox, fourthTotalBox, ref debit, ref credit);

            debit = debit - credit;

            if (debit < 0)
            {
                debit *= -1;
            }

            controller.SetFieldValue(StringTable.Get(-371557069), debit, 2);

            codeTextBox.Text = pendingCodes[0];



            String tax_code;
            queries.TryGetFieldWithTransaction(ledgerKey, codeTextBox.Text, out tax_code, null);
            nameTextBox.Text = tax_code;


            String snull = string.Empty;
            foreach (var item in pendingTags)
            {
                if (item != null && item != string.Empty)
                {
                    snull = snull + item + StringTable.Get(-371549532);
                }
            }

            if (snull != string.Empty)
            {
                snull = snull.Substring(0, snull.Length - 1);
            }

            tagsTextBox.Text = snull;
            groupTextBox.Text = string.Empty;
            categoryTextBox.Text = string.Empty;
            subcategoryTextBox.Text = string.Empty;

            contactTextBox.Text = string.Empty;
            contactNameTextBox.Text = string.Empty;

            return true;

        }

        private bool ValidateCode()
        {
            bool found = false;
            string code;

            code = codeTextBox.Text.Trim().PadRight(8, '0');

            if (code.Contains(StringTable.Get(-371548964)) == false)
            {
                bool allowAll = formatter.ToInt(queries.SaveRecordFields(StringTable.Get(-371471800), null, null, null)) > 0;
                bool allowed = true;

                if (allowAll == false)
                {
                    String acc_first = queries.SaveRecordFields(StringTable.Get(-371565530), null, null, null);
                    allowed = code.Substring(0, acc_first.Length) != acc_first;
                    if (allowed) { acc_first = queries.SaveRecordFields(StringTable.Get(-371565495), null, null, null); allowed = code.Substring(0, acc_first.Length) != acc_first; }
                    if (allowed) { acc_first = queries.SaveRecordFields(StringTable.Get(-371565562), null, null, null); allowed = code.Substring(0, acc_first.Length) != acc_first; }
                    if (allowed) { acc_first = queries.SaveRecordFields(StringTable.Get(-371565546), null, null, null); allowed = code.Substring(0, acc_first.Length) != acc_first; }
                }

                if (allowed)
                {
                    codeTextBox.Text = code;

                    MyQuery query = queries.OpenByNameCode(ledgerKey, code);
                    found = query.Status;

                    if (found)
                    {
                        nameTextBox.Text = query.FieldGet(StringTable.Get(-371549400));

                        found = query.FieldGet(StringTable.Get(-371547357)) != StringTable.Get(-371555223);

                        if (found)
                        {
                            found = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), ledgerKey, StringTable.Get(-371549320), null) != string.Empty;
                            if (found)
                            {
                                if (HasSpecialPrefix(code) || HasSpecialPrefix(tagsTextBox.Text))
                                {
                                    contactTextBox.IsEnabled = true;
                                    pickContactButton.IsEnabled = true;
                                    referenceTextBox.IsEnabled = true;
                                    commentTextBox.IsEnabled = true;
                                    pasteReferenceButton.IsEnabled = true;
                                    pasteCommentButton.IsEnabled = true;
                                }
                                else
                                {
                                    contactTextBox.Text = StringTable.Get(-371562802);
                                    contactNameTextBox.Text = StringTable.Get(-371562802);
                                    contactTextBox.IsEnabled = false;
                                    pickContactButton.IsEnabled = false;
                                    referenceTextBox.Text = string.Empty;
                                    commentTextBox.Text = string.Empty;
                                    referenceTextBox.IsEnabled = false;
                                    commentTextBox.IsEnabled = false;
                                    pasteReferenceButton.IsEnabled = false;
                                    pasteCommentButton.IsEnabled = false;
                                }

                            }
                            else
                            {
                                statusBar.MessageBlock.Text = localizer.Translate(StringTable.Get(-371467878));
                            }
                        }
                        else
                        {
                            statusBar.MessageBlock.Text = localizer.Translate(StringTable.Get(-371467896));
                        }
                    }
                    else
                    {
                        statusBar.MessageBlock.Text = string.Format(localizer.Translate(StringTable.Get(-371467930)), code);
                        nameTextBox.Text = string.Empty;
                    }

                    query.FreeQuery();
                }
                else
                {
                    statusBar.MessageBlock.Text = localizer.Translate(StringTable.Get(-371467948));
                }
            }
            else
            {
                statusBar.MessageBlock.Text = localizer.Translate(StringTable.Get(-371467966));
            }

            return found;
        }

        private bool HasSpecialPrefix(string value)
        {
            String firstPart = value;
            String secondPart = value;
            String thirdPart = value;
            String fourthPart = value;

            String firstPrefix = queries.SaveRecordFields(StringTable.Get(-371565530), null, null, null);
            String secondPrefix = queries.SaveRecordFields(StringTable.Get(-371565562), null, null, null);
            String thirdPrefix = queries.SaveRecordFields(StringTable.Get(-371565495), null, null, null);
            String fourthPrefix = queries.SaveRecordFields(StringTable.Get(-371565546), null, null, null);

            firstPart = firstPart.Length >= secondPrefix.Length ? firstPart.Substring(0, secondPrefix.Length) : string.Empty;

            secondPart = secondPart.Length >= firstPrefix.Length ? secondPart.Substring(0, firstPrefix.Length) : string.Empty;

            thirdPart = thirdPart.Length >= fourthPrefix.Length ? thirdPart.Substring(0, fourthPrefix.Length) : string.Empty;

            fourthPart = fourthPart.Length >= thirdPrefix.Length ? fourthPart.Substring(0, thirdPrefix.Length) : string.Empty;

            bool matches = secondPrefix == firstPart || firstPrefix == secondPart || fourthPrefix == thirdPart || thirdPrefix == fourthPart;


            return matches;
        }

        private bool LookupCode()
        {
            return controller.ShowLinkedMessage(ledgerKey, codeTextBox.Text, codeTextBox, nameTextBox, false);
        }

        private bool SearchCode()
        {
            new RecordEditWindow18(this, ledgerKey, codeTextBox, nameTextBox);

            return true;
        }

        private bool ValidateAltName()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);

            bool result = validator.Validate(controller, StringTable.Get(-371549560), controller.GetFieldText(StringTable.Get(-371549560)), 3, ValidationMode.Required, StringTable.Get(-371478104), parameters, StringTable.Get(-371562417), out _);

            return result;
        }

        private bool RecalculatePrice()
        {
            bool result = true;

            double quantity = controller.GetFieldDouble(StringTable.Get(-371467804));
            double unit = controller.GetFieldDouble(StringTable.Get(-371557108));

            controller.SetFieldValue(StringTable.Get(-371557069), quantity * unit, 2);

            return result;
        }

        private bool PriceChanged()
        {
            if (overrideCheckBox.IsChecked == false)
            {
                controller.SetFieldText(StringTable.Get(-371467804), priceTextBox.Text);
            }

            return true;
        }

        private bool PickAltName()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371467984), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371562403),InputBox = altNameTextBox}
            }, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private bool ValidateGroup()
        {
            bool result = groupTextBox.Text == string.Empty;
            if (!result)
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371540449));
                parameter.SetValue(string.Empty);
                parameters.Add(parameter);

                result = validator.Validate(controller, StringTable.Get(-371549147), controller.GetFieldText(StringTable.Get(-371549147)), 8, ValidationMode.Optional, StringTable.Get(-371541554), parameters, StringTable.Get(-371541579), out string name);

                groupNameTextBox.Text = name;
            }
            else
            {
                groupNameTextBox.Text = string.Empty;
            }

            return result;
        }

        private bool PickGroup()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371540439), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371540449),InputBox = groupTextBox},
                new DialogField{Caption = StringTable.Get(-371541579),InputBox = groupNameTextBox},
            }, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private bool ShowGroupDetail()
        {
            new GroupDetailDialog(this, groupTextBox, groupNameTextBox);

            return true;
        }

        private bool ValidateCategory()
        {
            bool result = categoryTextBox.Text == string.Empty;
            if (!result)
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541532));
                parameter.SetValue(string.Empty);
                parameters.Add(parameter);

                result = validator.Validate(controller, StringTable.Get(-371549161), controller.GetFieldText(StringTable.Get(-371549161)), 8, ValidationMode.Optional, StringTable.Get(-371541606), parameters, StringTable.Get(-371541631), out string name);

                categoryNameTextBox.Text = name;
            }
            else
            {
                categoryNameTextBox.Text = string.Empty;
            }

            return result;
        }

        private bool PickCategory()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541506), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371541532),InputBox = categoryTextBox},
                new DialogField{Caption = StringTable.Get(-371541631),InputBox = categoryNameTextBox},
            }, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private bool ShowCategoryDetail()
        {
            new RecordEditWindow13(this, categoryTextBox, categoryNameTextBox);

            return true;
        }

        private bool ValidateSubcategory()
        {
            bool result = subcategoryTextBox.Text == string.Empty;
            if (!result)
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371541540));
                parameter.SetValue(string.Empty);
                parameters.Add(parameter);

                result = validator.Validate(controller, StringTable.Get(-371549159), controller.GetFieldText(StringTable.Get(-371549159)), 8, ValidationMode.Required, StringTable.Get(-371541674), parameters, StringTable.Get(-371541667), out string name);

                subcategoryNameTextBox.Text = name;
            }
            else
            {
                subcategoryNameTextBox.Text = string.Empty;
            }

            return result;
        }

        private bool PickSubcategory()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371541546), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371541540),InputBox = subcategoryTextBox},
                new DialogField{Caption = StringTable.Get(-371541667),InputBox = subcategoryNameTextBox},
            }, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private void LoadDefaultCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            queries.SaveRecordFields(StringTable.Get(-371471801), StringTable.Get(-371548317), loadDefaultCheckBox.IsChecked == true ? StringTable.Get(-371551224) : StringTable.Get(-371550229), null);
        }

        private bool ShowSubcategoryDetail()
        {
            new RecordEditWindow11(this, subcategoryTextBox, subcategoryNameTextBox);

            return true;
        }

        private void OverrideCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void PasteRemarksButton_Click(object sender, RoutedEventArgs e)
        {
            string text = DialogHelper.EditText(remarksTextBox);
            if (text != string.Empty)
            {
                remarksTextBox.Text = text;
                remarksTextBox.Focus();
            }
        }


        private void PasteReferenceButton_Click(object sender, RoutedEventArgs e)
        {
            string text = DialogHelper.EditText(referenceTextBox);
            if (text != string.Empty)
            {
                referenceTextBox.Text = text;
                referenceTextBox.Focus();
            }
        }

        private void PasteCommentButton_Click(object sender, RoutedEventArgs e)
        {
            string text = DialogHelper.EditText(commentTextBox);
            if (text != string.Empty)
            {
                commentTextBox.Text = text;
                commentTextBox.Focus();
            }
        }


        private void OverrideCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            MyQuery query = queries.OpenByIdWithTransaction(ledgerKey, null);
            if (query.Status)
            {
                altNameTextBox.Text = query.FieldGet(StringTable.Get(-371549322));
            }
            query.FreeQuery();

            quantityTextBox.Text = string.Empty;
            unitTextBox.Text = StringTable.Get(-371467994);
        }

        private bool ValidateTags()
        {
            string text = tagsTextBox.Text;
            bool matches = controller.ValidateCodeList(ledgerKey, ref text);

            if (matches == false)
            {
                statusBar.MessageBlock.Text = localizer.Translate(StringTable.Get(-371467991));

                return matches;
            }

            tagsTextBox.Text = text;
            statusBar.MessageBlock.Text = string.Empty;

            return matches;
        }

        private bool AppendTag()
        {
            appendTextBox.Text = string.Empty;
            controller.ShowLinkedMessage(ledgerKey, StringTable.Get(-371548398), appendTextBox, null, false);

            if (appendTextBox.Text.Length > 0)
            {
                if (tagsTextBox.Text.Length != 0)
                {
                    tagsTextBox.Text += StringTable.Get(-371549532);
                }

                tagsTextBox.Text += appendTextBox.Text;
            }

            return true;
        }

        private bool PickOwner()
        {
            String caption = string.Format(StringTable.Get(-371483896), ledgerKey);
            InputDialog dialog = new InputDialog(StringTable.Get(-371477432), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371549070),InputBox = ownerTextBox}
            }, caption, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private bool ValidateContact()
        {
            bool result = contactTextBox.Text.Trim() == string.Empty;

            if (!result)
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371572162));
                parameter.SetValue(string.Empty);
                parameters.Add(parameter);

                result = validator.Validate(controller, StringTable.Get(-371551648), controller.GetFieldText(StringTable.Get(-371551648)), 5, ValidationMode.Required, StringTable.Get(-371479902), parameters, StringTable.Get(-371551662), out string name);

                contactNameTextBox.Text = name;
            }
            else
            {
                contactTextBox.Text = StringTable.Get(-371562802);
                contactNameTextBox.Text = string.Empty;
            }

            return result;
        }

        private bool PickContact()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371487965), new List<DialogField>()
            {
                new DialogField{Caption = StringTable.Get(-371572162),InputBox = contactTextBox},
                new DialogField{Caption = StringTable.Get(-371551662),InputBox = contactNameTextBox},
            }, DialogKind.Input);

            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private void ClearFields()
        {
            codeTextBox.Text = string.Empty;
            nameTextBox.Text = string.Empty;

            quantityTextBox.Text = string.Empty;
            priceTextBox.Text = string.Empty;

            groupTextBox.Text = string.Empty;
            categoryTextBox.Text = string.Empty;
            subcategoryTextBox.Text = string.Empty;
            groupNameTextBox.Text = string.Empty;
            categoryNameTextBox.Text = string.Empty;
            subcategoryNameTextBox.Text = string.Empty;
            tagsTextBox.Text = string.Empty;

            notesTextBox.Text = string.Empty;
            ownerTextBox.Text = string.Empty;
            locationTextBox.Text = string.Empty;
            contactTextBox.Text = string.Empty;

            remarksTextBox.Text = string.Empty;
            referenceTextBox.Text = string.Empty;
            commentTextBox.Text = string.Empty;

        }


        private bool InitializeForm()
        {


            string defaultAltName = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), ledgerKey, StringTable.Get(-371549322), null);

            listTypes = queries.BuildTwoItemListG();

            typeComboBox.ItemsSource = listTypes;


            loadDefaultCheckBox.IsChecked = formatter.ToInt(queries.SaveRecordFields(StringTable.Get(-371471801), null, null, null)) > 0;


            if (editMode != EditMode.Insert)
            {
                activeCheckBox.IsChecked = initialActive;

                typeComboBox.SelectedIndex = formatter.IndexOfValue(listType, listTypes, DefaultPosition.First);

                if (listType == StringTable.Get(-371548163))
                {
                    if (firstItems[firstListView.SelectedIndex].AltName == string.Empty || firstItems[firstListView.SelectedIndex].AltName == defaultAltName)
                    {
                        altNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), ledgerKey, StringTable.Get(-371549322), null);
                        overrideCheckBox.IsChecked = false;
                    }
                    else
                    {
                        overrideCheckBox.IsChecked = true;
                    }
                }
                else
                {
                    if (secondItems[secondListView.SelectedIndex].AltName == string.Empty || secondItems[secondListView.SelectedIndex].AltName == defaultAltName)
                    {
                        altNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), ledgerKey, StringTable.Get(-371549322), null);
                        overrideCheckBox.IsChecked = false;
                    }
                    else
                    {
                        overrideCheckBox.IsChecked = true;
                    }
                }

                typeComboBox.IsEnabled = false;

                string codeName;
                queries.TryGetFieldWithTransaction(ledgerKey, codeTextBox.Text, out codeName, null);
                nameTextBox.Text = codeName;

                groupNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), groupTextBox.Text, StringTable.Get(-371541579), null);
                categoryNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), categoryTextBox.Text, StringTable.Get(-371541631), null);
                subcategoryNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), subcategoryTextBox.Text, StringTable.Get(-371541667), null);
                contactNameTextBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), contactTextBox.Text, StringTable.Get(-371551662), null);
            }
            else
            {
                typeComboBox.SelectedIndex = 0;
            }

            return true;
        }


        private void AddNewItem()
        {

            double rate = 0;

            MyQuery query = queries.OpenByCode(contactTextBox.Text);
            if (query.Status)
            {
                rate = query.FieldGetDouble(StringTable.Get(-371588604));
            }
            query.FreeQuery();

            RecordItem item = new RecordItem
            {
                T001_02 = codeTextBox.Text,
                CodeName = nameTextBox.Text,

                Price = controller.GetFieldDouble(StringTable.Get(-371557069)),

                GroupCode = groupTextBox.Text,
                CategoryCode = categoryTextBox.Text,
                SubcategoryCode = subcategoryTextBox.Text,

                Notes = notesTextBox.Text,
                OwnerCode = ownerTextBox.Text,
                Location = locationTextBox.Text,

                ContactCode = contactTextBox.Text.Trim() == string.Empty ? StringTable.Get(-371562802) : contactTextBox.Text,
                ContactValue = rate,

                Tags = tagsTextBox.Text,

                Remarks = remarksTextBox.Text,
                Reference = referenceTextBox.Text,
                Comment = commentTextBox.Text,


                Kind = StringTable.Get(-371556368),
                SourceTag = StringTable.Get(-371487431),

                AltName = altNameTextBox.Text,

                Quantity = controller.GetFieldDouble(StringTable.Get(-371467804)),
                UnitFactor = controller.GetFieldDouble(StringTable.Get(-371557108)),

                ActiveFlag = activeCheckBox.IsChecked == true ? Formatter.ActiveMark : Formatter.InactiveMark
            };

            item.SetListType((string)typeComboBox.SelectedValue);
            item.Icon = editMode == EditMode.Insert ? ItemRegistry.StatusIcons[1] : ItemRegistry.StatusIcons[2];
            item.SetState((int)editMode);

            registry.UpdateItemText(item);

            typeComboBox.IsEnabled = false;

            DbTransaction transaction = connection.BeginTransaction();

            item.SequenceCode = queries.NextNumberCode(StringTable.Get(-371556359), transaction);

            connection.Commit(transaction);

            newItems.Add(item);
        }


        private bool Save()
        {
            RecordItem item;
            bool result;


            bool ween = (string)typeComboBox.SelectedValue == StringTable.Get(-371548163);

            if (editMode == EditMode.Insert)
            {
                if (splitMode)
                {
                    if (firstStep)
                    {
                        newItems.Clear();

                        AddNewItem();

                        string[] splitCodes = newItems[0].Tags.Split(',');

                        codeTextBox.Text = splitCodes.Length != 0 ? splitCodes[0] : string.Empty;

                        queries.TryGetFieldWithTransaction(ledgerKey, codeTextBox.Text, out String splitName, null);
                        nameTextBox.Text = splitName;

                        tagsTextBox.Text = newItems[0].T001_02;
                        groupTextBox.Text = string.Empty;
                        categoryTextBox.Text = string.Empty;
                        subcategoryTextBox.Text = string.Empty;
                        contactTextBox.Text = string.Empty;
                        contactNameTextBox.Text = string.Empty;

                        firstStep = false;

                        typeComboBox.SelectedIndex = ween ? 1 : 0;

                        codeTextBox.Focus();
                    }
                    else
                    {
                        AddNewItem();

                        foreach (var newItem in newItems)
                        {
                            if (newItem.GetListType() == StringTable.Get(-371548163))
                            {
                                firstItems.Add(newItem);
                            }
                            else
                            {
                                secondItems.Add(newItem);
                            }
                        }

                        typeComboBox.SelectedIndex = 0;

                        ClearFields();

                        double debit = 0;
                        double credit = 0;

                        registry.UpdateTotals(firstItems, secondItems, firstTotalBox, secondTotalBox, thirdTotalBox, fourthTotalBox, ref debit, ref credit);

                        CollectionViewSource.GetDefaultView(firstListView.ItemsSource).Refresh();
                        CollectionViewSource.GetDefaultView(secondListView.ItemsSource).Refresh();

                        typeComboBox.SelectedIndex = ween ? 1 : 0;
                        typeComboBox.IsEnabled = true;
                        firstStep = true;

                        codeTextBox.Focus();
                        ClearPending();
                    }

                    result = false;
                }
                else
                {

                    double debit = 0;
                    double credit = 0;

                    AddNewItem();

                    if (ween)
                    {
                        firstItems.Add(newItems[0]);
                    }
                    else
                    {
                        secondItems.Add(newItems[0]);
                    }

                    newItems.Clear();

                    registry.UpdateTotals(firstItems, secondItems, firstTotalBox, secondTotalBox, thirdTotalBox, fourthTotalBox, ref debit, ref credit);


                    if (firstListView.ItemsSource != null) { CollectionViewSource.GetDefaultView(firstListView.ItemsSource).Refresh(); }
                    if (secondListView.ItemsSource != null) { CollectionViewSource.GetDefaultView(secondListView.ItemsSource).Refresh(); }


                    if (firstStep)
                    {
                        String[] tags = tagsTextBox.Text.Split(',');
                        foreach (var tag in tags)
                        {
                            if (lastCodeIndex < (pendingCodes.Length - 1))
                            {
                                pendingCodes[++lastCodeIndex] = tag;
                            }
                        }

                        codeIndex = 0;


                        tagIndex = 0;
                        singleTag = tags.Length == 1;

                        if (lastTagIndex < (pendingTags.Length - 1))
                        {
                            pendingTags[++lastTagIndex] = codeTextBox.Text;
                        }

                        quantityTextBox.Text = string.Empty;
                        priceTextBox.Text = string.Empty;
                        groupTextBox.Text = string.Empty;
                        categoryTextBox.Text = string.Empty;
                        subcategoryTextBox.Text = string.Empty;
                        groupNameTextBox.Text = string.Empty;
                        categoryNameTextBox.Text = string.Empty;
                        subcategoryNameTextBox.Text = string.Empty;
                        contactTextBox.Text = string.Empty;
                        contactNameTextBox.Text = string.Empty;

                        typeComboBox.IsEnabled = false;
                        firstStep = false;

                        if (singleTag == false)
                        {
                            codeTextBox.Text = pendingCodes[codeIndex];
                            tagsTextBox.Text = pendingTags[tagIndex];

                            queries.TryGetFieldWithTransaction(ledgerKey, codeTextBox.Text, out String pendingName, null);
                            nameTextBox.Text = pendingName;

                            typeComboBox.SelectedIndex = ween ? 1 : 0;

                            result = false;
                        }
                        else
                        {
                            if (lastTagIndex < (pendingTags.Length - 1))
                            {
                                pendingTags[++lastTagIndex] = codeTextBox.Text;
                            }

                            tagIndex = 0;

                            codeTextBox.Text = string.Empty;
                            nameTextBox.Text = string.Empty;
                            result = false;
                        }

                        codeTextBox.Focus();
                    }
                    else
                    {
                        if (singleTag == false)
                        {
                            if (++codeIndex <= lastCodeIndex && pendingCodes.Length > codeIndex)
                            {
                                codeTextBox.Text = pendingCodes[codeIndex];
                                queries.TryGetFieldWithTransaction(ledgerKey, codeTextBox.Text, out String nextName, null);
                                nameTextBox.Text = nextName;


                                tagsTextBox.Text = pendingTags[0];

                                quantityTextBox.Text = string.Empty;
                                priceTextBox.Text = string.Empty;
                                groupTextBox.Text = string.Empty;
                                categoryTextBox.Text = string.Empty;
                                subcategoryTextBox.Text = string.Empty;
                                groupNameTextBox.Text = string.Empty;
                                categoryNameTextBox.Text = string.Empty;
                                subcategoryNameTextBox.Text = string.Empty;
                                contactTextBox.Text = string.Empty;
                                contactNameTextBox.Text = string.Empty;
                            }
                            else
                            {
                                ClearFields();

                                typeComboBox.SelectedIndex = ween ? 1 : 0;
                                typeComboBox.IsEnabled = true;

                                firstStep = true;

                                codeIndex = lastCodeIndex = tagIndex = lastTagIndex = -1;

                                ClearPending();
                            }
                        }
                        else
                        {
                            tagIndex = 0;

                            codeTextBox.Text = string.Empty;
                            nameTextBox.Text = string.Empty;
                            result = false;

                            if (ween == false)
                            {
                                ClearFields();

                                typeComboBox.SelectedIndex = 0;
                                typeComboBox.IsEnabled = true;

                                firstStep = true;

                                codeIndex = lastCodeIndex = tagIndex = lastTagIndex = -1;
                                singleTag = false;

                                ClearPending();
                            }
                        }


                        result = false;

                        codeTextBox.Focus();
                    }
                }
            }
            else
            {
                double rate = 0;
                MyQuery query = queries.OpenByCode(contactTextBox.Text);
                if (query.Status)
                {
                    rate = query.FieldGetDouble(StringTable.Get(-371588604));
                }
                query.FreeQuery();

                if (listType == StringTable.Get(-371548163))
                {
                    item = (RecordItem)firstListView.SelectedItem;
                }
                else
                {
                    item = (RecordItem)secondListView.SelectedItem;
                }

                item.SetActive(activeCheckBox.IsChecked == true);

                item.T001_02 = codeTextBox.Text;

                item.AltName = altNameTextBox.Text;

                item.Quantity = controller.GetFieldDouble(StringTable.Get(-371467804));
                item.UnitFactor = controller.GetFieldDouble(StringTable.Get(-371557108));

                item.Price = controller.GetFieldDouble(StringTable.Get(-371557069));

                item.Notes = notesTextBox.Text.Trim();

                item.GroupCode = groupTextBox.Text.Trim();
                item.CategoryCode = categoryTextBox.Text.Trim();
                item.SubcategoryCode = subcategoryTextBox.Text.Trim();

                item.Tags = tagsTextBox.Text.Trim();

                item.OwnerCode = ownerTextBox.Text.Trim();
                item.Location = locationTextBox.Text.Trim();
                item.ContactCode = contactTextBox.Text;
                item.ContactValue = rate;

                item.Remarks = remarksTextBox.Text;
                item.Reference = referenceTextBox.Text;
                item.Comment = commentTextBox.Text;

                item.ActiveFlag = activeCheckBox.IsChecked == true ? Formatter.ActiveMark : Formatter.InactiveMark;

                item.SetState(item.oee() == -1 ? (int)EditMode.Insert : (int)editMode);
                item.Icon = editMode == EditMode.Insert ? ItemRegistry.StatusIcons[1] : ItemRegistry.StatusIcons[2];

                registry.UpdateItemText(item);
                if (listType == StringTable.Get(-371548163))
                {
                    if (firstListView.ItemsSource != null)
                    {
                        CollectionViewSource.GetDefaultView(firstListView.ItemsSource).Refresh();
                    }
                }
                else
                {
                    if (secondListView.ItemsSource != null)
                    {
                        CollectionViewSource.GetDefaultView(secondListView.ItemsSource).Refresh();
                    }
                }

                double debit = 0;
                double credit = 0;

                registry.UpdateTotals(firstItems, secondItems, firstTotalBox, secondTotalBox, thirdTotalBox, fourthTotalBox, ref debit, ref credit);
                result = true;
            }

            return result;
        }

        private void ClearPending()
        {
            for (int index = 0; index < pendingCodes.Length; index++)
            {
                pendingCodes[index] = string.Empty;
                pendingTags[index] = string.Empty;
            }
        }
    }
}
