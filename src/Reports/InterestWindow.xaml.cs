/*
 * Shows a modeless form where the user enters an editor code, two dates and two text values, and
 * on save turns the matching payment rows into share records. SetupFields builds a BindingHost
 * over the XAML controls and registers LoadEditorName and SaveShares as its initialize and save
 * callbacks. SaveShares reads every matching row into memory first. It then calls CalculateShare
 * twice per row, once for the paid part and once for the pending part. It updates the payment row
 * and inserts a share row, all inside one transaction on the shared connection, and afterwards
 * commits or rolls back and reports how many rows were counted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Reports {
   /// <summary>
   /// Interaction logic for InterestWindow.xaml
   /// </summary>
   public sealed partial class InterestWindow : BaseWindow {
      #region Változók

      /// <summary>
      /// Created in SetupFields, so every validator and callback that reads field values depends on
      /// SetupFields having run first.
      /// </summary>
      private BindingHost binder;
      readonly CodeValidator validator = new CodeValidator();
      private readonly Formatter formatter = new Formatter();
      /// <summary>
      /// Shared database connection used for the read query, the two write queries and the
      /// transaction in SaveShares.
      /// </summary>
      private readonly Shared.MyConnect connect = (Shared.MyConnect)Formatter.GetValue(StringTable.Get(-371555370));
      private readonly Localizer localizer = new Localizer((string)Formatter.GetValue(StringTable.Get(-371555386)));
      readonly QueryService queries = new QueryService();
      /// <summary>
      /// Stays null when the window is built through the window-and-string constructor, and
      /// SaveShares reports commit success to it only when it is non-null.
      /// </summary>
      private readonly CalculationContext context;
      /// <summary>
      /// Initial text of the first bound field (PrincipalBox), taken from the runner's parameters
      /// or from the constructor argument.
      /// </summary>
      private readonly string editorId = string.Empty;

      #endregion

      #region Konstruktor

      /// <summary>
      /// A null runner is accepted: context and Owner are then left unset and editorId stays empty.
      /// InitializeComponent must precede SetupFields because SetupFields binds the named XAML
      /// controls, and Show opens the window modelessly, so the constructor returns while it is
      /// open.
      /// </summary>
      public InterestWindow(CalculationContext runner) {
         if (runner != null) {
            context = runner;
            Owner = runner.OwnerWindow;
            if (runner.Parameters != null) {
               editorId = runner.Parameters.GetValue(StringTable.Get(-371555574));
            }
         }

         InitializeComponent();
         this.SetupFields();
         Show();
      }

      /// <summary>
      /// Sets the owner and initial editor code directly; no CalculationContext is attached, so a
      /// successful save has no context to notify or refresh.
      /// </summary>
      public InterestWindow(Window window, string param) {
         editorId = param;
         Owner = window;

         InitializeComponent();
         this.SetupFields();
         Show();
      }

      #endregion

      #region Methods

      /// <summary>
      /// runner must be non-null, since its CallerWindow and Argument are read directly. The new
      /// window shows itself from its constructor, so the reference is discarded and the method
      /// returns an empty string.
      /// </summary>
      public static string ShowFromContext(CalculationContext runner) {
         _ = new InterestWindow(runner.CallerWindow, runner.Argument);
         return string.Empty;
      }

      private void SetupFields() {
         // EditMode.Mindketto is used as it stands; SummaryPanel and ActionButton are handed to
         // the host together with the save and initialize callbacks.
         binder = new BindingHost(this) {
            TableName    = string.Empty,
            Window       = this,
            OnSave       = new SaveCallback(SaveShares),
            OnInitialize = new InitializeCallback(LoadEditorName),
            Mode         = EditMode.Mindketto,
            Panel        = SummaryPanel,
            SaveButton   = ActionButton
         };
         // First field, bound to PrincipalBox and seeded with editorId. It is checked by
         // ValidateEditor, F1 or HelpButton opens ShowEditorLookup, and ResultBox is passed as an
         // extra control.
         binder.Fields.Add(binder.CreateField(StringTable.Get(-371542214), editorId, localizer.Translate(StringTable.Get(-371542214)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateEditor), PrincipalLabel, PrincipalBox,
                      new List<KeyBinding> { new KeyBinding
                         { Handler = new CommandHandler(ShowEditorLookup),
                           Key     = Key.F1,
                           Button  = HelpButton }
                      }, ResultBox));

         // Its key is the one SaveShares reads with GetFieldDate as runStart, the date every share
         // is calculated up to; F1 opens the binder's calendar.
         binder.Fields.Add(binder.CreateField(StringTable.Get(-371543774), string.Empty, localizer.Translate(StringTable.Get(-371543774)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(ValidateRunStart), RateLabel, RateBox,
                      new List<KeyBinding> { new KeyBinding
                         { Handler = new CommandHandler(binder.ShowCalendar),
                           Key     = Key.F1}
                      }));

         // Read in SaveShares as acceptDate and written unchanged into each inserted share row.
         binder.Fields.Add(binder.CreateField(StringTable.Get(-371481813), string.Empty, localizer.Translate(StringTable.Get(-371481813)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(binder.CheckDate), PeriodLabel, PeriodBox,
                      new List<KeyBinding> { new KeyBinding
                         { Handler = new CommandHandler(binder.ShowCalendar),
                           Key     = Key.F1 }
                      }));

         // The fourth and fifth fields share DateLabel and are checked with binder.CheckText.
         // Their box texts become the second and third parameters of the read query in SaveShares.
         binder.Fields.Add(binder.CreateField(StringTable.Get(-371459944), StringTable.Get(-371541257), localizer.Translate(StringTable.Get(-371543730)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(binder.CheckText), DateLabel,
                      ReasonBox, new List<KeyBinding> {
                         new KeyBinding { Handler = new CommandHandler(ShowReasonLookup),
                                          Key     = Key.F1 }
                      }));

         binder.Fields.Add(binder.CreateField(StringTable.Get(-371459977), StringTable.Get(-371541255), localizer.Translate(StringTable.Get(-371543730)), StringTable.Get(-371555410), 7, 0, StringTable.Get(-371541304), new ValidationHandler(binder.CheckText), DateLabel,
                      NoteBox, new List<KeyBinding> {
                         new KeyBinding { Handler = new CommandHandler(ShowNoteLookup),
                                          Key     = Key.F1 }
                      }));
         // Called only after all five fields are in binder.Fields.
         binder.Start();
      }

      /// <summary>
      /// Checks the current text of the first field through CodeValidator, giving it the field
      /// length, a lookup source and column, and ResultBox as the target control.
      /// </summary>
      private bool ValidateEditor() {
         return validator.Validate(binder, StringTable.Get(-371542214), binder.GetFieldText(StringTable.Get(-371542214)), 3, 0, StringTable.Get(-371555577), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555574), Value = string.Empty } },
                        StringTable.Get(-371555588), ResultBox);
      }

      /// <summary>
      /// Opens a two-field dialog tied to PrincipalBox and ResultBox. It returns true whatever the
      /// user chooses, so the key binding always counts as handled.
      /// </summary>
      private bool ShowEditorLookup() {
         InputDialog message = new InputDialog(StringTable.Get(-371488706), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371555574), InputBox = PrincipalBox },
                                                                                                new DialogField { Caption = StringTable.Get(-371555588), InputBox = ResultBox } }, DialogKind.Yes_No);
         message.Owner = this;
         message.ShowDialog();
         return true;
      }

      /// <summary>
      /// Passes PrincipalBox's text to binder.ValidateDateRange and returns its verdict.
      /// </summary>
      private bool ValidateRunStart() {
         return binder.ValidateDateRange(PrincipalBox.Text);
      }

      /// <summary>
      /// The message is built with string.Format from the current PrincipalBox text. The dialog
      /// edits ReasonBox only and returns true regardless of the answer.
      /// </summary>
      private bool ShowReasonLookup() {
         InputDialog window = new InputDialog(StringTable.Get(-371541411), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371541306), InputBox = ReasonBox}}, string.Format(StringTable.Get(-371541403), PrincipalBox.Text), DialogKind.Yes_No);
         window.Owner = this;
         window.ShowDialog();
         return true;
      }

      /// <summary>
      /// Same dialog as ShowReasonLookup but bound to NoteBox.
      /// </summary>
      private bool ShowNoteLookup() {
         InputDialog window = new InputDialog(StringTable.Get(-371541411), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371541306), InputBox = NoteBox } }, string.Format(StringTable.Get(-371541403), PrincipalBox.Text), DialogKind.Yes_No);
         window.Owner = this;
         window.ShowDialog();
         return true;
      }

      /// <summary>
      /// Registered as OnInitialize: fills ResultBox with a value looked up by the code currently
      /// in PrincipalBox, and reports success unconditionally.
      /// </summary>
      private bool LoadEditorName() {
         ResultBox.Text = queries.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), PrincipalBox.Text, StringTable.Get(-371555588), null);
         return true;
      }
      
      /// <summary>
      /// Registered as OnSave and returns false on every path. It inserts share rows, updates
      /// payment rows and commits within one transaction, or rolls everything back if any update or
      /// insert fails.
      /// </summary>
      private bool SaveShares() {
         Shared.MyQuery query;
         string comString = StringTable.Get(-371459996);
         DateTime runStart = binder.GetFieldDate(StringTable.Get(-371543774));
         DateTime acceptDate = binder.GetFieldDate(StringTable.Get(-371481813));
         string editor = PrincipalBox.Text;
         string payed = ReasonBox.Text;
         string pending = NoteBox.Text;
         // Same value for every share row inserted in this save.
         string extra = queries.SaveRecordFields(StringTable.Get(-371473031), null, null, null);
         string user = (string)Formatter.GetValue(StringTable.Get(-371586104));
         // Command texts for the two write queries (dbShare for insertS, dbId for updateP) and the
         // table that updateP.Update targets (dbPayments).
         string dbId = StringTable.Get(-371459112), dbPayments = StringTable.Get(-371459160), dbShare = StringTable.Get(-371459214);
         List<InterestRecord> payData = new List<InterestRecord>();
         // Setting used for the two share amounts written to the share row; the payment row update
         // passes 2 instead.
         int precision = formatter.ToInt(queries.SaveRecordFields(StringTable.Get(-371473082), null, null, null));
         string workstation = System.Environment.MachineName;


         // Collect share data
         query = this.connect.AddQuery(comString, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371542214), Value = editor },
                                                                             new QueryParameter { Name = StringTable.Get(-371541306), Value = payed },
                                                                             new QueryParameter { Name = StringTable.Get(-371541306), Value = pending} }, true);
         // If the read query returns nothing, no transaction is opened and only the read query is
         // freed.
         if (query.Status) {
            while (query.Status) {
               // Every row is copied into payData before any write query is opened, so the write
               // loop works from this list rather than the open cursor.
               payData.Add(new InterestRecord { EditorId = query.FieldGet(StringTable.Get(-371542214)),
                                      CardId = query.FieldGet(StringTable.Get(-371541306)),
                                      GroupCode = query.FieldGet(StringTable.Get(-371481687)),
                                      ItemCode = query.FieldGet(StringTable.Get(-371481701)),
                                      PaidType = query.FieldGet(StringTable.Get(-371481617)),
                                      PaidDate = query.FieldGetDate(StringTable.Get(-371543114)),
                                      PaidSum = query.FieldGetDouble(StringTable.Get(-371543070)),
                                      PaidTotal = query.FieldGetDouble(StringTable.Get(-371543988)),
                                      PaidStart = query.FieldGetDate(StringTable.Get(-371543141)),
                                      PaidPrevious = query.FieldGetDouble(StringTable.Get(-371544036)),
                                      PendingType = query.FieldGet(StringTable.Get(-371481647)),
                                      PendingDate = query.FieldGetDate(StringTable.Get(-371543112)),
                                      PendingSum = query.FieldGetDouble(StringTable.Get(-371543084)),
                                      PendingTotal = query.FieldGetDouble(StringTable.Get(-371544002)),
                                      PendingStart = query.FieldGetDate(StringTable.Get(-371543155)),
                                      PendingPrevious = query.FieldGetDouble(StringTable.Get(-371544050)),
                                      StartDate = query.FieldGetDate(StringTable.Get(-371543337)),
                                      Frequency = (int)query.FieldGetDouble(StringTable.Get(-371459828))});
               // Advances the cursor; the loop ends when Status turns false after the last row.
               query.Skip();
            }
            // Both write queries are opened with no parameters. Their Status is forced to true on
            // the next line so the loop condition depends only on the results of Update and
            // Insert.
            Shared.MyQuery insertS = this.connect.AddQuery(dbShare, new List<QueryParameter>(), true);
            Shared.MyQuery updateP = this.connect.AddQuery(dbId, new List<QueryParameter>(), true);
            updateP.Status = insertS.Status = true;

            // Insert data
            DbTransaction tr = this.connect.BeginTransaction();
            // Incremented for each row with a paid or pending share before its update runs, so the
            // failure message also counts the row that failed.
            int clearRecords = 0;
            double payedSum = 0, pendingSum = 0;
            bool insertEditor = true;
            // Stops at the first failed update or insert (insertEditor false) and leaves the
            // remaining rows unprocessed.
            for (int i = 0; i < payData.Count && updateP.Status && insertS.Status && insertEditor; i++) {
               string ord1 = string.Empty, ord2 = string.Empty;
               // Reset per row, as are ord1 and ord2, so flags and sums from the previous record
               // do not carry over.
               payedSum = 0;
               pendingSum = 0;
               InterestRecord current = payData[i];
               // Összeg a jelenlegi fizetésből (Kifizetett / Függőben) 
               bool insPay    = this.CalculateShare(runStart, current.StartDate, current.Frequency, current.PaidType, current.PaidStart, current.PaidDate, current.PaidTotal, current.PaidPrevious,
                                         ref payedSum, ref ord1, current.PaidSum, current.EditorId, current.CardId, tr); 
               // Both calls run inside tr, so the payment-history query CalculateShare opens sees
               // this transaction's earlier writes.
               bool insPend  = this.CalculateShare(runStart, current.StartDate, current.Frequency, current.PendingType, current.PendingStart, current.PendingDate, current.PendingTotal, current.PendingPrevious,
                                         ref pendingSum, ref ord2, current.PendingSum, current.EditorId, current.CardId, tr); 

               // Clears the previous row's field values so an update carries only the columns set
               // for this row.
               updateP.ClearFieldsInfo();
               if (insPay) {
                  // The payment row's stored sum becomes the computed share plus the existing paid
                  // sum, and its date is moved to runStart.
                  double sum = payedSum + current.PaidSum;

                  updateP.FieldPut(StringTable.Get(-371543114), runStart);
                  updateP.FieldPut(StringTable.Get(-371543070), sum, 2);
               }
               if (insPend) {
                  double sum = pendingSum + current.PendingSum;

                  updateP.FieldPut(StringTable.Get(-371543112), runStart);
                  updateP.FieldPut(StringTable.Get(-371543084), sum, 2);
               }

               
               if (insPay || insPend) {
                  clearRecords++;

                  // ord1 and ord2 equal this entry only when CalculateShare found the run date at
                  // or past the period end. Both flags set writes that entry to the status column,
                  // one flag writes a different entry, and with neither the column is not written.
                  if (ord1 == StringTable.Get(-371577682) && ord2 == StringTable.Get(-371577682)) {
                     updateP.FieldPut(StringTable.Get(-371481729), StringTable.Get(-371577682));
                  } else if (ord1 == StringTable.Get(-371577682) || ord2 == StringTable.Get(-371577682)) {
                     updateP.FieldPut(StringTable.Get(-371481729), StringTable.Get(-371459262));
                  }

                  // A result of 0 or more counts as success; the row is matched on editor and
                  // card. A negative result stops the loop and later triggers the rollback.
                  insertEditor = updateP.Update(StringTable.Get(-371564787), dbPayments,
                                          new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371542214), Value = current.EditorId },
                                                                     new QueryParameter { Name = StringTable.Get(-371541306), Value = current.CardId } }, tr) >= 0;

                  if (insertEditor) {
                     insertS.ClearFieldsInfo();
                     insertS.FieldPut(StringTable.Get(-371543716), current.EditorId);
                     insertS.FieldPut(StringTable.Get(-371543730), current.CardId);
                     insertS.FieldPut(StringTable.Get(-371543774), runStart);
                     insertS.FieldPut(StringTable.Get(-371543814), extra);
                     insertS.FieldPut(StringTable.Get(-371543828), current.GroupCode);
                     insertS.FieldPut(StringTable.Get(-371543842), current.ItemCode);
                     insertS.FieldPut(StringTable.Get(-371543802), payedSum, precision, false);
                     insertS.FieldPut(StringTable.Get(-371543788), StringTable.Get(-371548330));
                     insertS.FieldPut(StringTable.Get(-371587533), StringTable.Get(-371548330));
                     insertS.FieldPut(StringTable.Get(-371543800), pendingSum, precision, false);
                     insertS.FieldPut(StringTable.Get(-371481813), acceptDate);
                     insertS.FieldPut(StringTable.Get(-371481827), user);
                     insertS.FieldPut(StringTable.Get(-371481841), workstation);
                     insertS.FieldPut(StringTable.Get(-371543760), StringTable.Get(-371548330));
                     // The sequence number is drawn inside tr, so a rollback discards it together
                     // with the insert.
                     insertS.FieldPut(StringTable.Get(-371568479), queries.NextNumberCode(StringTable.Get(-371459254), tr));
                     insertS.FieldPut(StringTable.Get(-371481871), DateTime.Now);
                     insertEditor = insertS.Insert(StringTable.Get(-371561798), tr) >= 0;
                  }
               }
            }

            // Commits only if no update or insert failed. context.Succeeded takes the commit
            // result, and Refresh runs only when that commit succeeded.
            if (insertEditor) {
               bool committed = this.connect.Commit(tr);
               if (context != null) {
                  context.Succeeded = committed;
                  if (context.Succeeded) {
                     context.Refresh();
                  }
               }

               DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371459277)), string.Format(localizer.Translate(StringTable.Get(-371459294)), clearRecords), MessageKind.Elkeszult);
            } else {
               // Undoes every update and insert made in this save, including rows processed before
               // the failure.
               this.connect.Rollback(tr);
               DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371459277)), string.Format(localizer.Translate(StringTable.Get(-371459300)), clearRecords), MessageKind.Hiba);
            }

            // The write queries are freed only in this branch, since they exist only when the read
            // query returned rows.
            insertS.FreeQuery();
            updateP.FreeQuery();
         }
         
         query.FreeQuery();
         return false;
      }

      /// <summary>
      /// Computes a prorated share into out_Sum and may set out_giveBack. Work happens only when
      /// pd_beta equals one specific string-table entry; any other value sets out_Sum to 0, leaves
      /// out_giveBack unchanged and returns false.
      /// </summary>
      private bool CalculateShare(DateTime pd_today, DateTime pd_start, int pd_freq, string pd_beta, DateTime pd_date, DateTime payed_End, double sum, double pre_sum, ref double out_Sum,
                       ref string out_giveBack, double start_sum, string editor, string card, DbTransaction transaction) {
         bool result = false;
         if (pd_beta == StringTable.Get(-371546903)) {
            // Opened inside the caller's transaction. If it returns rows, the else branch adjusts
            // the period for the intervals they describe; otherwise the plain proration below
            // applies.
            Shared.MyQuery payment = queries.OpenWithTransactionPair(editor, card, transaction);
            if (!payment.Status) {
               // Integer division: pd_freq 4 gives 3, 5 gives 2. pd_freq 0 throws
               // DivideByZeroException, and above 12 gives 0, which makes the modulo below throw.
               int monthFreq = 12 / pd_freq;
               // Nothing is computed unless the run date is after payed_End.
               if (pd_today > payed_End) {
                  long monthIs = pd_today.Month;
                  if (formatter.IsValidDate(payed_End)) {
                     // Proceeds only in months divisible by monthFreq, for example March, June,
                     // September and December when monthFreq is 3.
                     if (monthIs % monthFreq == 0) {
                        // Days elapsed since payed_End against the period length. Example:
                        // payed_End 1 March, pd_date 31 March, today 16 March gives 15 and 30;
                        // with sum 1000, start_sum 100 and pre_sum 300, out_Sum = 600 × 15 / 30 =
                        // 300.
                        long monthPay    = (long)(pd_today - payed_End).TotalDays,
                             datePDPay   = (long)(pd_date - payed_End).TotalDays;
                        if (datePDPay == 0) {
                           datePDPay = 1;
                        }
                        // Once the period end is reached, the elapsed days are cut back to the
                        // period length, so the full remaining amount is used (600 × 30 / 30 in
                        // the example), and the end-reached flag is set.
                        if (pd_today >= pd_date) {
                           monthPay -= (long)(pd_today - pd_date).TotalDays;
                           if (monthPay == 0) {
                              monthPay = 1;
                           }
                           out_giveBack = StringTable.Get(-371577682);
                        }

                        out_Sum  = sum - start_sum - pre_sum;
                        out_Sum *= monthPay;
                        out_Sum /= datePDPay;

                        // Returns true only for a nonzero share, so a zero share writes nothing
                        // for this part.
                        result = out_Sum != 0 ? true : false;
                     }
                  } else if (monthIs % monthFreq == 0) {
                     long monthPay  = (long)(pd_today - pd_start).TotalDays,
                          datePDPay = (long)(pd_date - pd_start).TotalDays;
                     if (datePDPay == 0) {
                        datePDPay = 1;
                     }
                     if (pd_today > pd_date) {
                        monthPay -= (long)(pd_today - pd_date).TotalDays;
                        out_giveBack = StringTable.Get(-371577682);
                     }

                     out_Sum  = sum - start_sum - pre_sum;
                     out_Sum *= monthPay;
                     out_Sum /= datePDPay;
                     result = true;
                  }
               }
            } else {
               // With interval rows present, datePDPay collects days that extend the period and
               // datePayed collects days to remove from the elapsed count. Rows are taken in query
               // order, and the reset branches make the result depend on that order.
               int monthFreq = 12 / pd_freq;
               long datePDPay = 0,
                    datePayed = 0;
               while (payment.Status) {
                  DateTime endDate    = payment.FieldGetDate(StringTable.Get(-371458686)),
                           startDate  = payment.FieldGetDate(StringTable.Get(-371458700));
                  // An interval wholly before payed_End adds its inclusive length (startDate −
                  // endDate + 1) to the extension and resets datePayed.
                  if (endDate < payed_End && startDate < payed_End) {
                     datePDPay += (long)(startDate - endDate).TotalDays + 1;
                     datePayed = 0;
                  } else if (endDate < payed_End && startDate >= payed_End) {
                     if (startDate <= pd_today) {
                        datePDPay += (long)(startDate - endDate).TotalDays + 1;
                        datePayed += (long)(startDate - payed_End).TotalDays;
                     } else {
                        datePDPay += (long)(pd_today - endDate).TotalDays;
                        datePayed += (long)(pd_today - payed_End).TotalDays;
                     }
                  } else if (endDate >= payed_End) {
                     if (startDate <= pd_today) {
                        datePDPay += (long)(startDate - endDate).TotalDays + 1;
                        datePayed += (long)(startDate - endDate).TotalDays + 1;
                     } else if (startDate > pd_today) {
                        datePDPay = 0;
                        datePayed = 0;
                     }
                  }
                  payment.Skip();
               }

               // Moves the period end later by the collected days. With the earlier example and 5
               // such days, pd_date becomes 5 April.
               pd_date = pd_date.AddDays(datePDPay);
               if (pd_today > payed_End) {
                  long monthIs = pd_today.Month;
                  if (formatter.IsValidDate(payed_End)) {
                     if (monthIs % monthFreq == 0) {
                        // Interval days are taken out of both counts. Continuing the example:
                        // monthPay = 15 − 5 = 10 and datePDPay2 = 35 − 5 = 30, so out_Sum = 600 ×
                        // 10 / 30 = 200.
                        long monthPay    = (long)(pd_today - payed_End).TotalDays - datePayed,
                             datePDPay2   = (long)(pd_date - payed_End).TotalDays - datePDPay;
                        // Zero or negative divisors are replaced by 1, and the same floor applies
                        // to monthPay below.
                        if (datePDPay2 <= 0) {
                           datePDPay2 = 1;
                        }
                        if (pd_today >= pd_date) {
                           monthPay -= (long)(pd_today - pd_date).TotalDays - datePayed;
                           if (monthPay <= 0) {
                              monthPay = 1;
                           }
                           out_giveBack = StringTable.Get(-371577682);
                        }

                        out_Sum  = sum - start_sum - pre_sum;
                        out_Sum *= monthPay;
                        out_Sum /= datePDPay2;

                        result = out_Sum != 0 ? true : false;
                     }
                  } else if (monthIs % monthFreq == 0) {
                     long monthPay   = (long)(pd_today - pd_start).TotalDays - datePayed,
                          datePDPay2 = (long)(pd_date - pd_start).TotalDays - datePDPay;
                     // Only an exact zero is replaced here; a negative value is used as the
                     // divisor.
                     if (datePDPay2 == 0) {
                        datePDPay2 = 1;
                     }
                     if (pd_today > pd_date) {
                        monthPay -= (long)(pd_today - pd_date).TotalDays - datePayed;
                        out_giveBack = StringTable.Get(-371577682);
                     }

                     out_Sum  = sum - start_sum - pre_sum;
                     out_Sum *= monthPay;
                     out_Sum /= datePDPay2;
                     result = true;
                  }
               }
            }
            // Freed in both branches once the interval rows have been read.
            payment.FreeQuery();
         } else {
            out_Sum = 0d;
         }
         return result;
      }

      #endregion
   }
}
