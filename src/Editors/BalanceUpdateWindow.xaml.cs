/*
 * Builds per-account balance rows for the key typed in sourceBox and saves them. InitializeForm
 * registers two fields with a FormController, which calls LoadForm to prepare the form and
 * SaveBalances as its save step; ValidateSource and ShowLookup fill resultBox for the key.
 * SaveBalances loads AccountBalance items through ItemEditWindow2 and adds amounts to them from
 * queries filtered by BuildFilter. It can overwrite each item's cyy from a second database named
 * in databaseBox, then inserts every item in one transaction on the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Reports;

namespace Editors
{
	/// <summary>
	/// Interaction logic for BalanceUpdateWindow.xaml
	/// </summary>
	public sealed partial class BalanceUpdateWindow : BaseWindow
	{
		private FormController controller;

		/// <summary>
		/// Null when the window is opened without a context; the form then starts in EditMode.New
		/// with an empty key field.
		/// </summary>
		private readonly CalculationContext context;

		private readonly CodeValidator codeValidator = new CodeValidator();
		
		/// <summary>
		/// SaveBalances runs all its queries and the final transaction on this connection, and
		/// copies its type, server and login for the second database.
		/// </summary>
		private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new QueryService();

		/// <summary>
		/// Owner and context are set before InitializeForm so it can read the context; Show opens
		/// the window non-modally.
		/// </summary>
		public BalanceUpdateWindow(CalculationContext calculationContext)
		{
			if (calculationContext != null)
			{
				context = calculationContext;
				Owner = calculationContext.Window;
			}
			InitializeComponent();
			InitializeForm();
			Show();
		}

		private void InitializeForm()
		{
			Title = localizer.Translate(StringTable.Get(-371465964));
			controller = new FormController
			{
				TableName = StringTable.Get(-371561756),
				Window = this,
				Prepare = LoadForm,
				Mode = (context == null) ? EditMode.New : context.Mode,
				Save = SaveBalances,
				StatusPanel = itemSelector,
				SaveButton = saveButton
			};
			// The key field starts from the parent context's value and is checked by
			// ValidateSource; F1 or helpButton opens ShowLookup.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371540732), (context == null) ? string.Empty : context.Parent.GetValue(StringTable.Get(-371555574)), ValidateSource, sourceLabel, sourceBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Handler = ShowLookup,
					Button = helpButton
				}
			}, null));
			// The second field is bound to countLabel and databaseBox, starts from a value read
			// through SaveRecordFields, and is checked by the controller's ValidateValue.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371465977), queryService.SaveRecordFields(StringTable.Get(-371465977), null, null, null), localizer.Translate(StringTable.Get(-371465976)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), controller.ValidateValue, countLabel, databaseBox, null, null));
			controller.Start();
		}

		/// <summary>
		/// Opens a modal lookup whose two fields are bound to sourceBox and resultBox, then returns
		/// true.
		/// </summary>
		private bool ShowLookup()
		{
			new InputDialog(StringTable.Get(-371488706), new List<DialogField>
			{
				new DialogField
				{
					Caption = StringTable.Get(-371555574),
					InputBox = sourceBox
				},
				new DialogField
				{
					Caption = StringTable.Get(-371555588),
					InputBox = resultBox
				}
			}, DialogKind.Lookup)
			{
				Owner = this
			}.ShowDialog();
			return true;
		}

		private bool ValidateSource()
		{
			// Passes a single parameter with an empty value to CodeValidator. resultBox shows the
			// returned text whether or not the check passed.
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371555574));
			parameter.SetValue(string.Empty);
			parameters.Add(parameter);
			string text;
			bool result = codeValidator.Validate(controller, StringTable.Get(-371540732), controller.GetText(StringTable.Get(-371540732)), 3, ValidationMode.Default, StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), out text);
			resultBox.Text = text;
			return result;
		}

		private bool LoadForm()
		{
			resultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), sourceBox.Text, StringTable.Get(-371555588), null);
			return true;
		}

		/// <summary>
		/// Returns empty when oey() is 0. Otherwise it starts from a prefix and appends one
		/// fragment for each detail whose ohe() equals isKD, using the one-argument format when
		/// dnw() is empty. It then cuts the last three characters, although that cut depends on the
		/// total detail count, not on how many matched. Finally it appends a closing text. A result
		/// under 8 characters comes back empty, which makes SaveBalances skip that side.
		/// </summary>
		private string BuildFilter(AccountBalance balance, bool isKD)
		{
			string text = string.Empty;
			if (balance.oey() != 0)
			{
				text += StringTable.Get(-371466010);
				foreach (BalanceDetail item in balance.oew())
				{
					if (isKD == item.ohe())
					{
						string arg;
						if (item.dnw() == string.Empty)
						{
							arg = string.Format(StringTable.Get(-371466006), item.dnv());
						}
						else
						{
							arg = string.Format(StringTable.Get(-371466034), item.dnv(), item.dnw());
						}
						text += arg;
					}
				}
				if (balance.oew().Count > 0)
				{
					text = text.Substring(0, text.Length - 3) + StringTable.Get(-371552564);
				}
				if (text.Length < 8)
				{
					text = string.Empty;
				}
			}
			return text;
		}

		/// <summary>
		/// Continues only when the keyed query reports no status; otherwise it shows an error.
		/// myQuery is reused for the inserts and freed at the end. The method always returns false
		/// to the controller.
		/// </summary>
		private bool SaveBalances()
		{
			List<AccountBalance> balances = new List<AccountBalance>();
			string databaseName = databaseBox.Text;
			string key = sourceBox.Text;
			QueryParameter keyParameter = new QueryParameter();
			keyParameter.SetName(StringTable.Get(-371540732));
			keyParameter.SetValue(key);
			var myQuery = connection.AddQuery(StringTable.Get(-371464369), new List<QueryParameter> { keyParameter }, true);
			if (!myQuery.Status)
			{
				string firstSource = StringTable.Get(-371464457);
				string secondSource = StringTable.Get(-371466086);
				string thirdSource = StringTable.Get(-371464626);
				// The value read here sets how many balances get amounts. A count of 0 shows an
				// error; a query with no status stops silently.
				var myQuery2 = connection.AddQuery(string.Format(StringTable.Get(-371464432), StringTable.Get(-371465764)), new List<QueryParameter>(), true);
				if (myQuery2.Status)
				{
					int count = (int)myQuery2.FieldGetDouble(StringTable.Get(-371466351));
					if (count > 0)
					{
						string secondFormat = StringTable.Get(-371466193);
						string firstFormat = StringTable.Get(-371465283);
						string[] sides = new string[2]
						{
							StringTable.Get(-371548322),
							StringTable.Get(-371548330)
						};
						// The loops below index balances[0..count-1], so these three loads
						// together must supply at least count items.
						ItemEditWindow2.LoadChildRows(balances, firstSource);
						ItemEditWindow2.LoadChildRows(balances, secondSource);
						ItemEditWindow2.LoadChildRows(balances, thirdSource);
						for (int i = 0; i < count; i++)
						{
							for (int j = 0; j < 2; j++)
							{
								// The first side passes isKD true and uses firstFormat; the second
								// uses secondFormat.
								string filter = BuildFilter(balances[i], sides[j] == StringTable.Get(-371548322));
								if (filter.Length > 0)
								{
									string sql;
									if (sides[j] == StringTable.Get(-371548322))
									{
										sql = string.Format(firstFormat, filter);
									}
									else
									{
										sql = string.Format(secondFormat, filter);
									}
									QueryParameter sourceParameter = new QueryParameter();
									sourceParameter.SetName(StringTable.Get(-371548998));
									sourceParameter.SetValue(key);
									var myQuery3 = connection.AddQuery(sql, new List<QueryParameter> { sourceParameter }, true);
									while (myQuery3.Status)
									{
										double amount;
										// czf sets the sign: the first value keeps the row amount,
										// the second negates it, and any other value adds 0. For
										// example, 40 read under the second value becomes -40.
										if (balances[i].czf() == StringTable.Get(-371548163))
										{
											amount = myQuery3.FieldGetDouble(StringTable.Get(-371544472));
										}
										else if (balances[i].czf() == StringTable.Get(-371549568))
										{
											amount = myQuery3.FieldGetDouble(StringTable.Get(-371544472)) * -1.0;
										}
										else
										{
											amount = 0.0;
										}
										// A negative amount on a first-side balance with a
										// non-empty czh moves, as a positive amount, to the first
										// balance among the first count whose cyy equals czh. For
										// example, -40 adds 40 there. If none matches, the amount
										// is dropped.
										if (amount < 0.0 && balances[i].czg() == StringTable.Get(-371548322) && balances[i].czh() != string.Empty)
										{
											for (int k = 0; k < count; k++)
											{
												if (balances[k].cyy() == balances[i].czh())
												{
													AccountBalance target = balances[k];
													target.cza(target.ofa() + amount * -1.0);
													break;
												}
											}
										}
										else
										{
											AccountBalance target = balances[i];
											target.cza(target.ofa() + amount);
										}
										myQuery3.Skip();
									}
									myQuery3.FreeQuery();
								}
							}
						}
						// With a database named, each item's cyy is replaced by the value found
						// for the key and that item's code, or 0 when missing, provided the check
						// query has status. A failed login shows an error, but saving goes on, and
						// Disconnect runs either way.
						if (databaseName.Trim() != string.Empty)
						{
							var myConnect = new Shared.MyConnect(connection.GetDatabaseType(), connection.GetServerAddress(), databaseName, connection.GetLoginName(), connection.GetPassword(), string.Empty);
							if (myConnect.Login())
							{
								myConnect.Reconnect = false;
								string fieldExpression = StringTable.Get(-371465465);
								QueryParameter checkParameter = new QueryParameter();
								checkParameter.SetName(StringTable.Get(-371540732));
								checkParameter.SetValue(key);
								var myQuery4 = myConnect.AddQuery(StringTable.Get(-371465530), new List<QueryParameter> { checkParameter }, true);
								if (myQuery4.Status)
								{
									foreach (AccountBalance item in balances)
									{
										QueryParameter itemKeyParameter = new QueryParameter();
										itemKeyParameter.SetName(StringTable.Get(-371540732));
										itemKeyParameter.SetValue(key);
										QueryParameter itemCodeParameter = new QueryParameter();
										itemCodeParameter.SetName(StringTable.Get(-371464287));
										itemCodeParameter.SetValue(item.cyy());
										var myQuery5 = myConnect.AddQuery(fieldExpression, new List<QueryParameter> { itemKeyParameter, itemCodeParameter }, true);
										if (myQuery5.Status)
										{
											item.cyy(myQuery5.FieldGetDouble(StringTable.Get(-371540893)));
										}
										else
										{
											item.cyy(0.0);
										}
										myQuery5.FreeQuery();
									}
								}
								myQuery4.FreeQuery();
							}
							else
							{
								DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371465583)), MessageKind.Error);
							}
							myConnect.Disconnect();
						}
						ItemEditWindow2.ComputeTotals(balances);
						bool success = true;
						DbTransaction transaction = connection.BeginTransaction();
						// Inserts stop at the first failure. The third value is ofa/1000, so 2500
						// is stored as 2.5 next to the raw 2500.
						for (int l = 0; l < balances.Count & success; l++)
						{
							myQuery.ClearFieldsInfo();
							myQuery.FieldPut(StringTable.Get(-371540732), key);
							myQuery.FieldPut(StringTable.Get(-371464287), balances[l].cyy());
							myQuery.FieldPut(StringTable.Get(-371540893), balances[l].oex(), 0, false);
							myQuery.FieldPut(StringTable.Get(-371540907), balances[l].oez(), 0, false);
							myQuery.FieldPut(StringTable.Get(-371540921), balances[l].ofa() / 1000.0, 0, false);
							myQuery.FieldPut(StringTable.Get(-371464301), balances[l].ofa(), 0, false);
							success = (myQuery.Insert(StringTable.Get(-371561756), transaction) >= 0);
						}
						if (success)
						{
							// Saved holds the commit result, and the parent refreshes either way.
							context.Saved = connection.Commit(transaction);
							context.Refresh();
							DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371465585)), MessageKind.Information);
						}
						else
						{
							connection.Rollback(transaction);
							DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371465603)), MessageKind.Error);
						}
					}
					else
					{
						DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371465801)), MessageKind.Error);
					}
				}
				myQuery2.FreeQuery();
			}
			else
			{
				DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371465621)), MessageKind.Error);
			}
			myQuery.FreeQuery();
			return false;
		}
	}
}
