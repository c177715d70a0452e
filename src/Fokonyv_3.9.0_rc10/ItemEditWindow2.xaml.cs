using System.Collections.Generic;
using System.Windows.Input;
using Shared;

namespace Editors
{

	public sealed partial class ItemEditWindow2 : BaseWindow
	{


		private FormController controller;

		private readonly CodeValidator validator = new CodeValidator();

		private readonly Formatter formatter = new Formatter();

		private readonly MyConnect connection = (MyConnect)Formatter.GetShared(";|{y;MzGxGAqx}4z1G4?A");

		private readonly Localizer localizer = new Localizer((string)Formatter.GetShared(";|{y;MzGwG9zA\x007fB:{z00;|{v"));

		private readonly QueryService queryService = new QueryService();

		private readonly CalculationContext context;

		public ItemEditWindow2(CalculationContext calculation)
		{
			if (calculation != null)
			{
				context = calculation;
				base.Owner = calculation.Owner;
			}
			InitializeComponent();
			SetupFields();
			Show();
		}

		private void SetupFields()
		{
            string[] modeTitles = new string[3] { localizer.Translate(";|{y;MzGxHDel}"), localizer.Translate(";|{y;MzGxHDel}"), localizer.Translate(";|{y;MzGxHDel}") };
			Title = context.GetTitle() + ";|{y;MzGxHHA203148\0132@C" + modeTitles[(int)context.Mode];
			controller = new FormController
			{
				TableName = "value_price",
				Window = this,
				OnInitialize = InitializeForm,
				Mode = context.Mode,
				OnSave = Save,
				Panel = TotalsPanel,
				SaveButton = ApplyButton
			};
			controller.Fields.Add(controller.CreateField("unique_id", context.Mode == EditMode.New ? string.Empty : context.GetValue("unique_id"), ValidateCode, CodeLabel, CodeBox, new List<KeyBinding>
				{
					new KeyBinding
					{
						Key = Key.F1,
						Handler = ShowCodeLookup,
                        Button = CodeLookupButton
					}
				}, null));
			controller.Fields.Add(controller.CreateField("value_unit_id", context.Mode == EditMode.New ? string.Empty : context.GetValue("value_unit_id"), ValidateName, NameLabel, NameBox, new List<KeyBinding>
				{
					new KeyBinding
					{
						Key = Key.F1,
						Handler = ShowNameLookup,
                        Button = NameLookupButton
					}
				}, null));
			controller.Fields.Add(controller.CreateField("price_net", context.Mode == EditMode.New ? string.Empty : context.GetValue("price_net"), controller.ValidateNumber, FirstValueLabel, FirstValueBox, null, null));
			controller.Fields.Add(controller.CreateField("price_vat", context.Mode == EditMode.New ? string.Empty : context.GetValue("price_vat"), controller.ValidateNumber, SecondValueLabel, SecondValueBox, null, null));
			controller.Fields.Add(controller.CreateField("price_gross", context.Mode == EditMode.New ? string.Empty : context.GetValue("price_gross"), controller.ValidateNumber, ThirdValueLabel, ThirdValueBox, null, null));
			controller.Fields.Add(controller.CreateField("servicing_start", context.Mode == EditMode.New ? string.Empty : context.GetValue("servicing_start"), controller.ValidateNumber, FourthValueLabel, FourthValueBox, null, null));
			controller.Fields.Add(controller.CreateField("servicing_end", context.Mode == EditMode.New ? string.Empty : context.GetValue("servicing_end"), controller.ValidateNumber, FifthValueLabel, FifthValueBox, null, null));
			controller.Load();
		}

		private bool ShowCodeLookup()
		{
			new InputDialog(StringTable.Get(-371488706), new List<DialogField>
				{
					new DialogField
					{
						Caption = "unique_id",
						InputBox = CodeBox
					},
					new DialogField
					{
						Caption = "value_price",
						InputBox = CodeDetailBox
					}
				}, DialogKind.Select)
			{
                Owner = this
			}.ShowDialog();
			return true;
		}

		private bool ValidateCode()
		{
			List<QueryParameter> filters = new List<QueryParameter>
			{
				new QueryParameter { Name = "unique_id", Value = string.Empty }
			};
			string detail;
			bool result = validator.Validate(controller, "unique_id", controller.GetValue("unique_id"), 3, ValidationMode.Default, "value_unit_id", filters, "value_price", out detail);
			CodeDetailBox.Text = detail;
			return result;
		}

		private bool ShowNameLookup()
		{
            new InputDialog(StringTable.Get(-371464998), new List<DialogField>
				{
					new DialogField
					{
						Caption = "servicing_period",
						InputBox = NameBox
					},
					new DialogField
					{
						Caption = "price_unit",
						InputBox = NameDetailBox
					}
				}, DialogKind.Select)
            {
                Owner = this
			}.ShowDialog();
			return true;
		}

		private bool ValidateName()
		{
			List<QueryParameter> filters = new List<QueryParameter>
			{
				new QueryParameter { Name = "servicing_period", Value = string.Empty }
			};
			string detail;
			bool result = validator.Validate(controller, "unique_id", controller.GetValue("unique_id"), 6, ValidationMode.Default, "value_price", filters, "price_unit", out detail);
			NameDetailBox.Text = detail;
			return result;
		}

		private bool InitializeForm()
		{
			CodeDetailBox.Text = queryService.BuildSelectedFieldValue("value_unit_id", "unique_id", CodeBox.Text, "value_price", null);
			if (controller.Mode == EditMode.Edit || controller.Mode == EditMode.Delete)
			{
				CodeBox.IsEnabled = false;
				NameBox.IsEnabled = false;
				CodeLookupButton.IsEnabled = false;
				NameLookupButton.IsEnabled = false;
				if (controller.Mode == EditMode.Delete)
				{
					FirstValueBox.IsEnabled = false;
					SecondValueBox.IsEnabled = false;
					ThirdValueBox.IsEnabled = false;
					FourthValueBox.IsEnabled = false;
					FifthValueBox.IsEnabled = false;
				}
			}
			return true;
		}

        private bool Save()
		{
            string table = "value";
            List<QueryParameter> list = new List<QueryParameter>
            {
                { new QueryParameter() { Name = "unique_id", Value = CodeBox.Text } },
                { new QueryParameter() { Name = "value_unit_id", Value = NameBox.Text } }
            };

            MyQuery myQuery = this.connection.AddQuery("INSERT OR REPLACE INTO " + table, list, true);
            DbTransaction myTransaction = this.connection.BeginTransaction();
            myQuery.ClearFieldsInfo();
            this.queryService.CopyRecordFields(this.controller, myQuery);

            bool ok;
            if (this.controller.Mode == EditMode.New)
            {
                ok = myQuery.Insert(this.controller.TableName, myTransaction) >= 0;
            }
            else if (this.controller.Mode == EditMode.Edit)
            {
                ok = myQuery.Update(this.controller.TableName, table, list, myTransaction) >= 0;
            }
            else
            {
                ok = myQuery.Delete(this.controller.TableName, table, list, myTransaction) >= 0;
            }

            if (!ok)
            {
                this.connection.Rollback(myTransaction);
            }
            else
            {
                this.context.Saved = this.connection.Commit(myTransaction);
                if (this.context.Saved)
                {
                    this.RecalculateTotals();
                    this.context.Refresh();
                }
            }

            myQuery.FreeQuery();
            
            return ok;

        }

        private void RecalculateTotals()
		{
            string table = "value";
            string text = this.CodeBox.Text;
            List<AccountBalance> items = new List<AccountBalance>();
            List<QueryParameter> list = new List<QueryParameter>
            {
                {
                    new QueryParameter
                    {
                        Name = "unique_id",
                        Value = text
                    }
                }
            };
            MyQuery myQuery = connection.AddQuery(StringTable.Get(-371464369), list, true);
            
            if (myQuery.Status)
            {
                bool ok = true;
                string countFormat = "SELECT IFNULL(COUNT(1), 0) FROM {0} WHERE value_unit_id = @value_unit_id";
                string firstRowsQuery = StringTable.Get(-371464457);
                string secondRowsQuery = StringTable.Get(-371464528);
                string thirdRowsQuery = StringTable.Get(-371464626);

                list = new List<QueryParameter>();
                MyQuery countQuery = connection.AddQuery(string.Format(countFormat, "price"), list, true);

                if (countQuery.Status)
                {
                    if (formatter.ToInt(countQuery.FieldGet("COUNT(1)")) > 0)
                    {
                        LoadChildRows(items, firstRowsQuery);
                        LoadChildRows(items, secondRowsQuery);
                        LoadChildRows(items, thirdRowsQuery);

                        while (myQuery.Status)
                        {
                            foreach (AccountBalance item in items)
                            {
                                if (item.Formula == string.Empty
                                    && (myQuery.FieldGet("price_net") != string.Empty || myQuery.FieldGet("price_vat") != string.Empty || myQuery.FieldGet("price_gross") != string.Empty)
                                    && myQuery.FieldGet("value_unit_id") == item.Code)
                                {
                                    item.FirstValue = myQuery.FieldGetDouble("price_net");
                                    item.SecondValue = myQuery.FieldGetDouble("price_vat");
                                    item.ThirdValue = myQuery.FieldGetDouble("price_gross");
                                    item.FifthValue = myQuery.FieldGetDouble("servicing_end");
                                    break;
                                }
                            }
                            myQuery.Skip();
                        }

                        ComputeTotals(items);

                        DbTransaction myTransaction = connection.BeginTransaction();

                        for (int i = 0; i < items.Count && ok; i++)
                        {
                            list.Clear();
                            list.Add(new QueryParameter
                            {
                                Name = "unique_id",
                                Value = text
                            });
                            list.Add(new QueryParameter
                            {
                                Name = "value_unit_id",
                                Value = items[i].Code
                            });

                            myQuery.ClearFieldsInfo();
                            myQuery.FieldPut("unique_id", text);
                            myQuery.FieldPut("value_unit_id", items[i].Code);
                            myQuery.FieldPut("price_net", items[i].FirstValue, 0, false);
                            myQuery.FieldPut("price_vat", items[i].SecondValue, 0, false);
                            myQuery.FieldPut("price_gross", items[i].ThirdValue, 0, false);
                            myQuery.FieldPut("servicing_end", items[i].FifthValue, 0, false);
                            ok = myQuery.Update(controller.TableName, table, list, myTransaction) >= 0;
                        }

                        if (ok)
                        {
                            connection.Commit(myTransaction);
                        }
                        else
                        {
                            connection.Rollback(myTransaction);
                        }
                    }
                    else
                    {
                        DialogHelper.Show(this, localizer.Translate(";|{y;MzGxHFA@I583l3H8lh80;|{v0"), localizer.Translate(StringTable.Get(-371465801)), MessageKind.Error);
                    }
                }
                countQuery.FreeQuery();
            }
            else
            {
                DialogHelper.Show(this, localizer.Translate(";|{y;MzGxHFA@I583l3H8lh80;|{v0"), localizer.Translate(";|{y;MzGxHMJxGEA503647\x007fG;;g80;|{v7"), MessageKind.Error);
            }
            
            myQuery.FreeQuery();

        }

		public static void LoadChildRows(List<AccountBalance> items, string query)
		{
			MyConnect connection = (MyConnect)Formatter.GetShared(";|{y;MzGxGAqx}4z1G4?A");
			Formatter formatter = new Formatter();
			MyQuery myQuery = connection.AddQuery(query, new List<QueryParameter>(), true);
			if (myQuery.Status)
			{
				string detailFormat = StringTable.Get(-371465837);
				while (myQuery.Status)
				{
					items.Add(new AccountBalance
					{
						Code = myQuery.FieldGet("servicing_period"),
						Name = myQuery.FieldGet("value"),
						FirstCaption = myQuery.FieldGet("price_net"),
						SecondCaption = myQuery.FieldGet("price_vat"),
						ThirdCaption = myQuery.FieldGet("price_gross"),
						Unit = myQuery.FieldGet("price_unit"),
						Level = formatter.ToInt(myQuery.FieldGet(StringTable.Get(-371540933))),
						Formula = myQuery.FieldGet("id"),
						StartText = myQuery.FieldGet("servicing_start"),
						EndText = myQuery.FieldGet("servicing_end"),
						Comment = myQuery.FieldGet("comment"),
						FirstValue = 0.0,
						SecondValue = 0.0,
						ThirdValue = 0.0,
						FourthValue = 0.0,
						FifthValue = 0.0
					});

					List<QueryParameter> countParameters = new List<QueryParameter>
					{
						new QueryParameter { Name = StringTable.Get(-371472854), Value = myQuery.FieldGet("servicing_period") }
					};
					MyQuery countQuery = connection.AddQuery(string.Format(detailFormat, "price"), countParameters, true);
					if (countQuery.FieldGetDouble("COUNT(1)") > 0.0)
					{
						items[items.Count - 1].ChildCount = (int)countQuery.FieldGetDouble("COUNT(1)");
						items[items.Count - 1].Details = new List<BalanceDetail>();
						List<QueryParameter> detailParameters = new List<QueryParameter>
						{
							new QueryParameter { Name = StringTable.Get(-371472854), Value = myQuery.FieldGet("servicing_period") }
						};
						MyQuery detailQuery = connection.AddQuery(string.Format(detailFormat, StringTable.Get(-371555223)), detailParameters, true);
						while (detailQuery.Status)
						{
							items[items.Count - 1].Details.Add(new BalanceDetail
							{
								Value = detailQuery.FieldGet(StringTable.Get(-371465886)),
								Text = detailQuery.FieldGet(StringTable.Get(-371465900)),
								IsChecked = detailQuery.FieldGet(StringTable.Get(-371465886)) == StringTable.Get(-371548322)
							});
							detailQuery.Skip();
						}
						detailQuery.FreeQuery();
					}
					else
					{
						items[items.Count - 1].ChildCount = 0;
						items[items.Count - 1].Details = null;
					}
					countQuery.FreeQuery();
					myQuery.Skip();

				}
			}
			myQuery.FreeQuery();
		}

		public static void ComputeTotals(List<AccountBalance> items)
		{
			foreach (AccountBalance item in items)
			{
				if (item.Formula != string.Empty)
				{
					string[] terms = item.Formula.Split('+');
					double third = 0.0;
					double first = 0.0;
					double fifth = 0.0;
					for (int i = 0; i < terms.Length; i++)
					{
						if (terms[i] == string.Empty)
						{
							continue;
						}
						foreach (AccountBalance other in items)
						{
							if (terms[i][0] == '+')
							{
								if (other.Code != terms[i].Substring(1))
								{
									continue;
								}
								first += other.FirstValue;
								third += other.ThirdValue;
								fifth += other.FifthValue;
								break;
							}
							if (terms[i][0] == '-')
							{
								if (other.Code != terms[i].Substring(1))
								{
									continue;
								}
								first -= other.FirstValue;
								third -= other.ThirdValue;
								fifth -= other.FifthValue;
								break;
							}
							if (other.Code == terms[i])
							{
								first += other.FirstValue;
								third += other.ThirdValue;
								fifth += other.FifthValue;
								break;
							}
						}
					}
					item.FirstValue = first;
					item.ThirdValue = third;
					item.FifthValue = fifth;
				}
			}
		}
	}
}
