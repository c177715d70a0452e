/*
 * Splits one group of lines in an invoice record into a kept part and a remainder, driven by a
 * percentage the user enters. The constructor finds the group code of the line at lineIndex,
 * computes the next free numeric code and counts the group's lines. It also sums the t136_29
 * values of group lines of one t136_07 type, and fills the percentage, title and icons from one of
 * two sets chosen by whether kind equals its default. OnSplitClick scales the group's lines in
 * place, builds two new lines carrying the removed remainder under the new code, inserts them
 * after the group, recolours all lines, refreshes the list and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Reports
{
    public sealed partial class LineSplitDialog : BaseWindow
    {
        /// <summary>
        /// Built from a global value read through Formatter.GetGlobal; used here only to translate
        /// the window title.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly Formatter formatter = new Formatter();
        private readonly InvoiceController invoiceController = new InvoiceController();
        private readonly QueryService queryService = new QueryService();
        private Window ownerWindow;
        /// <summary>
        /// Shared with the caller: OnSplitClick edits these lines and inserts new ones into
        /// record.t136_records directly, with no copy.
        /// </summary>
        private Shared.t171_rec record;
        private ListView targetList;
        private readonly string groupCode;
        private readonly int lineIndex;
        /// <summary>
        /// One above the highest numeric t136_03 in the record; both new lines get this code.
        /// </summary>
        private int nextCode;
        /// <summary>
        /// Number of lines sharing groupCode; compared with the total line count to choose between
        /// inserting and appending.
        /// </summary>
        private int groupCount;
        private readonly double serviceTotal;
        private SplitCallback kind;

        public LineSplitDialog(Window owner, ListView listView, Shared.t171_rec record, int lineIndex, SplitCallback kind)
        {
            InitializeComponent();

            Owner = owner;
            ownerWindow = owner;

            this.record = record;
            this.lineIndex = lineIndex;
            targetList = listView;
            this.kind = kind;

            descBox.Text = record.t171_04Desc;
            grossBox.Text = formatter.FormatValue(record.t171_12_dev_brutto, 2);

            // lineIndex must index record.t136_records, since the group code is read from that
            // line.
            groupCode = record.t136_records[lineIndex].t136_03;

            foreach (InvoiceLine line in record.t136_records)
            {
                // Example: codes "000003" and "000007" leave nextCode at 7, and the increment
                // below makes it 8.
                if (formatter.ToInt(line.t136_03) > nextCode)
                    nextCode = formatter.ToInt(line.t136_03);

                if (line.t136_03 == groupCode)
                    groupCount++;

                // Only group lines of the t136_07 type looked up by -371549568 count towards
                // serviceTotal.
                if (line.t136_03 == groupCode && line.t136_07 == StringTable.Get(-371549568))
                    serviceTotal += line.t136_29;
            }

            nextCode++;

            // The total is shown with its sign flipped when the gross value is negative, so a sum
            // of -25 displays as 25.
            groupTotalBox.Text = formatter.FormatValue(record.t171_12_dev_brutto < 0.0 ? serviceTotal * -1 : serviceTotal, 2);
            // The two branches differ only in the stored key that fills percentBox and in the
            // title and icon resources.
            if (kind == default(SplitCallback))
            {
                percentBox.Text = queryService.SaveRecordFields(StringTable.Get(-371473332), null, null, null);
                Title = localizer.Translate(StringTable.Get(-371517163));
                Icon = formatter.nww(StringTable.Get(-371517169));
                iconImage.Source = new BitmapImage(new Uri(StringTable.Get(-371517189), UriKind.Absolute));
            }
            else
            {
                percentBox.Text = queryService.SaveRecordFields(StringTable.Get(-371517258), null, null, null);
                Title = localizer.Translate(StringTable.Get(-371517274));
                Icon = formatter.nww(StringTable.Get(-371517295));
                iconImage.Source = new BitmapImage(new Uri(StringTable.Get(-371517310), UriKind.Absolute));
            }

            this.kind = kind;
        }

        private void OnSplitClick(object sender, RoutedEventArgs e)
        {
            // The percentage that stays on the original lines; the rest, (100 - p) percent, moves
            // to the new lines.
            double valueOf_kedviOsztalek_Percent = formatter.ParseNumber(percentBox.Text);
            // Running sum of the removed remainders; each new line reads it at the moment it is
            // built.
            double splitAmount = 0;

            // Running sum of the scaled values left on the original lines.
            double keptTotal = 0.0;
            // Counts matched lines of the scaled type so that the first match supplies codes and
            // the second builds a new line.
            int matchCount = 0;
            string firstCode = string.Empty;
            string firstCodeDesc = string.Empty;

            List<InvoiceLine> t136_records = new List<InvoiceLine>();
            foreach (InvoiceLine line in record.t136_records)
            {
                double originalValue;

                // A positive gross scales the lines of type -371548163 and rewrites type
                // -371549568; zero or negative gross swaps these roles.
                if (record.t171_12_dev_brutto > 0.0)
                {
                    if (line.t136_03 == groupCode && line.t136_07 == StringTable.Get(-371548163))
                    {
                        originalValue = line.t136_28;

                        // Example with p = 60: a line with t136_28 = 100 keeps 60 and adds 40 to
                        // splitAmount, while keptTotal grows by 60.
                        line.t136_10 = line.t136_10 * valueOf_kedviOsztalek_Percent / 100d;
                        line.t136_28 = line.t136_28 * valueOf_kedviOsztalek_Percent / 100d;

                        splitAmount += originalValue * (100d - valueOf_kedviOsztalek_Percent) / 100d;
                        keptTotal += line.t136_28;

                        matchCount++;

                        // Only the first and second matches act here; a third or later match is
                        // scaled and summed but builds no line.
                        if (matchCount == 1)
                        {
                            firstCode = line.t136_08;
                            firstCodeDesc = line.t136_08Desc;
                        }
                        else if (matchCount == 2)
                        {
                            // The new line carries the remainder summed so far in t136_10 and
                            // t136_28, the first match's t136_08 code and description, and t136_21
                            // = 1.
                            t136_records.Add(new InvoiceLine()
                            {
                                t136_01 = line.t136_01,
                                t136_02 = line.t136_02,
                                t136_03 = formatter.blj(nextCode, 6),
                                t136_04 = line.t136_04,
                                t136_05 = line.t136_05,
                                t136_06 = line.t136_06,
                                t136_07 = line.t136_07,
                                t136_08 = firstCode,
                                t136_08Desc = firstCodeDesc,
                                t136_09 = line.t136_09,
                                t136_10 = splitAmount,
                                t136_11 = string.Empty.PadLeft(5, ' '),
                                t136_11Desc = string.Empty,
                                t136_12 = line.t136_12,
                                t136_13 = line.t136_13,
                                t136_13Desc = line.t136_13Desc,
                                t136_14 = line.t136_14,
                                t136_15 = line.t136_15,
                                t136_16 = line.t136_16,
                                t136_17 = line.t136_17,
                                t136_18 = line.t136_18,
                                t136_19 = line.t136_19,
                                t136_20 = line.t136_20,
                                t136_21 = 1,
                                t136_22 = line.t136_22,
                                t136_23 = line.t136_23,
                                t136_23Desc = line.t136_23Desc,
                                t136_24 = line.t136_24,
                                t136_24Desc = line.t136_24Desc,
                                t136_25 = line.t136_25,
                                t136_25Desc = line.t136_25Desc,
                                t136_26 = line.t136_26,
                                t136_27 = line.t136_27,
                                t136_28 = splitAmount,
                                t136_29 = line.t136_29,
                                t136_30 = line.t136_30,
                                t136_31 = line.t136_31,
                                t136_32 = line.t136_32,
                                t136_33 = line.t136_33,
                                t136_34 = line.t136_34,
                                t136_35 = line.t136_35,
                                t136_36 = line.t136_36,
                                t136_37 = line.t136_37,
                                t136_38 = line.t136_38,
                                t136_39 = line.t136_39,
                                t136_40 = line.t136_40,
                                t136_41 = line.t136_41,
                                t136_42 = line.t136_42,
                                t136_43 = line.t136_43,
                                t136_44 = line.t136_44,
                                brush = line.brush,
                            });
                        }
                    }
                    else if (line.t136_03 == groupCode && line.t136_07 == StringTable.Get(-371549568))
                    {
                        // Sets this line's values to keptTotal, which counts only the scaled lines
                        // that came before it in the list. With two lines of 100 and 50 at p = 60,
                        // that is 90, and splitAmount is 60.
                        line.t136_29 = line.t136_26 = keptTotal;

                        // Companion new line with the same new code, holding splitAmount in
                        // t136_26 and t136_29, firstCode in t136_09, and t136_21 = 3.
                        t136_records.Add(new InvoiceLine()
                        {
                            t136_01 = line.t136_01,
                            t136_02 = line.t136_02,
                            t136_03 = formatter.blj(nextCode, 6),
                            t136_04 = line.t136_04,
                            t136_05 = line.t136_05,
                            t136_06 = line.t136_06,
                            t136_07 = line.t136_07,
                            t136_08 = line.t136_08,
                            t136_08Desc = line.t136_08Desc,
                            t136_09 = firstCode,
                            t136_10 = line.t136_10,
                            t136_11 = string.Empty.PadLeft(5, ' '),
                            t136_11Desc = string.Empty,
                            t136_12 = line.t136_12,
                            t136_13 = line.t136_13,
                            t136_13Desc = line.t136_13Desc,
                            t136_14 = line.t136_14,
                            t136_15 = line.t136_15,
                            t136_16 = line.t136_16,
                            t136_17 = line.t136_17,
                            t136_18 = line.t136_18,
                            t136_19 = line.t136_19,
                            t136_20 = line.t136_20,
                            t136_21 = 3,
                            t136_22 = line.t136_22,
                            t136_23 = line.t136_23,
                            t136_23Desc = line.t136_23Desc,
                            t136_24 = line.t136_24,
                            t136_24Desc = line.t136_24Desc,
                            t136_25 = line.t136_25,
                            t136_25Desc = line.t136_25Desc,
                            t136_26 = splitAmount,
                            t136_27 = line.t136_27,
                            t136_28 = line.t136_28,
                            t136_29 = splitAmount,
                            t136_30 = line.t136_30,
                            t136_31 = line.t136_31,
                            t136_32 = line.t136_32,
                            t136_33 = line.t136_33,
                            t136_34 = line.t136_34,
                            t136_35 = line.t136_35,
                            t136_36 = line.t136_36,
                            t136_37 = line.t136_37,
                            t136_38 = line.t136_38,
                            t136_39 = line.t136_39,
                            t136_40 = line.t136_40,
                            t136_41 = line.t136_41,
                            t136_42 = line.t136_42,
                            t136_43 = line.t136_43,
                            t136_44 = line.t136_44,
                            brush = line.brush,
                        });
                    }
                }
                else
                {
                    // Mirror of the positive case, with t136_29 and t136_26 scaled instead of
                    // t136_28 and t136_10.
                    if (line.t136_03 == groupCode && line.t136_07 == StringTable.Get(-371549568))
                    {
                        originalValue = line.t136_29;

                        line.t136_26 = line.t136_26 * valueOf_kedviOsztalek_Percent / 100d;
                        line.t136_29 = line.t136_29 * valueOf_kedviOsztalek_Percent / 100d;

                        // Example: t136_29 = -50 at p = 60 becomes -30, and -20 is added to
                        // splitAmount.
                        splitAmount += originalValue * (100d - valueOf_kedviOsztalek_Percent) / 100d;
                        keptTotal += line.t136_29;

                        matchCount++;

                        if (matchCount == 1)
                        {
                            firstCode = line.t136_08;
                            firstCodeDesc = line.t136_08Desc;
                        }
                        else if (matchCount == 2)
                        {
                            // Here t136_10 is copied unchanged from the matched line; the
                            // remainder goes into t136_26 and t136_29, with t136_21 = 3.
                            t136_records.Add(new InvoiceLine()
                            {
                                t136_01 = line.t136_01,
                                t136_02 = line.t136_02,
                                t136_03 = formatter.blj(nextCode, 6),
                                t136_04 = line.t136_04,
                                t136_05 = line.t136_05,
                                t136_06 = line.t136_06,
                                t136_07 = line.t136_07,
                                t136_08 = firstCode,
                                t136_08Desc = firstCodeDesc,
                                t136_09 = line.t136_09,
                                t136_10 = line.t136_10,
                                t136_11 = string.Empty.PadLeft(5, ' '),
                                t136_11Desc = string.Empty,
                                t136_12 = line.t136_12,
                                t136_13 = line.t136_13,
                                t136_13Desc = line.t136_13Desc,
                                t136_14 = line.t136_14,
                                t136_15 = line.t136_15,
                                t136_16 = line.t136_16,
                                t136_17 = line.t136_17,
                                t136_18 = line.t136_18,
                                t136_19 = line.t136_19,
                                t136_20 = line.t136_20,
                                t136_21 = 3,
                                t136_22 = line.t136_22,
                                t136_23 = line.t136_23,
                                t136_23Desc = line.t136_23Desc,
                                t136_24 = line.t136_24,
                                t136_24Desc = line.t136_24Desc,
                                t136_25 = line.t136_25,
                                t136_25Desc = line.t136_25Desc,
                                t136_26 = splitAmount,
                                t136_27 = line.t136_27,
                                t136_28 = line.t136_28,
                                t136_29 = splitAmount,
                                t136_30 = line.t136_30,
                                t136_31 = line.t136_31,
                                t136_32 = line.t136_32,
                                t136_33 = line.t136_33,
                                t136_34 = line.t136_34,
                                t136_35 = line.t136_35,
                                t136_36 = line.t136_36,
                                t136_37 = line.t136_37,
                                t136_38 = line.t136_38,
                                t136_39 = line.t136_39,
                                t136_40 = line.t136_40,
                                t136_41 = line.t136_41,
                                t136_42 = line.t136_42,
                                t136_43 = line.t136_43,
                                t136_44 = line.t136_44,
                                brush = line.brush,
                            });
                        }
                    }
                    else if (line.t136_03 == groupCode && line.t136_07 == StringTable.Get(-371548163))
                    {
                        // Sets t136_28 and t136_10 to the kept total of the scaled lines that came
                        // before it.
                        line.t136_28 = line.t136_10 = keptTotal;

                        // New line of this type carrying splitAmount in t136_10 and t136_28,
                        // firstCode in t136_09, and t136_21 = 1.
                        t136_records.Add(new InvoiceLine()
                        {
                            t136_01 = line.t136_01,
                            t136_02 = line.t136_02,
                            t136_03 = formatter.blj(nextCode, 6),
                            t136_04 = line.t136_04,
                            t136_05 = line.t136_05,
                            t136_06 = line.t136_06,
                            t136_07 = line.t136_07,
                            t136_08 = line.t136_08,
                            t136_08Desc = line.t136_08Desc,
                            t136_09 = firstCode,
                            t136_10 = splitAmount,
                            t136_11 = string.Empty.PadLeft(5, ' '),
                            t136_11Desc = string.Empty,
                            t136_12 = line.t136_12,
                            t136_13 = line.t136_13,
                            t136_13Desc = line.t136_13Desc,
                            t136_14 = line.t136_14,
                            t136_15 = line.t136_15,
                            t136_16 = line.t136_16,
                            t136_17 = line.t136_17,
                            t136_18 = line.t136_18,
                            t136_19 = line.t136_19,
                            t136_20 = line.t136_20,
                            t136_21 = 1,
                            t136_22 = line.t136_22,
                            t136_23 = line.t136_23,
                            t136_23Desc = line.t136_23Desc,
                            t136_24 = line.t136_24,
                            t136_24Desc = line.t136_24Desc,
                            t136_25 = line.t136_25,
                            t136_25Desc = line.t136_25Desc,
                            t136_26 = line.t136_26,
                            t136_27 = line.t136_27,
                            t136_28 = splitAmount,
                            t136_29 = line.t136_29,
                            t136_30 = line.t136_30,
                            t136_31 = line.t136_31,
                            t136_32 = line.t136_32,
                            t136_33 = line.t136_33,
                            t136_34 = line.t136_34,
                            t136_35 = line.t136_35,
                            t136_36 = line.t136_36,
                            t136_37 = line.t136_37,
                            t136_38 = line.t136_38,
                            t136_39 = line.t136_39,
                            t136_40 = line.t136_40,
                            t136_41 = line.t136_41,
                            t136_42 = line.t136_42,
                            t136_43 = line.t136_43,
                            t136_44 = line.t136_44,
                            brush = line.brush,
                        });
                    }
                }
            }

            // Ends as the position just after the last line with groupCode, so the new lines
            // follow the whole group.
            int insertIndex = 0;
            for (int i = 0; i < record.t136_records.Count; i++)
            {
                if (record.t136_records[i].t136_03 == groupCode)
                    insertIndex = i + 1;
            }

            // When other groups exist, the new lines are inserted after this group; otherwise they
            // are appended at the end.
            if (groupCount < record.t136_records.Count)
            {
                if (record.t171_12_dev_brutto > 0.0)
                {
                    // Both inserts use the same index, so the second lands before the first, which
                    // leaves item 0 ahead of item 1.
                    record.t136_records.Insert(insertIndex, t136_records[1]);
                    record.t136_records.Insert(insertIndex, t136_records[0]);
                }
                else
                {
                    // Reversed for zero or negative gross, which leaves item 1 ahead of item 0,
                    // the same order as the append branch.
                    record.t136_records.Insert(insertIndex, t136_records[0]);
                    record.t136_records.Insert(insertIndex, t136_records[1]);
                }
            }
            else
            {
                if (record.t171_12_dev_brutto > 0.0)
                {
                    record.t136_records.Add(t136_records[0]);
                    record.t136_records.Add(t136_records[1]);
                }
                else
                {
                    record.t136_records.Add(t136_records[1]);
                    record.t136_records.Add(t136_records[0]);
                }
            }

            // Colours are reassigned over the whole line list because it now holds the two
            // inserted lines.
            invoiceController.ColorInvoiceLines(record.t136_records);
            // The list view's default view is refreshed so it shows the edited and inserted lines
            // of the record.
            CollectionViewSource.GetDefaultView(targetList.ItemsSource).Refresh();
            Close();
        }
    }
}
