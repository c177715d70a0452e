public sealed partial class QueryService
{
	/// <summary>
	/// Looked up once per instance from the global registry and cast. Nearly every method below
	/// runs its queries through this connection. ReadFieldAndUpdate, SaveRecordFields and
	/// ReadPairFromCode fetch the same global again, while ReadFirstField, TryFindFieldValue and
	/// FindFieldValue take a connection from the caller. A registry value of another type makes
	/// construction throw InvalidCastException.
	/// </summary>
	readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

	/// <summary>
	/// Built from a text value held in the global registry. It supplies the translated Desc texts
	/// of the fixed list builders and the dialog texts of ApplyImportBatch.
	/// </summary>
	readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
	/// <summary>
	/// Shared formatter for dates, times, numbers and padded codes. Every date bound as a query
	/// parameter goes through its FormatDate, so the queries receive dates in that text form.
	/// </summary>
	readonly Formatter formatter = new Formatter();

	public QueryService()
	{
	}

	/// <summary>
	/// Inserts one log row holding the current date, the current time as text, the machine name, a
	/// value from the global registry, the message and a fixed string. With a caller transaction
	/// the row joins it, and the caller alone commits or rolls back. With null, the method opens,
	/// commits or rolls back its own. Failures never reach the caller: an exception is reduced to
	/// its Message and written through BufferedFile.
	/// </summary>
	public void WriteLogEntry(string message, QueryOptions transaction)
	{
		string text = StringTable.Get(-371571370);
		// A transaction is begun only when the caller passed none. The later null checks test
		// transaction, not activeTransaction, to decide whether this method owns what it must end.
		QueryOptions activeTransaction = transaction ?? connection.BeginTransaction();
		try
		{
			// The query is opened with an empty parameter list and used as the field buffer that
			// the Insert below writes into.
			Shared.MyQuery myQuery = connection.AddQuery(text, new System.Collections.Generic.List<QueryParameter>(), true, activeTransaction);
			// Called before the FieldPut calls, the same order of steps used by the insert paths
			// of GetOrSetValue and SaveRecordFields.
			myQuery.ClearFieldsInfo();
			// The date goes in through FieldPutDate and the time as formatter text; DateTime.Now
			// is read separately for each.
			myQuery.FieldPutDate(StringTable.Get(-371571420), System.DateTime.Now);
			myQuery.FieldPut(StringTable.Get(-371571433), formatter.FormatTime(System.DateTime.Now));
			myQuery.FieldPut(StringTable.Get(-371571450), System.Environment.MachineName);
			// This field is read from the global registry under a fixed key at each call, not
			// cached in the instance.
			myQuery.FieldPut(StringTable.Get(-371571447), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
			myQuery.FieldPut(StringTable.Get(-371571464), message);
			myQuery.FieldPut(StringTable.Get(-371571477), StringTable.Get(-371548330));
			// An Insert result of zero or more counts as success, the same threshold the other
			// insert, update and execute checks of this class use.
			if (myQuery.Insert(StringTable.Get(-371571494), activeTransaction) >= 0)
			{
				if (transaction == null)
				{
					connection.Commit(activeTransaction);
				}
			}
			else if (transaction == null)
			{
				// Only an owned transaction is rolled back; a caller's transaction is left for the
				// caller to end.
				connection.Rollback(activeTransaction);
			}
			myQuery.FreeQuery();
		}
		catch (System.Exception ex)
		{
			if (transaction == null)
			{
				connection.Rollback(activeTransaction);
			}
			// The exception is not rethrown, so callers cannot tell a failed log write from a
			// successful one.
			BufferedFile.Write(ex.Message + StringTable.Get(-371571506));
		}
	}

	/// <summary>
	/// Opens a two-parameter query and hands it to the caller still open. The caller reads it with
	/// Status and Skip and must call FreeQuery. OpenByPrimaryPair and TryGetFieldByName run the
	/// same query text with the same parameter names.
	/// </summary>
	public Shared.MyQuery OpenByCodePair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571551);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571616));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371539093));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Same shape as OpenByCodePair, with another query and other names. The first parameter name
	/// is the one OpenByTripleValues also binds first.
	/// </summary>
	public Shared.MyQuery OpenByNamePair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571630);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371548998));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371549026));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Binds four caller strings in argument order under four distinct names. The first name recurs
	/// as the field ExecuteAllFieldUpdates maps for one of its tables.
	/// </summary>
	public Shared.MyQuery OpenByFourFields(string first, string second, string third, string fourth)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371570737);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371523698));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371523728));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371523742));
		parameter3.SetValue(third);
		list.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371570838));
		parameter4.SetValue(fourth);
		list.Add(parameter4);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Five-parameter lookup. Its first two names are the key and value fields that
	/// VerifyTableFieldUniqueB checks. The first is also the field ExecuteAllFieldUpdates maps for
	/// that same table.
	/// </summary>
	public Shared.MyQuery OpenByFiveFields(string first, string second, string third, string fourth, string fifth)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371570852);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371532421));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371538980));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371539011));
		parameter3.SetValue(third);
		list.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371532435));
		parameter4.SetValue(fourth);
		list.Add(parameter4);
		QueryParameter parameter5 = new QueryParameter();
		parameter5.SetName(StringTable.Get(-371532476));
		parameter5.SetValue(fifth);
		list.Add(parameter5);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Four-parameter lookup. Its first name is the one OpenByTypeAndValue binds first, and also
	/// the field ExecuteAllFieldUpdates maps for one table.
	/// </summary>
	public Shared.MyQuery OpenByFourNames(string first, string second, string third, string fourth)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371570967);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371533578));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371533576));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371571084));
		parameter3.SetValue(third);
		list.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371571098));
		parameter4.SetValue(fourth);
		list.Add(parameter4);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Three-parameter lookup. Its first name is the key field of VerifyFieldPairUniqueAlt.
	/// OpenByNameAndDatesAlt and FormatRangeSummary also bind that name first, and
	/// FormatRangeSummary binds the same second name too.
	/// </summary>
	public Shared.MyQuery OpenByThreeFields(string first, string second, string third)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571096);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371524298));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371546905));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371523756));
		parameter3.SetValue(third);
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Three-parameter lookup with its own query and names. The first name is the field
	/// ExecuteAllFieldUpdates maps for one of its tables.
	/// </summary>
	public Shared.MyQuery OpenByThreeNames(string first, string second, string third)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571175);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371547371));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371547385));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371547411));
		parameter3.SetValue(third);
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Both dates are turned into text by formatter.FormatDate before binding. The range therefore
	/// reaches the query as two strings in that form, not as DateTime values, with from bound first
	/// and to second.
	/// </summary>
	public Shared.MyQuery OpenByDateRange(System.DateTime from, System.DateTime to)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572363);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371587803));
		parameter.SetValue(formatter.FormatDate(from));
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371587789));
		parameter2.SetValue(formatter.FormatDate(to));
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Two-parameter lookup. The first name is also the key parameter of CountByKey and
	/// ApplyImportBatch, and the second is the code column that ApplyImportBatch renumbers.
	/// </summary>
	public Shared.MyQuery OpenByStringPair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572445);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371588322));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371581450));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Returns a number read from one column of the result row, or 0 when the query returns no row.
	/// The column comes back as a double and the cast truncates toward zero, so 7.0 becomes 7 and
	/// 7.9 also becomes 7. BuildNextCode and the NextSequenceCode methods read the same column
	/// name.
	/// </summary>
	public int CountByKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572510);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371588322));
		parameter.SetValue(key);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(text, list, true);
		int result;
		if (myQuery.Status)
		{
			result = (int)myQuery.FieldGetDouble(StringTable.Get(-371572575));
		}
		else
		{
			result = 0;
		}
		// Freed on both branches before returning, since only the number leaves this method.
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Two-parameter lookup returned open; the caller owns the query and must free it.
	/// </summary>
	public Shared.MyQuery OpenByPairValues(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572585);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371584167));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371572650));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Single-parameter lookup returned open for the caller to read and free.
	/// </summary>
	public Shared.MyQuery OpenByKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572648);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371580988));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Lookup by one name parameter, returned open.
	/// </summary>
	public Shared.MyQuery OpenByName(string name)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572691);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571746));
		parameter.SetValue(name);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Two-parameter lookup returned open. Its first name is the field ExecuteAllFieldUpdates maps
	/// for one of its tables.
	/// </summary>
	public Shared.MyQuery OpenByPairItems(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571776);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571837));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371571851));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Identical to OpenByCodePair: same query text, same parameter names, same order. Its first
	/// name is also a field mapped in ExecuteAllFieldUpdates.
	/// </summary>
	public Shared.MyQuery OpenByPrimaryPair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571551);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571616));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371539093));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>A BEALLITASOK szöveges beállítás értéke (ha value nem null, előbb beírja)</summary>
	public string GetOrSetValue(string key, string value, QueryOptions transaction)
	{
		// Reads the row for key and, when value is not null, writes value to it. An existing row
		// is updated; a missing row is inserted with key, a fixed type text and value. With value
		// null the method only reads, returning the stored text, or an empty string when no row
		// exists. After a write it returns value on success and an empty string on failure, so
		// callers can compare the result with what they passed. flag is set only when this method
		// began the transaction.
		string text = string.Empty;
		bool flag = false;
		Shared.MyConnect myConnect = connection;
		string text2 = StringTable.Get(-371571865);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571914));
		parameter.SetValue(key);
		list.Add(parameter);
		// The read joins the caller's transaction when one is given.
		Shared.MyQuery myQuery = myConnect.AddQuery(text2, list, true, transaction);
		if (myQuery.Status)
		{
			// text now holds the stored value, which is returned unchanged when value is null.
			text = myQuery.FieldGet(StringTable.Get(-371527261));
			if (value != null)
			{
				// A transaction is begun only on the write path, so a pure read never opens one.
				// flag records that this method must end it.
				if (transaction == null)
				{
					transaction = connection.BeginTransaction();
					flag = true;
				}
				// The new value goes into the open query's field buffer. Update then writes it to
				// the row selected by the filter text and the key parameter in list2.
				myQuery.FieldPut(StringTable.Get(-371527261), value);
				string text3 = StringTable.Get(-371571911);
				string text4 = StringTable.Get(-371571923);
				System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
				QueryParameter parameter2 = new QueryParameter();
				parameter2.SetName(StringTable.Get(-371571914));
				parameter2.SetValue(key);
				list2.Add(parameter2);
				// A negative Update result marks failure and leaves text empty; otherwise text
				// becomes value.
				text = ((myQuery.Update(text3, text4, list2, transaction) < 0) ? string.Empty : value);
				// Commit or Rollback is decided from text, not from the Update result. Writing an
				// empty string through an owned transaction therefore ends in Rollback, even when
				// the Update succeeded.
				if (flag)
				{
					if (text != string.Empty)
					{
						connection.Commit(transaction);
					}
					else
					{
						connection.Rollback(transaction);
					}
				}
			}
		}
		else if (value != null)
		{
			if (transaction == null)
			{
				transaction = connection.BeginTransaction();
				flag = true;
			}
			// Insert path for a missing row: the buffer is cleared, then key, a fixed type text
			// and value are put. ReadPairFromCode later reads that type column back as its kind
			// output.
			myQuery.ClearFieldsInfo();
			myQuery.FieldPut(StringTable.Get(-371571914), key);
			myQuery.FieldPut(StringTable.Get(-371571962), StringTable.Get(-371571959));
			myQuery.FieldPut(StringTable.Get(-371527261), value);
			text = ((myQuery.Insert(StringTable.Get(-371571911), transaction) < 0) ? string.Empty : value);
			if (flag)
			{
				if (text != string.Empty)
				{
					connection.Commit(transaction);
				}
				else
				{
					connection.Rollback(transaction);
				}
			}
		}
		// Freed on every path, the pure read included.
		myQuery.FreeQuery();
		return text;
	}

	/// <summary>
	/// Lookup by one reference parameter. OpenByIdentifier binds the same parameter name against a
	/// different query.
	/// </summary>
	public Shared.MyQuery OpenByReference(string reference)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571996);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371572101));
		parameter.SetValue(reference);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Returned open. GetAmountTotal runs the same query with the same parameter, but reads one
	/// column and frees the query itself.
	/// </summary>
	public Shared.MyQuery OpenByRateCode(string code)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572115);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371572162));
		parameter.SetValue(code);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	public Shared.MyQuery OpenByRateValue(string value, string field)
	{
		Shared.MyConnect myConnect = connection;
		// field is placed into the query text by string.Format, so it must be a column name that
		// text accepts; only value travels as a parameter.
		string qry = string.Format(StringTable.Get(-371572192), field);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371588604));
		// When GetDatabaseType returns one fixed name, value is bound unchanged. For any other
		// database type, every occurrence of a fixed substring in value is replaced with the
		// current culture's CurrencyDecimalSeparator. On that path value must not be null, because
		// Replace is called on it.
		parameter.SetValue((connection.GetDatabaseType() == StringTable.Get(-371565134)) ? value : value.Replace(StringTable.Get(-371552548), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
		list.Add(parameter);
		return myConnect.AddQuery(qry, list, true);
	}

	/// <summary>
	/// Single-key lookup returned open; the caller frees it.
	/// </summary>
	public Shared.MyQuery OpenByGroupKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565146);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371540449));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Same single-key pattern with another query and key name.
	/// </summary>
	public Shared.MyQuery OpenByClassKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565173);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371541532));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Same single-key pattern; its parameter name differs from OpenByClassKey's.
	/// </summary>
	public Shared.MyQuery OpenBySubClassKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565220);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371541540));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Same single-key pattern. Its parameter name is the ID column that LoadCheckableNames reads.
	/// </summary>
	public Shared.MyQuery OpenByCategoryKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565279);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371565326));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Builds a checklist from every row of a parameterless query. Each item is pre-checked and
	/// carries an ID, a description and a percentage read as a double. The ID column has the name
	/// OpenByRateCode binds, and the percentage column is the one GetAmountTotal reads.
	/// </summary>
	public System.Collections.ObjectModel.ObservableCollection<CheckableItem> LoadCheckableList()
	{
		System.Collections.ObjectModel.ObservableCollection<CheckableItem> observableCollection = new System.Collections.ObjectModel.ObservableCollection<CheckableItem>();
		Shared.MyQuery myQuery = connection.AddQuery(StringTable.Get(-371565340), new System.Collections.Generic.List<QueryParameter>(), true);
		while (myQuery.Status)
		{
			// Rows whose ID is blank after Trim are skipped. The ID stored in the item is the
			// untrimmed field text, so surrounding spaces survive.
			if (myQuery.FieldGet(StringTable.Get(-371572162)).Trim() != string.Empty)
			{
				observableCollection.Add(new CheckableItem
				{
					Checked = true,
					ID = myQuery.FieldGet(StringTable.Get(-371572162)),
					Desc = myQuery.FieldGet(StringTable.Get(-371551662)),
					Percent = myQuery.FieldGetDouble(StringTable.Get(-371588604))
				});
			}
			// Skip moves to the next row and the loop ends when Status turns false, so an empty
			// result gives an empty collection.
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return observableCollection;
	}

	/// <summary>
	/// Same loop as LoadCheckableList over a different query, without a percentage; blank IDs are
	/// skipped the same way.
	/// </summary>
	public System.Collections.ObjectModel.ObservableCollection<CheckableItem> LoadCheckableNames()
	{
		System.Collections.ObjectModel.ObservableCollection<CheckableItem> observableCollection = new System.Collections.ObjectModel.ObservableCollection<CheckableItem>();
		Shared.MyQuery myQuery = connection.AddQuery(StringTable.Get(-371565368), new System.Collections.Generic.List<QueryParameter>(), true);
		while (myQuery.Status)
		{
			if (myQuery.FieldGet(StringTable.Get(-371565326)).Trim() != string.Empty)
			{
				observableCollection.Add(new CheckableItem
				{
					Checked = true,
					ID = myQuery.FieldGet(StringTable.Get(-371565326)),
					Desc = myQuery.FieldGet(StringTable.Get(-371546972))
				});
			}
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return observableCollection;
	}

	/// <summary>
	/// Returns true and the value column when the pair matches a row, and false otherwise. value is
	/// set to empty first, so it is defined on every path. OpenByFieldPair and OpenByLinkedPair run
	/// the same query text with the same parameter names.
	/// </summary>
	public bool TryGetFieldValue(string first, string second, out string value)
	{
		value = string.Empty;
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371565412);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371565473));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371548984));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		// Status is read into a local before FreeQuery, and that local is what the method returns.
		bool status = myQuery.Status;
		if (status)
		{
			value = myQuery.FieldGet(StringTable.Get(-371549012));
		}
		myQuery.FreeQuery();
		return status;
	}

	/// <summary>
	/// Open form of the lookup that TryGetFieldValue runs; identical to OpenByLinkedPair.
	/// </summary>
	public Shared.MyQuery OpenByFieldPair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565412);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371565473));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371548984));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Like TryGetFieldValue, but the lookup joins the caller's transaction. The query text and
	/// parameter names are the ones OpenByNameCode uses.
	/// </summary>
	public bool TryGetFieldWithTransaction(string first, string second, out string value, QueryOptions transaction)
	{
		value = string.Empty;
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371548153);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371548411));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true, transaction);
		bool status = myQuery.Status;
		if (status)
		{
			value = myQuery.FieldGet(StringTable.Get(-371549400));
		}
		myQuery.FreeQuery();
		return status;
	}

	/// <summary>
	/// Runs the OpenByCodePair query and returns one column from its row; when it returns false,
	/// value stays empty.
	/// </summary>
	public bool TryGetFieldByName(string first, string second, out string value)
	{
		value = string.Empty;
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371571551);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571616));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371539093));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(text, list, true);
		bool status = myQuery.Status;
		if (status)
		{
			value = myQuery.FieldGet(StringTable.Get(-371539107));
		}
		myQuery.FreeQuery();
		return status;
	}

	/// <summary>
	/// Produces the next code for a key. mode and kind pick one of four setting keys, and
	/// SaveRecordFields, called with only that key, returns the prefix stored under it. The lookup
	/// then binds key and that prefix. With a row, the code is the number read plus one, formatted
	/// and padded; without one, it is the prefix followed by a padded 1.
	/// </summary>
	public string BuildNextCode(string key, string kind, string mode)
	{
		string text2;
		// Outer choice on mode, inner on kind. Each test compares with a fixed string, so any
		// other mode or kind falls to the second option of its branch.
		if (mode == StringTable.Get(-371565503))
		{
			text2 = ((kind == StringTable.Get(-371546177)) ? StringTable.Get(-371565530) : StringTable.Get(-371565495));
		}
		else
		{
			text2 = ((kind == StringTable.Get(-371546177)) ? StringTable.Get(-371565562) : StringTable.Get(-371565546));
		}
		// With label, value and extra all null, SaveRecordFields only reads. It returns the
		// trimmed stored text when the row exists. When the row is missing, it inserts one with
		// null fields and returns an empty string, so an unknown key yields an empty prefix plus a
		// new row.
		string text3 = SaveRecordFields(text2, null, null, null);
		Shared.MyConnect myConnect = connection;
		// The prefix length is formatted into the query text; an empty prefix gives 0.
		string qry = string.Format(StringTable.Get(-371565559), text3.Length);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		// Both parameters get the same name and are bound in list order, key first and the prefix
		// second.
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(key);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371555396));
		parameter2.SetValue(text3);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			// The number is incremented, formatted with a fixed invariant-culture format, and
			// padded on the right with '0' to at least 8 characters. Every occurrence of a fixed
			// string is then removed. The prefix is not added on this path, and PadRight leaves
			// text of 8 or more characters unchanged.
			text2 = (myQuery.FieldGetDouble(StringTable.Get(-371572575)) + 1.0).ToString(StringTable.Get(-371550286), System.Globalization.CultureInfo.InvariantCulture).PadRight(8, '0').Replace(StringTable.Get(-371549532), string.Empty);
		}
		else
		{
			// Here the width is 8 minus the prefix length, so a 3-character prefix pads the
			// formatted 1 on the right to 5 characters. Replace applies only to the padded number,
			// not to the prefix. A prefix longer than 8 characters makes the width negative, and
			// PadRight throws ArgumentOutOfRangeException.
			text2 = text3 + 1.ToString(StringTable.Get(-371550286), System.Globalization.CultureInfo.InvariantCulture).PadRight(8 - text3.Length, '0').Replace(StringTable.Get(-371549532), string.Empty);
		}
		myQuery.FreeQuery();
		return text2;
	}

	/// <summary>
	/// Returns true when no row in the checked table holds the pair first/second, and false when
	/// one does. Each FilterCondition names a table, a key field and a value field. These names are
	/// formatted into a shared query text and reused as parameter names, and the check runs in the
	/// caller's transaction. The list here has one condition.
	/// </summary>
	public bool VerifyFieldPairUnique(QueryOptions transaction, string first, string second)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		// KeyField and ValueField are called with an argument here and without one in the loop,
		// where their results name the columns and parameters.
		condition.Table = StringTable.Get(-371564631);
		condition.KeyField(StringTable.Get(-371525725));
		condition.ValueField(StringTable.Get(-371555462));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564644), current.Table, current.KeyField(), current.ValueField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(first);
			list2.Add(parameter);
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(current.ValueField());
			parameter2.SetValue(second);
			list2.Add(parameter2);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			// No row found means the pair is unused, so result is the negation of Status.
			result = !myQuery.Status;
			myQuery.FreeQuery();
			// The first table holding the pair stops the loop with false, and later conditions are
			// not queried.
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same pair check as VerifyFieldPairUnique, on another table and field pair. The key field is
	/// the name OpenByThreeFields binds first, and the table is the one VerifySingleFieldUnique
	/// checks.
	/// </summary>
	public bool VerifyFieldPairUniqueAlt(QueryOptions transaction, string first, string second)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564714);
		condition.KeyField(StringTable.Get(-371524298));
		condition.ValueField(StringTable.Get(-371546803));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564644), current.Table, current.KeyField(), current.ValueField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(first);
			list2.Add(parameter);
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(current.ValueField());
			parameter2.SetValue(second);
			list2.Add(parameter2);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Single-field variant: the shared query text takes only a table and a key field, and value is
	/// bound under the key field's name. Returns true when no row of that table holds value. It
	/// checks the same table as VerifyFieldPairUniqueAlt, on a different field.
	/// </summary>
	public bool VerifySingleFieldUnique(QueryOptions transaction, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564714);
		condition.KeyField(StringTable.Get(-371564707));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same single-field check against another table and field. That table is also the second and
	/// third target of VerifyThreeTableFields.
	/// </summary>
	public bool VerifySingleFieldUniqueAlt(QueryOptions transaction, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564777);
		condition.KeyField(StringTable.Get(-371564773));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Pair check on a third table. Its table and key field form one of the mappings of
	/// ExecuteAllFieldUpdates, and OpenWithTransactionPairB binds both of its parameters under that
	/// key field name.
	/// </summary>
	public bool VerifyTableFieldUnique(QueryOptions transaction, string first, string second)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564787);
		condition.KeyField(StringTable.Get(-371542214));
		condition.ValueField(StringTable.Get(-371543427));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564644), current.Table, current.KeyField(), current.ValueField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(first);
			list2.Add(parameter);
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(current.ValueField());
			parameter2.SetValue(second);
			list2.Add(parameter2);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Pair check whose table, key field and value field match the first two parameters of
	/// OpenByFiveFields and one mapping of ExecuteAllFieldUpdates.
	/// </summary>
	public bool VerifyTableFieldUniqueB(QueryOptions transaction, string first, string second)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564816);
		condition.KeyField(StringTable.Get(-371532421));
		condition.ValueField(StringTable.Get(-371538980));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564644), current.Table, current.KeyField(), current.ValueField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(first);
			list2.Add(parameter);
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(current.ValueField());
			parameter2.SetValue(second);
			list2.Add(parameter2);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// True when the lookup returns a row for key. The query is freed before returning, so only the
	/// flag leaves the method.
	/// </summary>
	public bool ExistsByKey(string key)
	{
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371564825);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(key);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		bool status = myQuery.Status;
		myQuery.FreeQuery();
		return status;
	}

	/// <summary>
	/// Runs three pair checks in order: first on the table VerifyFieldPairUnique uses, then twice
	/// on one other table with the same key field and two different value fields. The same first
	/// and second are bound for all three. Returns true only when none finds a row; the first hit
	/// returns false without running the rest.
	/// </summary>
	public bool VerifyThreeTableFields(QueryOptions transaction, string first, string second)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564631);
		condition.KeyField(StringTable.Get(-371525725));
		condition.ValueField(StringTable.Get(-371585877));
		list.Add(condition);
		FilterCondition condition2 = new FilterCondition();
		condition2.Table = StringTable.Get(-371564777);
		condition2.KeyField(StringTable.Get(-371527089));
		condition2.ValueField(StringTable.Get(-371531540));
		list.Add(condition2);
		FilterCondition condition3 = new FilterCondition();
		condition3.Table = StringTable.Get(-371564777);
		condition3.KeyField(StringTable.Get(-371527089));
		condition3.ValueField(StringTable.Get(-371531554));
		list.Add(condition3);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564644), current.Table, current.KeyField(), current.ValueField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(first);
			list2.Add(parameter);
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(current.ValueField());
			parameter2.SetValue(second);
			list2.Add(parameter2);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Four single-field checks, each on its own table and key field, all bound to the same value;
	/// true only when value appears in none of them. Trace: if only the second table holds value,
	/// the first query finds nothing, the second sets result to false, and the third and fourth
	/// never run.
	/// </summary>
	public bool VerifyFourTableFields(QueryOptions transaction, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564631);
		condition.KeyField(StringTable.Get(-371586913));
		list.Add(condition);
		FilterCondition condition2 = new FilterCondition();
		condition2.Table = StringTable.Get(-371564856);
		condition2.KeyField(StringTable.Get(-371564865));
		list.Add(condition2);
		FilterCondition condition3 = new FilterCondition();
		condition3.Table = StringTable.Get(-371564895);
		condition3.KeyField(StringTable.Get(-371581490));
		list.Add(condition3);
		FilterCondition condition4 = new FilterCondition();
		condition4.Table = StringTable.Get(-371564908);
		condition4.KeyField(StringTable.Get(-371564901));
		list.Add(condition4);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Despite the name, one single-field check, on the table VerifyFourTableFields checks third
	/// but with a different key field.
	/// </summary>
	public bool VerifyTwoTableFields(QueryOptions transaction, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564895);
		condition.KeyField(StringTable.Get(-371588740));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// One single-field check on its own table and field. Like the other single-field checks, it
	/// returns true only when no row holds value.
	/// </summary>
	public bool VerifyTwoTableFieldsAlt(QueryOptions transaction, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564915);
		condition.KeyField(StringTable.Get(-371564944));
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same query and parameter names as OpenByFieldPair, returned open.
	/// </summary>
	public Shared.MyQuery OpenByLinkedPair(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371565412);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371565473));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371548984));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// One-parameter query whose parameter name is the first name of OpenByLinkedPair.
	/// </summary>
	public Shared.MyQuery OpenByLinked(string key)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371564958);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371565473));
		parameter.SetValue(key);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Single-field check on the table VerifyFieldPairUnique uses, with the field chosen by the
	/// caller. field goes into the query text and also serves as the parameter name, so it must be
	/// a column of that table.
	/// </summary>
	public bool VerifyFieldUniqueByValue(QueryOptions transaction, string field, string value)
	{
		bool result = false;
		System.Collections.Generic.List<FilterCondition> list = new System.Collections.Generic.List<FilterCondition>();
		FilterCondition condition = new FilterCondition();
		condition.Table = StringTable.Get(-371564631);
		condition.KeyField(field);
		list.Add(condition);
		foreach (FilterCondition current in list)
		{
			Shared.MyConnect myConnect = connection;
			string qry = string.Format(StringTable.Get(-371564721), current.Table, current.KeyField());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.KeyField());
			parameter.SetValue(value);
			list2.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true, transaction);
			result = !myQuery.Status;
			myQuery.FreeQuery();
			if (!result)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Joins matching rows into one string. Each row contributes the formatter text of one column,
	/// then another column trimmed, then a fixed separator. Returns an empty string when no row
	/// matches.
	/// </summary>
	public string JoinFieldValues(string first, string second)
	{
		string text = string.Empty;
		Shared.MyConnect myConnect = connection;
		string text2 = StringTable.Get(-371565022);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371566128));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(text2, list, true);
		// Rows are appended in the order the query returns them.
		while (myQuery.Status)
		{
			// FormatValue's text for the first column is appended with nothing between it and the
			// trimmed second column.
			text += formatter.FormatValue(myQuery.FieldGet(StringTable.Get(-371548411)));
			text = text + myQuery.FieldGet(StringTable.Get(-371547357)).Trim() + StringTable.Get(-371549532);
			myQuery.Skip();
		}
		if (text != string.Empty)
		{
			// Exactly one trailing character is removed, which is the whole separator only when
			// the separator is one character long. The empty case is skipped, so Substring never
			// gets a negative length.
			text = text.Substring(0, text.Length - 1);
		}
		return text;
	}

	/// <summary>
	/// Open form of the TryGetFieldWithTransaction query, without a transaction.
	/// </summary>
	public Shared.MyQuery OpenByNameCode(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371548153);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371548411));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// key is followed by from and to. Both dates go under the same parameter name, so only their
	/// position in the list separates them: from first, to second.
	/// </summary>
	public Shared.MyQuery OpenByNameAndDates(string key, System.DateTime from, System.DateTime to)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371566142);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371525725));
		parameter.SetValue(key);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371555533));
		parameter2.SetValue(formatter.FormatDate(from));
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371555533));
		parameter3.SetValue(formatter.FormatDate(to));
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Same as OpenByNameAndDates with a different query and key name.
	/// </summary>
	public Shared.MyQuery OpenByNameAndDatesAlt(string key, System.DateTime from, System.DateTime to)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371566572);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371524298));
		parameter.SetValue(key);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371555533));
		parameter2.SetValue(formatter.FormatDate(from));
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371555533));
		parameter3.SetValue(formatter.FormatDate(to));
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Returns one number formatted with zero decimals, or an empty string when no row is found.
	/// field is formatted into the query text. first, second and third are bound by name, and the
	/// two dates follow under one shared name, in from-then-to order.
	/// </summary>
	public string FormatRangeSummary(string first, string second, string third, string field, System.DateTime from, System.DateTime to)
	{
		string text = string.Empty;
		Shared.MyConnect myConnect = connection;
		string qry = string.Format(StringTable.Get(-371567139), field);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371524298));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371546905));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371546891));
		parameter3.SetValue(third);
		list.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371555533));
		parameter4.SetValue(formatter.FormatDate(from));
		list.Add(parameter4);
		QueryParameter parameter5 = new QueryParameter();
		parameter5.SetName(StringTable.Get(-371555533));
		parameter5.SetValue(formatter.FormatDate(to));
		list.Add(parameter5);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			text = formatter.FormatValue(myQuery.FieldGetDouble(StringTable.Get(-371567313)), 0);
		}
		myQuery.FreeQuery();
		return text;
	}

	/// <summary>
	/// Reads one numeric column from the OpenByRateCode query inside the caller's transaction,
	/// returning 0.0 when no row is found. Unlike OpenByRateCode, it frees the query itself.
	/// </summary>
	public double GetAmountTotal(string code, QueryOptions transaction)
	{
		double result = 0.0;
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371572115);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371572162));
		parameter.SetValue(code);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(text, list, true, transaction);
		if (myQuery.Status)
		{
			result = myQuery.FieldGetDouble(StringTable.Get(-371588604));
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Third variant of the key-plus-date-range query, sharing OpenByNameAndDates' key name and
	/// date order.
	/// </summary>
	public Shared.MyQuery OpenByNameAndDatesB(string key, System.DateTime from, System.DateTime to)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371567343);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371525725));
		parameter.SetValue(key);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371555533));
		parameter2.SetValue(formatter.FormatDate(from));
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371555533));
		parameter3.SetValue(formatter.FormatDate(to));
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// field serves twice: formatted into the query text, and as the name value is bound under.
	/// Parameters go in the order key, value, from, to. The result column is formatted with zero
	/// decimals, and an empty string comes back when no row is found.
	/// </summary>
	public string SumAmountBetween(string key, string value, string field, System.DateTime from, System.DateTime to)
	{
		string text = string.Empty;
		Shared.MyConnect myConnect = connection;
		string qry = string.Format(StringTable.Get(-371566722), field);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371525725));
		parameter.SetValue(key);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(field);
		parameter2.SetValue(value);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371555533));
		parameter3.SetValue(formatter.FormatDate(from));
		list.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371555533));
		parameter4.SetValue(formatter.FormatDate(to));
		list.Add(parameter4);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			text = formatter.FormatValue(myQuery.FieldGetDouble(StringTable.Get(-371567313)), 0);
		}
		myQuery.FreeQuery();
		return text;
	}

	/// <summary>
	/// Two-parameter lookup whose first name is shared with OpenByFourNames.
	/// </summary>
	public Shared.MyQuery OpenByTypeAndValue(string first, string second)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371566925);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371533578));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371570669));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Three-parameter lookup whose first name is shared with OpenByNamePair.
	/// </summary>
	public Shared.MyQuery OpenByTripleValues(string first, string second, string third)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371567074);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371548998));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371551618));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371551604));
		parameter3.SetValue(third);
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Binds one parameter under the name that OpenByNameCode, ExistsByKey and JoinFieldValues bind
	/// first.
	/// </summary>
	public Shared.MyQuery OpenByTypeOnly(string type)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371568272);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555396));
		parameter.SetValue(type);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Lookup by code and label. The code name is also used by OpenByCodeOnly,
	/// OpenByConditionalFilter and OpenByNameAndLabel.
	/// </summary>
	public Shared.MyQuery OpenByCodeAndLabel(string code, string label)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371568336);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371527089));
		parameter.SetValue(code);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371525667));
		parameter2.SetValue(label);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Three-parameter lookup that joins the caller's transaction. Its first name is the field
	/// ExecuteAllFieldUpdates maps for one table.
	/// </summary>
	public Shared.MyQuery OpenWithTransactionTriple(string first, string second, string third, QueryOptions transaction)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371568400);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371543716));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371543730));
		parameter2.SetValue(second);
		list.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371568479));
		parameter3.SetValue(third);
		list.Add(parameter3);
		return myConnect.AddQuery(text, list, true, transaction);
	}

	/// <summary>
	/// Two-parameter lookup in the caller's transaction. Its first name is also a field mapped in
	/// ExecuteAllFieldUpdates.
	/// </summary>
	public Shared.MyQuery OpenWithTransactionPair(string first, string second, QueryOptions transaction)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371568493);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371568558));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371568572));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true, transaction);
	}

	/// <summary>
	/// Single-code lookup returned open.
	/// </summary>
	public Shared.MyQuery OpenByCodeOnly(string code)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371568586);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371527089));
		parameter.SetValue(code);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Both parameters share one name, so first and second are told apart only by their order in
	/// the list.
	/// </summary>
	public Shared.MyQuery OpenWithTransactionPairB(string first, string second, QueryOptions transaction)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371567625);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371542214));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371542214));
		parameter2.SetValue(second);
		list.Add(parameter2);
		return myConnect.AddQuery(text, list, true, transaction);
	}

	/// <summary>
	/// Same parameter name as OpenByReference, on a different query.
	/// </summary>
	public Shared.MyQuery OpenByIdentifier(string identifier)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371567690);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371572101));
		parameter.SetValue(identifier);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true);
	}

	/// <summary>
	/// Parameterless query over all rows, returned open for the caller to free.
	/// </summary>
	public Shared.MyQuery OpenAllRecords()
	{
		return connection.AddQuery(StringTable.Get(-371567802), new System.Collections.Generic.List<QueryParameter>(), true);
	}

	/// <summary>
	/// Builds twelve items for i = 1 to 12. Item is formatter.PadNumber(i, 2) and Desc is
	/// formatter.FormatValue(i). A new list is made on each call.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildMonthList()
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		for (int i = 1; i <= 12; i++)
		{
			list.Add(new ListItem
			{
				Item = formatter.PadNumber(i, 2),
				Desc = formatter.FormatValue(i)
			});
		}
		return list;
	}

	/// <summary>
	/// Fixed two-entry list. Each Item is a constant code and each Desc the localizer's translation
	/// of a constant text, so labels follow the localizer while codes stay fixed. The builders
	/// below follow the same pattern and return a new list on each call, which callers may change
	/// freely.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemList()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371567832),
				Desc = localizer.Translate(StringTable.Get(-371567842))
			},
			new ListItem
			{
				Item = StringTable.Get(-371548732),
				Desc = localizer.Translate(StringTable.Get(-371567861))
			}
		};
	}

	/// <summary>
	/// Three fixed entries. These three codes recur in many of the builders below with different
	/// labels, so the same code reads differently depending on the list used.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemList()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371567900))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371567917))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371567922))
			}
		};
	}

	/// <summary>
	/// First two codes of BuildThreeItemList with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListB()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371567939))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371567959))
			}
		};
	}

	/// <summary>
	/// Same three codes as BuildThreeItemList, with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListB()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371567995))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371568016))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371568017))
			}
		};
	}

	/// <summary>
	/// Same three codes again, with a third set of labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListC()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371568038))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371568074))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371568094))
			}
		};
	}

	/// <summary>
	/// First two common codes with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListC()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371568098))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371568113))
			}
		};
	}

	/// <summary>
	/// Same three common codes with their own labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListD()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371560964))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371560984))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371561020))
			}
		};
	}

	/// <summary>
	/// Same three common codes. BuildTwoItemListE reuses two of its labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListE()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371523633))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371523630))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371523591))
			}
		};
	}

	/// <summary>
	/// Two entries. The first entry, code and label together, is the whole of BuildOneItemList, and
	/// both codes also open BuildOptionalList.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListD()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371540775),
				Desc = localizer.Translate(StringTable.Get(-371525837))
			},
			new ListItem
			{
				Item = StringTable.Get(-371546903),
				Desc = localizer.Translate(StringTable.Get(-371525846))
			}
		};
	}

	/// <summary>
	/// Takes the first and third labels of BuildThreeItemListE but pairs them with the first two
	/// codes. The label that sits under the third code there sits under the second code here.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListE()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371523633))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371523591))
			}
		};
	}

	/// <summary>
	/// Single entry identical to the first entry of BuildTwoItemListD.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildOneItemList()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371540775),
				Desc = localizer.Translate(StringTable.Get(-371525837))
			}
		};
	}

	/// <summary>
	/// First two common codes with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListF()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371561040))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371561055))
			}
		};
	}

	/// <summary>
	/// Shifted codes: it starts with the second and third common codes and adds a fourth code that
	/// BuildFourItemList also ends with.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListF()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371561058))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371561076))
			},
			new ListItem
			{
				Item = StringTable.Get(-371540447),
				Desc = localizer.Translate(StringTable.Get(-371561094))
			}
		};
	}

	/// <summary>
	/// Five fixed entries with codes of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildFiveItemList()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371537097),
				Desc = localizer.Translate(StringTable.Get(-371537094))
			},
			new ListItem
			{
				Item = StringTable.Get(-371537109),
				Desc = localizer.Translate(StringTable.Get(-371537126))
			},
			new ListItem
			{
				Item = StringTable.Get(-371537141),
				Desc = localizer.Translate(StringTable.Get(-371537154))
			},
			new ListItem
			{
				Item = StringTable.Get(-371537169),
				Desc = localizer.Translate(StringTable.Get(-371537199))
			},
			new ListItem
			{
				Item = StringTable.Get(-371561112),
				Desc = localizer.Translate(StringTable.Get(-371537202))
			}
		};
	}

	/// <summary>
	/// Starts with an entry whose Item and Desc are both empty, followed by the two codes of
	/// BuildTwoItemListG with other labels, so the list offers a blank choice first.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListG()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = string.Empty,
				Desc = string.Empty
			},
			new ListItem
			{
				Item = StringTable.Get(-371548163),
				Desc = localizer.Translate(StringTable.Get(-371561124))
			},
			new ListItem
			{
				Item = StringTable.Get(-371549568),
				Desc = localizer.Translate(StringTable.Get(-371561139))
			}
		};
	}

	/// <summary>
	/// Two fixed entries. The second code is shared with BuildTwoItemListK.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListG()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371548163),
				Desc = localizer.Translate(StringTable.Get(-371561158))
			},
			new ListItem
			{
				Item = StringTable.Get(-371549568),
				Desc = localizer.Translate(StringTable.Get(-371561169))
			}
		};
	}

	/// <summary>
	/// First two common codes with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListH()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371561200))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371561213))
			}
		};
	}

	/// <summary>
	/// Two fixed entries with codes of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListI()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371561230),
				Desc = localizer.Translate(StringTable.Get(-371561243))
			},
			new ListItem
			{
				Item = StringTable.Get(-371561276),
				Desc = localizer.Translate(StringTable.Get(-371561290))
			}
		};
	}

	/// <summary>
	/// Builds a grouped catalog: an empty first entry, then entries whose Item codes repeat in
	/// runs. The Tag set through SetTag tells entries of one run apart. The second and the last
	/// entries have empty tags. For example, the six entries after the first two share one Item
	/// code and differ only in Tag and label.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildCatalogList()
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		ListItem item = new ListItem { Item = string.Empty };
		item.SetTag(string.Empty);
		item.Desc = string.Empty;
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537998) };
		item.SetTag(string.Empty);
		item.Desc = localizer.Translate(StringTable.Get(-371538022));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561304));
		item.Desc = localizer.Translate(StringTable.Get(-371561314));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561329));
		item.Desc = localizer.Translate(StringTable.Get(-371561355));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561374));
		item.Desc = localizer.Translate(StringTable.Get(-371561386));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561401));
		item.Desc = localizer.Translate(StringTable.Get(-371561397));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561416));
		item.Desc = localizer.Translate(StringTable.Get(-371561426));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537933) };
		item.SetTag(StringTable.Get(-371561441));
		item.Desc = localizer.Translate(StringTable.Get(-371561467));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537978) };
		item.SetTag(StringTable.Get(-371560462));
		item.Desc = localizer.Translate(StringTable.Get(-371560456));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537978) };
		item.SetTag(StringTable.Get(-371560471));
		item.Desc = localizer.Translate(StringTable.Get(-371560485));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537978) };
		item.SetTag(StringTable.Get(-371560504));
		item.Desc = localizer.Translate(StringTable.Get(-371560515));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537978) };
		item.SetTag(StringTable.Get(-371560534));
		item.Desc = localizer.Translate(StringTable.Get(-371560560));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371537978) };
		item.SetTag(StringTable.Get(-371560575));
		item.Desc = localizer.Translate(StringTable.Get(-371560586));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538037) };
		item.SetTag(StringTable.Get(-371538065));
		item.Desc = localizer.Translate(StringTable.Get(-371538085));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538037) };
		item.SetTag(StringTable.Get(-371538104));
		item.Desc = localizer.Translate(StringTable.Get(-371538138));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538037) };
		item.SetTag(StringTable.Get(-371538153));
		item.Desc = localizer.Translate(StringTable.Get(-371538151));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538037) };
		item.SetTag(StringTable.Get(-371538186));
		item.Desc = localizer.Translate(StringTable.Get(-371538183));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538218) };
		item.SetTag(StringTable.Get(-371538226));
		item.Desc = localizer.Translate(StringTable.Get(-371538245));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538218) };
		item.SetTag(StringTable.Get(-371538264));
		item.Desc = localizer.Translate(StringTable.Get(-371538304));
		list.Add(item);
		item = new ListItem { Item = StringTable.Get(-371538319) };
		item.SetTag(string.Empty);
		item.Desc = localizer.Translate(StringTable.Get(-371538321));
		list.Add(item);
		return list;
	}

	/// <summary>
	/// Reads one number in the caller's transaction and returns it plus one, padded by
	/// formatter.PadNumber to width 4. With no row it returns PadNumber(1, 4). Nothing is written
	/// back here. Example: a stored 41 gives PadNumber(42, 4).
	/// </summary>
	public string NextSequenceCode4(QueryOptions transaction)
	{
		Shared.MyQuery myQuery = connection.AddQuery(StringTable.Get(-371560601), new System.Collections.Generic.List<QueryParameter>(), true, transaction);
		string result;
		if (myQuery.Status)
		{
			// The double is cast to int before adding one, so any fraction is dropped.
			result = formatter.PadNumber((int)myQuery.FieldGetDouble(StringTable.Get(-371572575)) + 1, 4);
		}
		else
		{
			result = formatter.PadNumber(1, 4);
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Generalizes NextSequenceCode4 to any table, field and width. A stored 41 with length 5 gives
	/// PadNumber(42, 5), and no row gives PadNumber(1, length). Nothing is written back.
	/// </summary>
	public string NextSequenceCodeFormatted(string table, string field, int length, QueryOptions transaction)
	{
		// field and table are formatted into the query text, field first; no parameters are bound.
		Shared.MyQuery myQuery = connection.AddQuery(string.Format(StringTable.Get(-371560650), field, table), new System.Collections.Generic.List<QueryParameter>(), true, transaction);
		string result;
		if (myQuery.Status)
		{
			result = formatter.PadNumber((int)myQuery.FieldGetDouble(StringTable.Get(-371572575)) + 1, length);
		}
		else
		{
			result = formatter.PadNumber(1, length);
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// A blank first entry followed by eleven fixed coded entries. The first code is shared with
	/// the common builders and the second with BuildTwoItemListM.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildMonthListWithBlank()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = string.Empty,
				Desc = string.Empty
			},
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371560676))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560691),
				Desc = localizer.Translate(StringTable.Get(-371560715))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560734),
				Desc = localizer.Translate(StringTable.Get(-371560725))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560744),
				Desc = localizer.Translate(StringTable.Get(-371560767))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560770),
				Desc = localizer.Translate(StringTable.Get(-371560793))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560812),
				Desc = localizer.Translate(StringTable.Get(-371560803))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560822),
				Desc = localizer.Translate(StringTable.Get(-371560845))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560864),
				Desc = localizer.Translate(StringTable.Get(-371560856))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560871),
				Desc = localizer.Translate(StringTable.Get(-371560882))
			},
			new ListItem
			{
				Item = StringTable.Get(-371560897),
				Desc = localizer.Translate(StringTable.Get(-371560923))
			}
		};
	}

	/// <summary>
	/// Four entries: the three common codes plus the extra code BuildThreeItemListF also uses.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildFourItemList()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371560942))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371560954))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371560950))
			},
			new ListItem
			{
				Item = StringTable.Get(-371540447),
				Desc = localizer.Translate(StringTable.Get(-371561986))
			}
		};
	}

	/// <summary>
	/// Two fixed entries with codes of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListJ()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371539228),
				Desc = localizer.Translate(StringTable.Get(-371562014))
			},
			new ListItem
			{
				Item = StringTable.Get(-371532449),
				Desc = localizer.Translate(StringTable.Get(-371562029))
			}
		};
	}

	/// <summary>
	/// Two fixed entries, plus a third only when includeExtra is true. The codes are those of
	/// BuildTwoItemListD, with labels of their own.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildOptionalList(bool includeExtra)
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371540775),
				Desc = localizer.Translate(StringTable.Get(-371562048))
			},
			new ListItem
			{
				Item = StringTable.Get(-371546903),
				Desc = localizer.Translate(StringTable.Get(-371562063))
			}
		};
		if (includeExtra)
		{
			list.Add(new ListItem
			{
				Item = StringTable.Get(-371562066),
				Desc = localizer.Translate(StringTable.Get(-371562089))
			});
		}
		return list;
	}

	/// <summary>
	/// Same three common codes with their own labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListH()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371562108))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371562103))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371562118))
			}
		};
	}

	/// <summary>
	/// Same three common codes with their own labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListI()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371562129))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371562160))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371562171))
			}
		};
	}

	/// <summary>
	/// Two fixed entries; the second code is shared with BuildTwoItemListG.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListK()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371581000),
				Desc = localizer.Translate(StringTable.Get(-371562186))
			},
			new ListItem
			{
				Item = StringTable.Get(-371549568),
				Desc = localizer.Translate(StringTable.Get(-371562201))
			}
		};
	}

	/// <summary>
	/// Its first code is the text CheckFieldEquals compares against. Its second is the fixed string
	/// WriteLogEntry stores in its last field and CopyRecordFields matches as the numeric label.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListL()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371548322),
				Desc = localizer.Translate(StringTable.Get(-371562220))
			},
			new ListItem
			{
				Item = StringTable.Get(-371548330),
				Desc = localizer.Translate(StringTable.Get(-371562235))
			}
		};
	}

	/// <summary>
	/// Three fixed entries; the second code is shared with BuildTwoItemListL.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListJ()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371562254),
				Desc = localizer.Translate(StringTable.Get(-371562246))
			},
			new ListItem
			{
				Item = StringTable.Get(-371548330),
				Desc = localizer.Translate(StringTable.Get(-371562262))
			},
			new ListItem
			{
				Item = StringTable.Get(-371588832),
				Desc = localizer.Translate(StringTable.Get(-371562278))
			}
		};
	}

	/// <summary>
	/// Desc is the code itself, untranslated, so these two entries read the same whatever the
	/// localizer's language.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildTwoItemListM()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371560691),
				Desc = StringTable.Get(-371560691)
			},
			new ListItem
			{
				Item = StringTable.Get(-371562294),
				Desc = StringTable.Get(-371562294)
			}
		};
	}

	/// <summary>
	/// Same three common codes with their own labels.
	/// </summary>
	public System.Collections.Generic.List<ListItem> BuildThreeItemListK()
	{
		return new System.Collections.Generic.List<ListItem>
		{
			new ListItem
			{
				Item = StringTable.Get(-371550229),
				Desc = localizer.Translate(StringTable.Get(-371562320))
			},
			new ListItem
			{
				Item = StringTable.Get(-371551224),
				Desc = localizer.Translate(StringTable.Get(-371562321))
			},
			new ListItem
			{
				Item = StringTable.Get(-371550237),
				Desc = localizer.Translate(StringTable.Get(-371562342))
			}
		};
	}

	/// <summary>
	/// Reads every row of a parameterless query into Item/Desc pairs, in query order, with no blank
	/// entry and no filtering.
	/// </summary>
	public System.Collections.Generic.List<ListItem> LoadItemsFromQuery()
	{
		Shared.MyQuery myQuery = connection.AddQuery(StringTable.Get(-371562359), new System.Collections.Generic.List<QueryParameter>(), true);
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		while (myQuery.Status)
		{
			list.Add(new ListItem
			{
				Item = myQuery.FieldGet(StringTable.Get(-371562403)),
				Desc = myQuery.FieldGet(StringTable.Get(-371562417))
			});
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return list;
	}

	/// <summary>
	/// Reads one column for one key from a table named by the caller. With keyValue null no query
	/// runs, and an empty string comes back, as it also does when no row matches. source, keyField
	/// and field are spliced into the query text between fixed fragments. keyValue is bound under
	/// keyField's name, and the column read back is field.
	/// </summary>
	public string BuildSelectedFieldValue(string source, string keyField, string keyValue, string field, QueryOptions transaction)
	{
		string text = string.Empty;
		if (keyValue != null)
		{
			System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(keyField);
			parameter.SetValue(keyValue);
			list.Add(parameter);
			// The joined text goes through string.Format with no arguments. A lone brace in any
			// spliced name therefore makes it throw FormatException, and doubled braces come out
			// single.
			string text2 = string.Format(StringTable.Get(-371562447) + field + StringTable.Get(-371562464) + source + StringTable.Get(-371562478) + keyField + StringTable.Get(-371562491));
			Shared.MyQuery myQuery;
			// Two AddQuery overloads are used: one without a transaction, and one taking the
			// transaction as its first argument.
			if (transaction == null)
			{
				myQuery = connection.AddQuery(text2, list, true);
			}
			else
			{
				myQuery = connection.AddQuery(transaction, text2, list, true);
			}
			if (myQuery.Status)
			{
				text = myQuery.FieldGet(field);
			}
			myQuery.FreeQuery();
		}
		return text;
	}

	/// <summary>
	/// Builds a list query from a format that takes the table. filterPrefix and filter are appended
	/// when filter is not empty, and the formatted order clause when order is not empty. The
	/// caller's parameters bind any placeholders in filter. Each row gives Item from fields[0] and
	/// Desc from fields[1], so fields needs at least two entries.
	/// </summary>
	public System.Collections.Generic.List<ListItem> LoadFilteredItems(string table, string order, string filter, System.Collections.Generic.List<QueryParameter> parameters, string[] fields, bool addBlank)
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		string format = StringTable.Get(-371562485);
		string orderFormat = StringTable.Get(-371561501);
		string filterPrefix = StringTable.Get(-371561507);
		string text = string.Format(format, table);
		// The comparison is with string.Empty, so a null filter counts as present: the prefix is
		// appended and the null adds nothing after it. A null order likewise gets its clause
		// formatted in with empty text.
		if (filter != string.Empty)
		{
			text += filterPrefix;
			text += filter;
		}
		if (order != string.Empty)
		{
			text += string.Format(orderFormat, order);
		}
		// The blank entry is added before the query runs, so it precedes all rows; its Desc is a
		// fixed text.
		if (addBlank)
		{
			list.Add(new ListItem
			{
				Item = string.Empty,
				Desc = StringTable.Get(-371561521)
			});
		}
		Shared.MyQuery myQuery = connection.AddQuery(text, parameters, true);
		while (myQuery.Status)
		{
			list.Add(new ListItem
			{
				Item = myQuery.FieldGet(fields[0]),
				Desc = myQuery.FieldGet(fields[1])
			});
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return list;
	}

	/// <summary>
	/// Same query building as LoadFilteredItems. Here the blank entry is always added with the
	/// caller's text, and no parameters are passed, so filter must carry its values literally.
	/// </summary>
	public System.Collections.Generic.List<ListItem> LoadFilteredItemsAlt(string table, string order, string filter, string[] fields, string blankText)
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		string format = StringTable.Get(-371562485);
		string orderFormat = StringTable.Get(-371561501);
		string filterPrefix = StringTable.Get(-371561507);
		string text = string.Format(format, table);
		if (filter != string.Empty)
		{
			text += filterPrefix;
			text += filter;
		}
		if (order != string.Empty)
		{
			text += string.Format(orderFormat, order);
		}
		list.Add(new ListItem
		{
			Item = string.Empty,
			Desc = blankText
		});
		Shared.MyQuery myQuery = connection.AddQuery(text, new System.Collections.Generic.List<QueryParameter>(), true);
		while (myQuery.Status)
		{
			list.Add(new ListItem
			{
				Item = myQuery.FieldGet(fields[0]),
				Desc = myQuery.FieldGet(fields[1])
			});
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return list;
	}

	/// <summary>
	/// Lists the immediate subdirectories of path. Item is the full path as enumerated and Desc the
	/// part after its last DirectorySeparatorChar. Any exception, such as a missing directory or
	/// denied access, yields an empty list, never a partial one, because result is replaced in the
	/// catch.
	/// </summary>
	public System.Collections.Generic.List<ListItem> ListSubdirectories(string path)
	{
		System.Collections.Generic.List<ListItem> result;
		try
		{
			// The enumeration is copied into a List inside the try, so errors raised while
			// enumerating are caught too.
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(System.IO.Directory.EnumerateDirectories(path));
			result = new System.Collections.Generic.List<ListItem>();
			foreach (string current in list)
			{
				// Example: with a backslash as separator, base\sub gives sub. A name with no
				// separator gives LastIndexOf -1, so Substring starts at 0 and returns the whole
				// string.
				string text = current.Substring(current.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
				result.Add(new ListItem
				{
					Item = current,
					Desc = text
				});
			}
		}
		catch
		{
			result = new System.Collections.Generic.List<ListItem>();
		}
		return result;
	}

	/// <summary>
	/// Returns every row as an Item/Desc pair and fills indexes so that indexes[i] is the list
	/// position of the row whose id equals codes[i]. indexes must be at least as long as codes.
	/// Entries whose code never matches keep their earlier value.
	/// </summary>
	public System.Collections.Generic.List<ListItem> MatchIndexes(string[] codes, int[] indexes)
	{
		System.Collections.Generic.List<ListItem> list = new System.Collections.Generic.List<ListItem>();
		int start = 0;
		int position = 0;
		Shared.MyQuery myQuery = connection.AddQuery(StringTable.Get(-371561552), new System.Collections.Generic.List<QueryParameter>(), true);
		while (myQuery.Status)
		{
			int id;
			// A non-numeric id parses to 0, and so does a non-numeric code, so two such values
			// match each other.
			int.TryParse(myQuery.FieldGet(StringTable.Get(-371561666)), out id);
			list.Add(new ListItem
			{
				Item = id.ToString(),
				Desc = myQuery.FieldGet(StringTable.Get(-371561695))
			});
			// The scan starts at start, which grows by one per match, so codes are expected in the
			// same order as the rows. Trace: codes {"5","9"} with rows of ids 3, 5, 9. Id 3
			// matches nothing. Id 5 matches i = 0, setting indexes[0] = 1 and start = 1. Id 9
			// matches i = 1, setting indexes[1] = 2.
			for (int i = start; i < codes.Length; i++)
			{
				int code;
				int.TryParse(codes[i], out code);
				if (id == code)
				{
					indexes[i] = position;
					start++;
					break;
				}
			}
			// position counts rows and equals the index of the item just added, since exactly one
			// item is added per row.
			position++;
			myQuery.Skip();
		}
		myQuery.FreeQuery();
		return list;
	}

	/// <summary>
	/// Runs one statement per table/field mapping, eighteen in all, each binding value under the
	/// mapping's field name inside the caller's transaction. It stops at the first negative result
	/// and returns it; otherwise it returns the last Execute result. Nothing is committed or rolled
	/// back here, so the caller must end the transaction according to the returned number.
	/// </summary>
	public int ExecuteAllFieldUpdates(QueryOptions transaction, string value)
	{
		System.Collections.Generic.List<FieldMapping> list = new System.Collections.Generic.List<FieldMapping>();
		FieldMapping mapping = new FieldMapping();
		mapping.Table = StringTable.Get(-371555577);
		mapping.Field(StringTable.Get(-371555574));
		list.Add(mapping);
		FieldMapping mapping2 = new FieldMapping();
		mapping2.Table = StringTable.Get(-371561712);
		mapping2.Field(StringTable.Get(-371555396));
		list.Add(mapping2);
		FieldMapping mapping3 = new FieldMapping();
		mapping3.Table = StringTable.Get(-371561721);
		mapping3.Field(StringTable.Get(-371565473));
		list.Add(mapping3);
		FieldMapping mapping4 = new FieldMapping();
		mapping4.Table = StringTable.Get(-371561718);
		mapping4.Field(StringTable.Get(-371523698));
		list.Add(mapping4);
		FieldMapping mapping5 = new FieldMapping();
		mapping5.Table = StringTable.Get(-371564631);
		mapping5.Field(StringTable.Get(-371525725));
		list.Add(mapping5);
		FieldMapping mapping6 = new FieldMapping();
		mapping6.Table = StringTable.Get(-371561743);
		mapping6.Field(StringTable.Get(-371547371));
		list.Add(mapping6);
		FieldMapping mapping7 = new FieldMapping();
		mapping7.Table = StringTable.Get(-371561756);
		mapping7.Field(StringTable.Get(-371540732));
		list.Add(mapping7);
		FieldMapping mapping8 = new FieldMapping();
		mapping8.Table = StringTable.Get(-371561749);
		mapping8.Field(StringTable.Get(-371561762));
		list.Add(mapping8);
		FieldMapping mapping9 = new FieldMapping();
		mapping9.Table = StringTable.Get(-371561792);
		mapping9.Field(StringTable.Get(-371568558));
		list.Add(mapping9);
		FieldMapping mapping10 = new FieldMapping();
		mapping10.Table = StringTable.Get(-371564895);
		mapping10.Field(StringTable.Get(-371588322));
		list.Add(mapping10);
		FieldMapping mapping11 = new FieldMapping();
		mapping11.Table = StringTable.Get(-371561801);
		mapping11.Field(StringTable.Get(-371571837));
		list.Add(mapping11);
		FieldMapping mapping12 = new FieldMapping();
		mapping12.Table = StringTable.Get(-371564787);
		mapping12.Field(StringTable.Get(-371542214));
		list.Add(mapping12);
		FieldMapping mapping13 = new FieldMapping();
		mapping13.Table = StringTable.Get(-371561798);
		mapping13.Field(StringTable.Get(-371543716));
		list.Add(mapping13);
		FieldMapping mapping14 = new FieldMapping();
		mapping14.Table = StringTable.Get(-371561823);
		mapping14.Field(StringTable.Get(-371571616));
		list.Add(mapping14);
		FieldMapping mapping15 = new FieldMapping();
		mapping15.Table = StringTable.Get(-371564816);
		mapping15.Field(StringTable.Get(-371532421));
		list.Add(mapping15);
		FieldMapping mapping16 = new FieldMapping();
		mapping16.Table = StringTable.Get(-371564908);
		mapping16.Field(StringTable.Get(-371533578));
		list.Add(mapping16);
		FieldMapping mapping17 = new FieldMapping();
		mapping17.Table = StringTable.Get(-371564714);
		mapping17.Field(StringTable.Get(-371524298));
		list.Add(mapping17);
		FieldMapping mapping18 = new FieldMapping();
		mapping18.Table = StringTable.Get(-371561836);
		mapping18.Field(StringTable.Get(-371561829));
		list.Add(mapping18);
		int num = -1;
		foreach (FieldMapping current in list)
		{
			Shared.MyConnect myConnect = connection;
			// Table and field are formatted into one shared statement text; only value is a
			// parameter.
			string qry = string.Format(StringTable.Get(-371561843), current.Table, current.Field());
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(current.Field());
			parameter.SetValue(value);
			list2.Add(parameter);
			num = myConnect.Execute(qry, list2, transaction);
			if (num < 0)
			{
				break;
			}
		}
		return num;
	}

	/// <summary>
	/// Loads one record for key into a new UserRecord. With no row, the record comes back as
	/// constructed, with no setter called. SetKey is called twice: once with a text column, and
	/// once with a bool column through its bool overload.
	/// </summary>
	public UserRecord LoadRecordDetails(QueryOptions transaction, string key)
	{
		UserRecord record = new UserRecord();
		string text = StringTable.Get(-371561897);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371561946));
		parameter.SetValue(key);
		list.Add(parameter);
		// The AddQuery overload is chosen by whether a transaction was passed.
		Shared.MyQuery myQuery = (transaction == null) ? connection.AddQuery(text, list, true) : connection.AddQuery(transaction, text, list, true);
		if (myQuery.Status)
		{
			record.SetKey(myQuery.FieldGet(StringTable.Get(-371561946)));
			record.SetName(myQuery.FieldGet(StringTable.Get(-371561943)));
			record.SetCode(myQuery.FieldGet(StringTable.Get(-371561960)));
			record.SetGroup(myQuery.FieldGet(StringTable.Get(-371561973)));
			record.SetLevel(myQuery.FieldGet(StringTable.Get(-371563014)));
			record.SetEmail(myQuery.FieldGet(StringTable.Get(-371563027)));
			record.SetPhone(myQuery.FieldGet(StringTable.Get(-371563044)));
			record.SetLanguage(myQuery.FieldGet(StringTable.Get(-371563057)));
			record.SetNote(myQuery.FieldGet(StringTable.Get(-371563074)));
			record.SetKey(myQuery.FieldGetBool(StringTable.Get(-371563103)));
			record.SetTheme(myQuery.FieldGet(StringTable.Get(-371563120)));
			record.SetPrinter(myQuery.FieldGet(StringTable.Get(-371563133)));
			record.SetFolder(myQuery.FieldGet(StringTable.Get(-371563150)));
			record.SetFormat(myQuery.FieldGet(StringTable.Get(-371563163)));
		}
		myQuery.FreeQuery();
		return record;
	}

	/// <summary>
	/// Returns the trimmed current value stored for key. When newValue is not null, it also
	/// executes a statement binding newValue and then key, inside the caller's transaction. The
	/// returned text is the value from before that write, and the Execute result is not checked. If
	/// the global connection is null, it returns an empty string without querying.
	/// </summary>
	public string ReadFieldAndUpdate(QueryOptions transaction, string key, string newValue)
	{
		string result = string.Empty;
		Shared.MyConnect myConnect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		if (myConnect != null)
		{
			System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
			// string.Format with no arguments passes the text through, turning doubled braces into
			// single ones.
			string qry = string.Format(StringTable.Get(-371563180));
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371563225));
			parameter.SetValue(key);
			list.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(transaction, qry, list, true);
			if (myQuery.Status)
			{
				// The list is cleared so the write below starts with only its own parameters.
				list.Clear();
				result = myQuery.FieldGet(StringTable.Get(-371563242)).Trim();
				if (newValue != null)
				{
					QueryParameter parameter2 = new QueryParameter();
					parameter2.SetName(StringTable.Get(-371563242));
					parameter2.SetValue(newValue);
					list.Add(parameter2);
					QueryParameter parameter3 = new QueryParameter();
					parameter3.SetName(StringTable.Get(-371563225));
					parameter3.SetValue(key);
					list.Add(parameter3);
					myConnect.Execute(StringTable.Get(-371563239), list, transaction);
				}
			}
			else
			{
				result = string.Empty;
			}
			myQuery.FreeQuery();
		}
		return result;
	}

	/// <summary>
	/// Keyed store shared with ReadFieldAndUpdate and ReadFirstField. When the row exists, it
	/// returns the trimmed stored value and, only if value is not null, updates it in a transaction
	/// of its own, together with label and extra when those are not null. When the row is missing,
	/// it inserts key, label, value and extra, nulls included, commits, and returns an empty
	/// string. BuildNextCode calls it with only a key to read a prefix.
	/// </summary>
	public string SaveRecordFields(string key, string label, string value, string extra)
	{
		string text = string.Empty;
		Shared.MyConnect myConnect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		if (myConnect != null)
		{
			System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
			string qry = string.Format(StringTable.Get(-371563180));
			// text2 starts as a fixed statement head. Each non-null field below appends its own
			// fragment and adds its parameter, so fragments and parameters stay in the same order.
			string text2 = StringTable.Get(-371563300);
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371563225));
			parameter.SetValue(key);
			list.Add(parameter);
			Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
			if (myQuery.Status)
			{
				list.Clear();
				text = myQuery.FieldGet(StringTable.Get(-371563242)).Trim();
				if (label != null)
				{
					QueryParameter parameter2 = new QueryParameter();
					parameter2.SetName(StringTable.Get(-371563340));
					parameter2.SetValue(label);
					list.Add(parameter2);
					text2 += StringTable.Get(-371563353);
				}
				if (value != null)
				{
					QueryParameter parameter3 = new QueryParameter();
					parameter3.SetName(StringTable.Get(-371563242));
					parameter3.SetValue(value);
					list.Add(parameter3);
					text2 += StringTable.Get(-371563375);
				}
				if (extra != null)
				{
					QueryParameter parameter4 = new QueryParameter();
					parameter4.SetName(StringTable.Get(-371563381));
					parameter4.SetValue(extra);
					list.Add(parameter4);
					text2 += StringTable.Get(-371563398);
				}
				// Only a non-null value triggers the write; label or extra given without value are
				// collected but not written.
				if (value != null)
				{
					// Drops the last character of the last fragment appended, then adds the
					// closing fragment, with the key parameter bound last.
					text2 = text2.Substring(0, text2.Length - 1);
					text2 += StringTable.Get(-371563436);
					QueryParameter parameter5 = new QueryParameter();
					parameter5.SetName(StringTable.Get(-371563225));
					parameter5.SetValue(key);
					list.Add(parameter5);
					// This transaction is always owned here; Commit or Rollback follows the
					// connection's Status after Execute.
					QueryOptions transaction = myConnect.BeginTransaction();
					myQuery.Execute(text2, list, transaction);
					if (myConnect.Status)
					{
						myConnect.Commit(transaction);
					}
					else
					{
						myConnect.Rollback(transaction);
					}
				}
			}
			else
			{
				// The insert uses a transaction of its own, which is committed whatever Insert
				// returns.
				QueryOptions insertTransaction = myConnect.BeginTransaction();
				myQuery.ClearFieldsInfo();
				myQuery.FieldPut(StringTable.Get(-371563225), key);
				myQuery.FieldPut(StringTable.Get(-371563340), label);
				myQuery.FieldPut(StringTable.Get(-371563242), value);
				myQuery.FieldPut(StringTable.Get(-371563381), extra);
				myQuery.Insert(StringTable.Get(-371563448), insertTransaction);
				myConnect.Commit(insertTransaction);
				text = string.Empty;
			}
			myQuery.FreeQuery();
		}
		return text;
	}

	/// <summary>
	/// Read-only form of the same keyed lookup, run on a connection the caller supplies; returns
	/// the trimmed value or an empty string.
	/// </summary>
	public string ReadFirstField(Shared.MyConnect myConnect, string key)
	{
		string result;
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		string qry = string.Format(StringTable.Get(-371563180));
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371563225));
		parameter.SetValue(key);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			list.Clear();
			result = myQuery.FieldGet(StringTable.Get(-371563242)).Trim();
		}
		else
		{
			result = string.Empty;
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Keyed on first and second. With a row, it returns the trimmed stored value and, when value
	/// is not empty, updates that column. With no row, it inserts first, second and value, but only
	/// when second and value are both non-empty. The returned string is always the value found
	/// before any write, empty when the row was missing. value must not be null, and neither may
	/// second on the insert check, since their Length is read.
	/// </summary>
	public string SaveFieldPair(string first, string second, string value, QueryOptions transaction)
	{
		string result = string.Empty;
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371563460);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371562503));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371562519));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true, transaction);
		if (myQuery.Status)
		{
			result = myQuery.FieldGet(StringTable.Get(-371562535)).Trim();
			if (value.Length > 0)
			{
				// Same ownership rule as WriteLogEntry: only a transaction begun here is committed
				// or rolled back.
				QueryOptions activeTransaction = (transaction != null) ? transaction : connection.BeginTransaction();
				myQuery.ClearFieldsInfo();
				myQuery.FieldPut(StringTable.Get(-371562535), value);
				string qry2 = StringTable.Get(-371562551);
				string text = StringTable.Get(-371562566);
				System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
				QueryParameter parameter3 = new QueryParameter();
				parameter3.SetName(StringTable.Get(-371562503));
				parameter3.SetValue(first);
				list2.Add(parameter3);
				QueryParameter parameter4 = new QueryParameter();
				parameter4.SetName(StringTable.Get(-371562519));
				parameter4.SetValue(second);
				list2.Add(parameter4);
				// With a caller transaction, neither branch runs whatever Update returns; the
				// caller ends the transaction.
				if (myQuery.Update(qry2, text, list2, activeTransaction) >= 0 && transaction == null)
				{
					connection.Commit(activeTransaction);
				}
				else if (transaction == null)
				{
					connection.Rollback(activeTransaction);
				}
			}
		}
		else if (second.Length > 0 && value.Length > 0)
		{
			// The insert path fills the open query's buffer directly. The same table is the target
			// of both Insert and Update.
			QueryOptions activeTransaction2 = (transaction != null) ? transaction : connection.BeginTransaction();
			myQuery.FieldPut(StringTable.Get(-371562503), first);
			myQuery.FieldPut(StringTable.Get(-371562519), second);
			myQuery.FieldPut(StringTable.Get(-371562535), value);
			if (myQuery.Insert(StringTable.Get(-371562551), activeTransaction2) >= 0)
			{
				if (transaction == null)
				{
					connection.Commit(activeTransaction2);
				}
			}
			else if (transaction == null)
			{
				connection.Rollback(activeTransaction2);
			}
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Looks up first and second on the caller's connection. It returns true and the column value
	/// when a row exists, and false with an empty value otherwise. The query is released through
	/// the connection's FreeQuery, not the query's own.
	/// </summary>
	public bool TryFindFieldValue(Shared.MyConnect myConnect, string first, string second, out string value)
	{
		value = string.Empty;
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371562624));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371562637));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(StringTable.Get(-371562654), list, true);
		bool status = myQuery.Status;
		if (status)
		{
			value = myQuery.FieldGet(StringTable.Get(-371562706));
		}
		myConnect.FreeQuery(myQuery);
		return status;
	}

	/// <summary>
	/// Reads the same result column as TryFindFieldValue from a different query. first is bound
	/// under the name TryFindFieldValue uses for second, and second under a third name. With no
	/// row, it returns a fixed fallback string instead of an empty one.
	/// </summary>
	public string FindFieldValue(Shared.MyConnect myConnect, string first, string second)
	{
		string result;
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371562637));
		parameter.SetValue(first);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371562735));
		parameter2.SetValue(second);
		list.Add(parameter2);
		Shared.MyQuery myQuery = myConnect.AddQuery(StringTable.Get(-371562752), list, true);
		if (myQuery.Status)
		{
			result = myQuery.FieldGet(StringTable.Get(-371562706));
		}
		else
		{
			result = StringTable.Get(-371562802);
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Copies every view item of the controller into the query's field buffer. Each item's Name
	/// serves as both the controller key and the query field name, so item names must match the
	/// query's columns. The item's label picks a date, a number with the item's width, or text.
	/// Text gets the inverse of the item's visibility as its third argument, and the third label
	/// and any other label take the same text path.
	/// </summary>
	public void CopyRecordFields(FormController controller, Shared.MyQuery query)
	{
		foreach (ViewItem current in controller.Items)
		{
			if (current.GetLabel() == StringTable.Get(-371555547))
			{
				query.FieldPutDate(current.Name, controller.GetDate(current.Name));
			}
			else if (current.GetLabel() == StringTable.Get(-371548330))
			{
				query.FieldPut(current.Name, controller.GetNumber(current.Name), current.GetWidth(), false);
			}
			else if (current.GetLabel() == StringTable.Get(-371555410))
			{
				query.FieldPut(current.Name, controller.GetText(current.Name), !current.IsVisible());
			}
			else
			{
				query.FieldPut(current.Name, controller.GetText(current.Name), !current.IsVisible());
			}
		}
	}

	/// <summary>
	/// Reads the row GetOrSetValue uses for code. kind gets the type column that GetOrSetValue
	/// fills on insert, and the value column is returned; both stay empty when no row exists. The
	/// connection is fetched from the global registry on each call.
	/// </summary>
	public string ReadPairFromCode(string code, out string kind)
	{
		string result = string.Empty;
		kind = string.Empty;
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		string qry = StringTable.Get(-371571865);
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371571914));
		parameter.SetValue(code);
		list.Add(parameter);
		Shared.MyQuery myQuery = ((Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370))).AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			kind = myQuery.FieldGet(StringTable.Get(-371571962));
			result = myQuery.FieldGet(StringTable.Get(-371527261));
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Issues the next number for key from a counter row, inside the caller's transaction. The
	/// width is 7 when key sorts after a fixed string and 6 otherwise; string.CompareTo uses the
	/// current culture, so the order follows its rules. With a row, the new number is written back;
	/// with none, PadNumber(1, width) is returned and nothing is written. Example: a stored 41 with
	/// width 6 gives PadNumber(42, 6), and 42 is written back.
	/// </summary>
	public string NextNumberCode(string key, QueryOptions transaction)
	{
		string result;
		string text = StringTable.Get(-371562830);
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371562834);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371562893));
		parameter.SetValue(key);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true, transaction);
		if (myQuery.Status)
		{
			result = formatter.PadNumber((int)myQuery.FieldGetDouble(StringTable.Get(-371562907)) + 1, (key.CompareTo(StringTable.Get(-371562921)) > 0) ? 7 : 6);
			myQuery.ClearFieldsInfo();
			// The padded result is parsed back with formatter.ParseNumber and stored through
			// FormatValue with zero decimals.
			myQuery.FieldPut(StringTable.Get(-371562907), formatter.FormatValue(formatter.ParseNumber(result), 0));
			string qry2 = StringTable.Get(-371562916);
			string filter = text;
			System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
			QueryParameter parameter2 = new QueryParameter();
			parameter2.SetName(StringTable.Get(-371562893));
			parameter2.SetValue(key);
			list2.Add(parameter2);
			// The Update result is not checked, so the new code is returned either way.
			myQuery.Update(qry2, filter, list2, transaction);
		}
		else
		{
			result = formatter.PadNumber(1, (key.CompareTo(StringTable.Get(-371562921)) > 0) ? 7 : 6);
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Sets the counter column that NextNumberCode reads to number, formatted with zero decimals,
	/// for key, in the caller's transaction. Returns true when Execute returns zero or more.
	/// </summary>
	public bool ExecuteUpdateWithCode(string key, int number, QueryOptions transaction)
	{
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371562941);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371562907));
		parameter.SetValue(formatter.FormatValue(number, 0));
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371562893));
		parameter2.SetValue(key);
		list.Add(parameter2);
		return myConnect.Execute(qry, list, transaction) >= 0;
	}

	/// <summary>
	/// Reads one text column, parses it with formatter.ParseNumber, and returns it plus one, padded
	/// to width 3. With no row it returns a fixed string. No transaction or parameters are used.
	/// </summary>
	public string NextSequenceCode3()
	{
		string result;
		string qry = StringTable.Get(-371562981);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		Shared.MyQuery myQuery = connection.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			result = formatter.PadNumber(formatter.ParseNumber(myQuery.FieldGet(StringTable.Get(-371572575))) + 1, 3);
		}
		else
		{
			result = StringTable.Get(-371538986);
		}
		return result;
	}

	/// <summary>
	/// Open form of the lookup that ReadFieldByKey and CheckFieldEquals run, joined to the caller's
	/// transaction. The id parameter name is the field ExecuteAllFieldUpdates maps first.
	/// </summary>
	public Shared.MyQuery OpenByIdWithTransaction(string id, QueryOptions transaction)
	{
		Shared.MyConnect myConnect = connection;
		string text = StringTable.Get(-371564054);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555574));
		parameter.SetValue(id);
		list.Add(parameter);
		return myConnect.AddQuery(text, list, true, transaction);
	}

	/// <summary>
	/// Returns one column of the row for id, or an empty string when none exists.
	/// </summary>
	public string ReadFieldByKey(string id, QueryOptions transaction)
	{
		string text = string.Empty;
		Shared.MyConnect myConnect = connection;
		string text2 = StringTable.Get(-371564054);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555574));
		parameter.SetValue(id);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(text2, list, true, transaction);
		if (myQuery.Status)
		{
			text = myQuery.FieldGet(StringTable.Get(-371549322));
		}
		myQuery.FreeQuery();
		return text;
	}

	/// <summary>
	/// True only when a row exists and one of its columns equals a fixed string exactly. The ==
	/// comparison is ordinal and untrimmed, so trailing spaces make it false. That fixed string is
	/// the first code of BuildTwoItemListL.
	/// </summary>
	public bool CheckFieldEquals(string id, QueryOptions transaction)
	{
		bool result = false;
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371564054);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371555574));
		parameter.SetValue(id);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true, transaction);
		if (myQuery.Status)
		{
			result = (myQuery.FieldGet(StringTable.Get(-371539219)) == StringTable.Get(-371548322));
		}
		myQuery.FreeQuery();
		return result;
	}

	/// <summary>
	/// Parameterless query returned open.
	/// </summary>
	public Shared.MyQuery OpenAllLookups()
	{
		return connection.AddQuery(StringTable.Get(-371564129), new System.Collections.Generic.List<QueryParameter>(), true);
	}

	/// <summary>
	/// Renumbers the codes of all rows under key to consecutive six-wide numbers in one
	/// transaction. Rows are first read into ImportRow entries. Two passes of the same statement
	/// then move each row from its old code to a temporary code, and from the temporary code to the
	/// new one. With no rows nothing changes and no dialog appears; otherwise the outcome is shown
	/// to request.Owner.
	/// </summary>
	public void ApplyImportBatch(ReportRequest request, string key)
	{
		string text = StringTable.Get(-371564195);
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371564285);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371588322));
		parameter.SetValue(key);
		list.Add(parameter);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list, true);
		if (myQuery.Status)
		{
			int num = 0;
			bool flag = true;
			System.Collections.Generic.List<ImportRow> rows = new System.Collections.Generic.List<ImportRow>();
			while (myQuery.Status)
			{
				// num is 1 for the first row, so the new codes run PadNumber(1, 6), PadNumber(2,
				// 6), and so on in query order.
				num++;
				ImportRow row = new ImportRow();
				row.NewCode(formatter.PadNumber(num, 6));
				// The temporary code is offset by 200000, so row 3 gets PadNumber(200003, 6).
				// Temporary codes cannot equal this batch's new codes while it has fewer than
				// 200000 rows. The scheme also relies on no existing code lying in that temporary
				// range.
				row.TempCode(formatter.PadNumber(num + 200000, 6));
				row.OldCode(myQuery.FieldGet(StringTable.Get(-371581450)));
				rows.Add(row);
				myQuery.Skip();
			}
			// Freed here, before the updates. The return below skips the FreeQuery at the end, so
			// the query is freed once on each path.
			myQuery.FreeQuery();
			if (flag)
			{
				// Moving through temporary codes first means no row is given a new code while
				// another row still holds it as its old code. Otherwise the row receiving new code
				// 1 could meet another row that still holds 1 before its own turn.
				QueryOptions transaction = connection.BeginTransaction();
				foreach (ImportRow current in rows)
				{
					Shared.MyConnect myConnect2 = connection;
					System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
					QueryParameter parameter2 = new QueryParameter();
					parameter2.SetName(StringTable.Get(-371581450));
					parameter2.SetValue(current.TempCode());
					list2.Add(parameter2);
					QueryParameter parameter3 = new QueryParameter();
					parameter3.SetName(StringTable.Get(-371588322));
					parameter3.SetValue(key);
					// Each statement binds the target code, the key and the source code in that
					// order, the two codes under the same name, so list order is what separates
					// them.
					list2.Add(parameter3);
					QueryParameter parameter4 = new QueryParameter();
					parameter4.SetName(StringTable.Get(-371581450));
					parameter4.SetValue(current.OldCode());
					list2.Add(parameter4);
					flag = (myConnect2.Execute(text, list2, transaction) >= 0);
					if (!flag)
					{
						break;
					}
				}
				if (flag)
				{
					foreach (ImportRow current2 in rows)
					{
						Shared.MyConnect myConnect3 = connection;
						System.Collections.Generic.List<QueryParameter> list3 = new System.Collections.Generic.List<QueryParameter>();
						QueryParameter parameter5 = new QueryParameter();
						parameter5.SetName(StringTable.Get(-371581450));
						parameter5.SetValue(current2.NewCode());
						list3.Add(parameter5);
						QueryParameter parameter6 = new QueryParameter();
						parameter6.SetName(StringTable.Get(-371588322));
						parameter6.SetValue(key);
						list3.Add(parameter6);
						QueryParameter parameter7 = new QueryParameter();
						parameter7.SetName(StringTable.Get(-371581450));
						parameter7.SetValue(current2.TempCode());
						list3.Add(parameter7);
						flag = (myConnect3.Execute(text, list3, transaction) >= 0);
						if (!flag)
						{
							break;
						}
					}
				}
				if (flag)
				{
					// request.Saved records Commit's result, and Reload runs only when it is true.
					request.Saved = connection.Commit(transaction);
					if (request.Saved)
					{
						request.Reload();
					}
					DialogHelper.Show(request.Owner, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371564384)), MessageKind.Information);
				}
				else
				{
					// Any failed statement in either pass rolls back the whole transaction,
					// covering the statements already run in both passes.
					connection.Rollback(transaction);
					DialogHelper.Show(request.Owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371564388)), MessageKind.Error);
				}
			}
			else
			{
				DialogHelper.Show(request.Owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371564388)), MessageKind.Error);
			}
			return;
		}
		myQuery.FreeQuery();
	}

	/// <summary>
	/// Returns null, not an empty list, when the query finds no row. Otherwise each row adds one
	/// FieldValue2 per column, holding the column name, its text, and a number read from one fixed
	/// column of that row. Example: two rows of five columns give ten entries, five per row sharing
	/// that row's number.
	/// </summary>
	public System.Collections.Generic.List<FieldValue2> LoadFieldRows(string first, string second, string third, string fourth)
	{
		System.Collections.Generic.List<FieldValue2> list = null;
		Shared.MyConnect myConnect = connection;
		string qry = StringTable.Get(-371564407);
		System.Collections.Generic.List<QueryParameter> list2 = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371525725));
		parameter.SetValue(first);
		list2.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371525681));
		parameter2.SetValue(second);
		list2.Add(parameter2);
		QueryParameter parameter3 = new QueryParameter();
		parameter3.SetName(StringTable.Get(-371525711));
		parameter3.SetValue(third);
		list2.Add(parameter3);
		QueryParameter parameter4 = new QueryParameter();
		parameter4.SetName(StringTable.Get(-371564541));
		parameter4.SetValue(fourth);
		list2.Add(parameter4);
		Shared.MyQuery myQuery = myConnect.AddQuery(qry, list2, true);
		if (myQuery.Status)
		{
			list = new System.Collections.Generic.List<FieldValue2>();
			while (myQuery.Status)
			{
				// Columns are walked by index; FieldName(i) and FieldGet(i) give the name and text
				// of column i.
				for (int i = 0; i < myQuery.FieldCount; i++)
				{
					string name = myQuery.FieldName(i);
					FieldValue2 fieldValue = new FieldValue2();
					fieldValue.SetField(name);
					fieldValue.SetValue(myQuery.FieldGet(i));
					// SetField is called twice per entry: first with the column name, then through
					// its int overload with the row's fixed-column number.
					fieldValue.SetField((int)myQuery.FieldGetDouble(StringTable.Get(-371563531)));
					list.Add(fieldValue);
				}
				myQuery.Skip();
			}
		}
		myQuery.FreeQuery();
		return list;
	}

	/// <summary>
	/// Chooses one filter by priority and returns the open query; code is always bound first. A
	/// non-empty first wins: the query then filters on fourth's column when fourth is not empty,
	/// and otherwise on a fixed column with first cut to 8 characters. Failing that, second and
	/// then third filter on their own columns. With all empty, a fixed default value is bound. Each
	/// parameter name is also formatted into the query text.
	/// </summary>
	public Shared.MyQuery OpenByConditionalFilter(string code, string first, string second, string third, string fourth)
	{
		string text = StringTable.Get(-371563545);
		string format = StringTable.Get(-371563634);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371527089));
		parameter.SetValue(code);
		list.Add(parameter);
		string qry;
		// Comparisons are with string.Empty, so null counts as a value: a null first takes this
		// branch and, with fourth empty, throws on first.Length.
		if (first != string.Empty)
		{
			// When fourth is given, first only selects this branch and is not bound.
			if (fourth != string.Empty)
			{
				qry = string.Format(format, StringTable.Get(-371563742));
				QueryParameter parameter2 = new QueryParameter();
				parameter2.SetName(StringTable.Get(-371563742));
				parameter2.SetValue(fourth);
				list.Add(parameter2);
			}
			else
			{
				qry = string.Format(text, StringTable.Get(-371546847));
				QueryParameter parameter3 = new QueryParameter();
				parameter3.SetName(StringTable.Get(-371546847));
				// Example: first "ABCDEFGHIJ" binds "ABCDEFGH"; a first shorter than 8 characters
				// is bound whole.
				parameter3.SetValue((first.Length >= 8) ? first.Substring(0, 8) : first);
				list.Add(parameter3);
			}
		}
		else if (second != string.Empty)
		{
			qry = string.Format(format, StringTable.Get(-371563756));
			QueryParameter parameter4 = new QueryParameter();
			parameter4.SetName(StringTable.Get(-371563756));
			parameter4.SetValue(second);
			list.Add(parameter4);
		}
		else if (third != string.Empty)
		{
			qry = string.Format(format, StringTable.Get(-371563770));
			QueryParameter parameter5 = new QueryParameter();
			parameter5.SetName(StringTable.Get(-371563770));
			parameter5.SetValue(third);
			list.Add(parameter5);
		}
		else
		{
			qry = string.Format(text, StringTable.Get(-371546847));
			QueryParameter parameter6 = new QueryParameter();
			parameter6.SetName(StringTable.Get(-371546847));
			parameter6.SetValue(StringTable.Get(-371563768));
			list.Add(parameter6);
		}
		return connection.AddQuery(qry, list, true);
	}

	/// <summary>
	/// Lookup by code and a label parameter. code is bound under the name shared with
	/// OpenByCodeOnly and OpenByCodeAndLabel.
	/// </summary>
	public Shared.MyQuery OpenByNameAndLabel(string code, string label)
	{
		string text = StringTable.Get(-371563791);
		System.Collections.Generic.List<QueryParameter> list = new System.Collections.Generic.List<QueryParameter>();
		QueryParameter parameter = new QueryParameter();
		parameter.SetName(StringTable.Get(-371527089));
		parameter.SetValue(code);
		list.Add(parameter);
		QueryParameter parameter2 = new QueryParameter();
		parameter2.SetName(StringTable.Get(-371546817));
		parameter2.SetValue(label);
		list.Add(parameter2);
		return connection.AddQuery(text, list, true);
	}
}
