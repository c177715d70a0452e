/*
 * Edits one record, matched in Save by two columns of the EGYENLEGEK table, in new, edit or delete
 * mode, and after a committed save rewrites a set of derived rows for the same first column value.
 * The constructor takes the owner, mode and initial values from a CalculationContext. SetupFields
 * then registers seven fields with a FormController and loads it, handing over InitializeForm,
 * Save and the two validators as callbacks. Save writes inside a transaction and, only when the
 * commit succeeds, calls RecalculateTotals. That method gathers rows through LoadChildRows, fills
 * in their stored values, evaluates formula rows with ComputeTotals and writes every row back in a
 * second transaction.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Reports;
using Shared;

namespace Editors
{

	public sealed partial class ItemEditWindow2 : BaseWindow
	{


		/// <summary>
		/// Built in SetupFields and stays null until then; the validators, InitializeForm and Save
		/// all read field values and the mode through it.
		/// </summary>
		private FormController controller;

		private readonly CodeValidator validator = new CodeValidator();

		private readonly Formatter formatter = new Formatter();

		/// <summary>
		/// Fetched from a shared registry by key; LoadChildRows fetches the connection the same way
		/// because it is static and cannot use this field.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)Formatter.GetShared(StringTable.Get(-371555370));

		private readonly Localizer localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new QueryService();

		/// <summary>
		/// Stays null when the constructor receives null. Otherwise it supplies the owner, mode,
		/// initial values and title, and receives the Saved flag after a save.
		/// </summary>
		private readonly CalculationContext context;

		/// <summary>
		/// InitializeComponent must run before SetupFields, because SetupFields wires the generated
		/// controls into the controller. Show opens the window without blocking the caller.
		/// </summary>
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
            // The three titles are indexed by the integer value of context.Mode, so that value
            // must be 0, 1 or 2 or the indexing throws.
            string[] modeTitles = new string[3] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
			Title = context.GetTitle() + StringTable.Get(-371551719) + modeTitles[(int)context.Mode];
			controller = new FormController
			{
				TableName = StringTable.Get(-371561756),
				Window = this,
				OnInitialize = InitializeForm,
				Mode = context.Mode,
				OnSave = Save,
				Panel = TotalsPanel,
				SaveButton = ApplyButton
			};
			// In New mode each field starts empty; in other modes its initial value is read from
			// the context under the same field name. F1 on the code box runs ShowCodeLookup, and
			// the binding also carries the lookup button.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540732), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371540732)), ValidateCode, CodeLabel, CodeBox, new List<KeyBinding>
				{
					new KeyBinding
					{
						Key = Key.F1,
						Handler = ShowCodeLookup,
                        Button = CodeLookupButton
					}
				}, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371464287), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371464287)), ValidateName, NameLabel, NameBox, new List<KeyBinding>
				{
					new KeyBinding
					{
						Key = Key.F1,
						Handler = ShowNameLookup,
                        Button = NameLookupButton
					}
				}, null));
			// The five numeric fields share the controller's number validator and have no key
			// bindings.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540893), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371540893)), controller.ValidateNumber, FirstValueLabel, FirstValueBox, null, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371464301), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371464301)), controller.ValidateNumber, SecondValueLabel, SecondValueBox, null, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540907), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371540907)), controller.ValidateNumber, ThirdValueLabel, ThirdValueBox, null, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540919), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371540919)), controller.ValidateNumber, FourthValueLabel, FourthValueBox, null, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540921), context.Mode == EditMode.New ? string.Empty : context.GetValue(StringTable.Get(-371540921)), controller.ValidateNumber, FifthValueLabel, FifthValueBox, null, null));
			// Runs only after all seven fields are added, so Load works on the complete field
			// list.
			controller.Load();
		}

		/// <summary>
		/// Opens a modal selection dialog that writes into CodeBox and CodeDetailBox. It returns
		/// true whatever the dialog outcome.
		/// </summary>
		private bool ShowCodeLookup()
		{
			new InputDialog(StringTable.Get(-371488706), new List<DialogField>
				{
					new DialogField
					{
						Caption = StringTable.Get(-371555574),
						InputBox = CodeBox
					},
					new DialogField
					{
						Caption = StringTable.Get(-371555588),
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
				new QueryParameter { Name = StringTable.Get(-371555574), Value = string.Empty }
			};
			string detail;
			// Validates the controller's current code value and returns the detail text for that
			// value, which is copied into CodeDetailBox so the detail box follows each validation.
			bool result = validator.Validate(controller, StringTable.Get(-371540732), controller.GetValue(StringTable.Get(-371540732)), 3, ValidationMode.Default, StringTable.Get(-371555577), filters, StringTable.Get(-371555588), out detail);
			CodeDetailBox.Text = detail;
			return result;
		}

		private bool ShowNameLookup()
		{
            new InputDialog(StringTable.Get(-371464998), new List<DialogField>
				{
					new DialogField
					{
						Caption = StringTable.Get(-371472842),
						InputBox = NameBox
					},
					new DialogField
					{
						Caption = StringTable.Get(-371540853),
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
				new QueryParameter { Name = StringTable.Get(-371472842), Value = string.Empty }
			};
			string detail;
			// Works like ValidateCode, with a different length argument, source and detail column,
			// and writes its detail text into NameDetailBox.
			bool result = validator.Validate(controller, StringTable.Get(-371464287), controller.GetValue(StringTable.Get(-371464287)), 6, ValidationMode.Default, StringTable.Get(-371478063), filters, StringTable.Get(-371540853), out detail);
			NameDetailBox.Text = detail;
			return result;
		}

		private bool InitializeForm()
		{
			// Fills the code detail box from the loaded code before any editing, so it is
			// populated even when validation has not run yet.
			CodeDetailBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), CodeBox.Text, StringTable.Get(-371555588), null);
			// Save uses the CodeBox and NameBox text as where-clause parameters. Locking them in
			// Edit and Delete keeps the update or delete aimed at the loaded row. Delete also
			// locks the numeric boxes, since their values are not meant to change.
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
            // The two named parameters are filled, in the same order, from CodeBox and NameBox in
            // the list below.
            string table = "EGYENLEGEK_01 = @EGYENLEGEK_01 AND EGYENLEGEK_02 = @EGYENLEGEK_02";
            List<QueryParameter> list = new List<QueryParameter>
            {
                { new QueryParameter() { Name = StringTable.Get(-371540732), Value = CodeBox.Text } },
                { new QueryParameter() { Name = StringTable.Get(-371464287), Value = NameBox.Text } }
            };

            MyQuery myQuery = this.connection.AddQuery("SELECT * FROM EGYENLEGEK WHERE " + table, list, true);
            DbTransaction myTransaction = this.connection.BeginTransaction();
            // Clearing field info before CopyRecordFields means only the controller's fields are
            // written.
            myQuery.ClearFieldsInfo();
            this.queryService.CopyRecordFields(this.controller, myQuery);

            bool ok;
            // Any mode other than New and Edit falls through to Delete. A result of zero or more
            // counts as success, so zero affected rows still counts as a successful write.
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
                // Saved holds the commit result, and the totals are recalculated and the context
                // refreshed only when the commit returned true. The method's return value reflects
                // only the insert, update or delete step.
                this.context.Saved = this.connection.Commit(myTransaction);
                if (this.context.Saved)
                {
                    this.RecalculateTotals();
                    this.context.Refresh();
                }
            }

            // The query is freed on both the success and the rollback path.
            myQuery.FreeQuery();
            
            return ok;

        }

        /// <summary>
        /// Recalculates derived rows for the code in CodeBox. It loads the stored rows for that
        /// code, checks that a count is positive, and builds the row list from three queries. It
        /// then copies stored values onto matching rows, computes formula rows and updates every
        /// row. Error dialogs cover a failed main query and a zero count.
        /// </summary>
        private void RecalculateTotals()
		{
            string table = "EGYENLEGEK_01 = @EGYENLEGEK_01 AND EGYENLEGEK_02 = @EGYENLEGEK_02";
            string text = this.CodeBox.Text;
            List<AccountBalance> items = new List<AccountBalance>();
            List<QueryParameter> list = new List<QueryParameter>
            {
                {
                    new QueryParameter
                    {
                        Name = StringTable.Get(-371540732),
                        Value = text
                    }
                }
            };
            // Only the first key column is filtered, so the query returns every stored row sharing
            // this code.
            MyQuery myQuery = connection.AddQuery(StringTable.Get(-371464369), list, true);
            
            if (myQuery.Status)
            {
                bool ok = true;
                string countFormat = StringTable.Get(-371464432);
                string firstRowsQuery = StringTable.Get(-371464457);
                string secondRowsQuery = StringTable.Get(-371464528);
                string thirdRowsQuery = StringTable.Get(-371464626);

                list = new List<QueryParameter>();
                // Uses an empty parameter list. When the count is zero or less, the error dialog
                // below is shown instead of recalculating.
                MyQuery countQuery = connection.AddQuery(string.Format(countFormat, StringTable.Get(-371465764)), list, true);

                if (countQuery.Status)
                {
                    if (formatter.ToInt(countQuery.FieldGet(StringTable.Get(-371466351))) > 0)
                    {
                        // All three calls append to the same list, so items holds the three sets
                        // in this order. That order matters to ComputeTotals.
                        LoadChildRows(items, firstRowsQuery);
                        LoadChildRows(items, secondRowsQuery);
                        LoadChildRows(items, thirdRowsQuery);

                        // For each stored row, the first formula-free item whose Code equals the
                        // row's second key column takes the row's values, provided at least one of
                        // the first three value columns is non-empty. Items with duplicate codes
                        // get values only on the first match.
                        while (myQuery.Status)
                        {
                            foreach (AccountBalance item in items)
                            {
                                if (item.Formula == string.Empty
                                    && (myQuery.FieldGet(StringTable.Get(-371540893)) != string.Empty || myQuery.FieldGet(StringTable.Get(-371464301)) != string.Empty || myQuery.FieldGet(StringTable.Get(-371540907)) != string.Empty)
                                    && myQuery.FieldGet(StringTable.Get(-371464287)) == item.Code)
                                {
                                    item.FirstValue = myQuery.FieldGetDouble(StringTable.Get(-371540893));
                                    item.SecondValue = myQuery.FieldGetDouble(StringTable.Get(-371464301));
                                    item.ThirdValue = myQuery.FieldGetDouble(StringTable.Get(-371540907));
                                    item.FifthValue = myQuery.FieldGetDouble(StringTable.Get(-371540921));
                                    break;
                                }
                            }
                            myQuery.Skip();
                        }

                        // Runs after all stored values are copied, so formulas see them.
                        ComputeTotals(items);

                        DbTransaction myTransaction = connection.BeginTransaction();

                        // The loop stops at the first failed update, and the rollback below then
                        // discards the updates already made in this transaction.
                        for (int i = 0; i < items.Count && ok; i++)
                        {
                            // The parameter list is rebuilt for each item so the where clause
                            // targets the row with that item's code.
                            list.Clear();
                            list.Add(new QueryParameter
                            {
                                Name = StringTable.Get(-371540732),
                                Value = text
                            });
                            list.Add(new QueryParameter
                            {
                                Name = StringTable.Get(-371464287),
                                Value = items[i].Code
                            });

                            // Clearing field info stops the previous item's fields from carrying
                            // over into this update.
                            myQuery.ClearFieldsInfo();
                            myQuery.FieldPut(StringTable.Get(-371540732), text);
                            myQuery.FieldPut(StringTable.Get(-371464287), items[i].Code);
                            myQuery.FieldPut(StringTable.Get(-371540893), items[i].FirstValue, 0, false);
                            myQuery.FieldPut(StringTable.Get(-371464301), items[i].SecondValue, 0, false);
                            myQuery.FieldPut(StringTable.Get(-371540907), items[i].ThirdValue, 0, false);
                            myQuery.FieldPut(StringTable.Get(-371540921), items[i].FifthValue, 0, false);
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
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371465801)), MessageKind.Error);
                    }
                }
                // Freed whether or not the count query succeeded.
                countQuery.FreeQuery();
            }
            else
            {
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371400579)), MessageKind.Error);
            }
            
            myQuery.FreeQuery();

        }

		/// <summary>
		/// Appends one AccountBalance per returned row and never clears the list, which lets the
		/// three calls in RecalculateTotals accumulate into one list. All five values start at
		/// zero.
		/// </summary>
		public static void LoadChildRows(List<AccountBalance> items, string query)
		{
			MyConnect connection = (MyConnect)Formatter.GetShared(StringTable.Get(-371555370));
			Formatter formatter = new Formatter();
			MyQuery myQuery = connection.AddQuery(query, new List<QueryParameter>(), true);
			if (myQuery.Status)
			{
				string detailFormat = StringTable.Get(-371465837);
				while (myQuery.Status)
				{
					items.Add(new AccountBalance
					{
						Code = myQuery.FieldGet(StringTable.Get(-371472842)),
						Name = myQuery.FieldGet(StringTable.Get(-371540853)),
						FirstCaption = myQuery.FieldGet(StringTable.Get(-371540841)),
						SecondCaption = myQuery.FieldGet(StringTable.Get(-371540839)),
						ThirdCaption = myQuery.FieldGet(StringTable.Get(-371540827)),
						Unit = myQuery.FieldGet(StringTable.Get(-371465024)),
						Level = formatter.ToInt(myQuery.FieldGet(StringTable.Get(-371540933))),
						Formula = myQuery.FieldGet(StringTable.Get(-371464887)),
						StartText = myQuery.FieldGet(StringTable.Get(-371465038)),
						EndText = myQuery.FieldGet(StringTable.Get(-371464901)),
						Comment = myQuery.FieldGet(StringTable.Get(-371465052)),
						FirstValue = 0.0,
						SecondValue = 0.0,
						ThirdValue = 0.0,
						FourthValue = 0.0,
						FifthValue = 0.0
					});

					List<QueryParameter> countParameters = new List<QueryParameter>
					{
						new QueryParameter { Name = StringTable.Get(-371472854), Value = myQuery.FieldGet(StringTable.Get(-371472842)) }
					};
					// The format string is filled with different arguments for the count and the
					// detail query, and both filter on the current row's code.
					MyQuery countQuery = connection.AddQuery(string.Format(detailFormat, StringTable.Get(-371465764)), countParameters, true);
					// A positive count fills ChildCount and a Details list. Otherwise ChildCount
					// is 0 and Details is null, so readers of Details must check for null.
					if (countQuery.FieldGetDouble(StringTable.Get(-371466351)) > 0.0)
					{
						// items[items.Count - 1] is always the item added just above for the
						// current row.
						items[items.Count - 1].ChildCount = (int)countQuery.FieldGetDouble(StringTable.Get(-371466351));
						items[items.Count - 1].Details = new List<BalanceDetail>();
						List<QueryParameter> detailParameters = new List<QueryParameter>
						{
							new QueryParameter { Name = StringTable.Get(-371472854), Value = myQuery.FieldGet(StringTable.Get(-371472842)) }
						};
						MyQuery detailQuery = connection.AddQuery(string.Format(detailFormat, StringTable.Get(-371555223)), detailParameters, true);
						while (detailQuery.Status)
						{
							items[items.Count - 1].Details.Add(new BalanceDetail
							{
								Value = detailQuery.FieldGet(StringTable.Get(-371465886)),
								Text = detailQuery.FieldGet(StringTable.Get(-371465900)),
								IsChecked = detailQuery.FieldGet(StringTable.Get(-371465704)) == StringTable.Get(-371548322)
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
					// Advances the outer row only after its count and detail queries are freed.
					myQuery.Skip();

				}
			}
			myQuery.FreeQuery();
		}

		/// <summary>
		/// Evaluates each item with a non-empty Formula as a sum of other items' values, matched by
		/// Code. Items are handled in list order, so a formula that refers to a later formula item
		/// reads that item's value before it is computed.
		/// </summary>
		public static void ComputeTotals(List<AccountBalance> items)
		{
			foreach (AccountBalance item in items)
			{
				if (item.Formula != string.Empty)
				{
					// Splitting on '+' leaves signs only on terms that start with '-'. Empty
					// terms, such as the one produced by a leading '+', are skipped.
					string[] terms = item.Formula.Split('+');
					double third = 0.0;
					double first = 0.0;
					double fifth = 0.0;
					// Example: for Formula "-B+C" the terms are "-B" and "C". If B.FirstValue is 5
					// and C.FirstValue is 8, then first = -5 + 8 = 3. A term with no matching code
					// adds nothing.
					for (int i = 0; i < terms.Length; i++)
					{
						if (terms[i] == string.Empty)
						{
							continue;
						}
						// Only the first item with a matching code is used, because each branch
						// breaks after applying it.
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
					// Only the first, third and fifth values are overwritten. SecondValue and
					// FourthValue keep what they held.
					item.FirstValue = first;
					item.ThirdValue = third;
					item.FifthValue = fifth;
				}
			}
		}
	}
}
