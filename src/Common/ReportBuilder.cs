/*
 * Builds a declaration document for one company and period, either as an InvoiceDraft node tree
 * saved to disk or as per-partner text files written through BufferedFile. ExportReport and
 * ExportReportGrouped fill the tree's fixed header and form fields from a company record and a
 * totals query. They then hand the draft and its root to ExportReportToSheet, which adds one
 * section per partner and per group. ExportReportToSheet walks partner, item, entry, leftover and
 * group queries. Four Add…Row helpers turn each source row into numbered lines or nodes and record
 * it in a processed list that lets later passes skip it. Page and row counters, passed by
 * reference, split rows into pages of maxRows (36) entries.
 */
using System.Collections.Generic;
using System.Windows;

using Reports;
using Shared;

/// <summary>
/// All per-export state lives in locals: counters, line lists, processed records and open queries.
/// The readonly fields below are set once when the instance is built and are shared by every call.
/// </summary>
public sealed class ReportBuilder {
    /// <summary>
    /// Built from a value looked up through Formatter.GetShared and cast to string, so the shared
    /// value must already be present when a ReportBuilder is constructed. It is used only to
    /// translate dialog titles and messages.
    /// </summary>
    private readonly Localizer localizer = new Localizer( (string)Formatter.GetShared( StringTable.Get(-371555386) ) );
    private readonly Formatter formatter = new Formatter();
    /// <summary>
    /// Every query in this class runs on this connection, which comes from the same shared store
    /// and is cast to MyConnect. Queries are opened with AddQuery and released with FreeQuery,
    /// sometimes on the query object and sometimes on this connection.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)Formatter.GetShared( StringTable.Get(-371555370) );
    /// <summary>
    /// Supplies the setting value read before each totals query, the company record opened by id in
    /// both export methods, and the program folder used by LaunchProgram.
    /// </summary>
    private readonly QueryService queryService = new QueryService();
    /// <summary>
    /// Format for every text-mode output line. The row helpers fill it with a field code from an
    /// ImportRecord table entry, the page number and the value, in that order.
    /// </summary>
    private readonly string lineFormat = StringTable.Get(-371584811);
    /// <summary>
    /// nodePrefix and nodeNamespace are passed as the first two TreeNode arguments for every
    /// form-level and row node. Header, taxpayer and period nodes are built without them.
    /// </summary>
    private readonly string nodePrefix = StringTable.Get(-371584818);
    private readonly string nodeNamespace = StringTable.Get(-371584843);

    /// <summary>
    /// Nothing to set up here. The field initialisers above do all the work and run before this
    /// body.
    /// </summary>
    public ReportBuilder(
    ) {
    }

    /// <summary>
    /// Wraps a field/value pair in a QueryParameter. Every parameter list in this class is built
    /// from these, in the order the list literal gives.
    /// </summary>
    private static QueryParameter Parameter(
        string field,
        string value
    ) {
        QueryParameter parameter = new QueryParameter();

        parameter.SetField(field);
        parameter.SetValue(value);

        return parameter;
    }

    /// <summary>
    /// Runs the totals query for the company and period, and only if it yields a row builds the
    /// declaration tree. It fills the tree, lets ExportReportToSheet append partner and group
    /// sections, saves the result and offers to open it. Returns false when totals is empty, when
    /// the sheet pass fails or when saving fails. formCode needs at least four characters because
    /// its first four go into the saved file name. sheetFormCode is what the partner sections and
    /// sheet files receive.
    /// </summary>
    public bool ExportReport(
        Window owner,
        string companyId,
        System.DateTime from, System.DateTime to,
        bool useAlternateColumn,
        string folder,
        string formCode, string sheetFormCode
    ) {
        InvoiceDraft declaration;
        List<TreeNode> form;
        MyQuery company, totals;
        bool success;
        List<TreeNode> header;
        long amount;
        string fileName;
        // Read once before the query because the same value is bound to two of the parameters
        // below.
        string settingValue = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
        // totals stays open for the whole method: the loop further down walks it, and it is freed
        // at the end on every path.
        totals = connection.AddQuery(
            StringTable.Get(-371584839),
            new List<QueryParameter>{
                Parameter( StringTable.Get(-371525725), companyId ),
                Parameter( StringTable.Get(-371555533), formatter.ToQueryDate(from) ),
                Parameter( StringTable.Get(-371555533), formatter.ToQueryDate(to) ),
                Parameter( StringTable.Get(-371555533), settingValue ),
                Parameter( StringTable.Get(-371584167), settingValue )
            },
            true
        );
        // Status is treated as "a current row exists". Here it decides whether anything is
        // exported at all. The while loop below relies on it turning false after the last Skip.
        success = totals.Status;
        if( success ) {
            declaration = new InvoiceDraft();
            // Opened only once totals has a row, and freed inside this branch before totals is
            // freed.
            company = queryService.OpenByIdWithTransaction(
                companyId,
                null
            );

            // companyName is used exactly as read, without Trim. taxNumber is the
            // separator-stripped value, reused in the taxpayer node and in the first form node.
            string
                companyName = company.FieldGet(StringTable.Get(-371555588)),
                taxNumber = formatter.StripSeparators(company.FieldGet(StringTable.Get(-371585680))
            );

            // The declaration and root settings come first, then nodes are added parent-first.
            // AddNode returns the handle that later nodes use as their parent, so each parent must
            // exist before its children.
            declaration.SetDeclaration(StringTable.Get(-371584181));
            declaration.SetRoot( StringTable.Get(-371584228) );
            // root is also passed to ExportReportToSheet, where AddPartnerSection adds one more
            // body under it for each partner or group that gets a section.
            List< TreeNode >
                root = declaration.AddNode(
                    null,
                    new TreeNode( StringTable.Get(-371584304), null )
                ),
                body = declaration.AddNode(
                    root,
                    new TreeNode( StringTable.Get(-371584308), null )
                ),
                taxpayer,
                period
            ;

            // header holds, in order, the form code, a fixed string-table value, the taxpayer
            // block and the period block.
            header = declaration.AddNode(
                body,
                new TreeNode( StringTable.Get(-371584326), null )
            );

            declaration.AddNode( header, new TreeNode( StringTable.Get(-371584354), formCode, null ) );
            declaration.AddNode( header, new TreeNode( StringTable.Get(-371584395), StringTable.Get(-371584403), null ) );
            taxpayer = declaration.AddNode( header, new TreeNode( StringTable.Get(-371584429), null ) );

            declaration.AddNode( taxpayer, new TreeNode( StringTable.Get(-371584451), companyName, null ) );
            declaration.AddNode( taxpayer, new TreeNode( StringTable.Get(-371584477), taxNumber, null ) );

            // The period block repeats the report dates formatted by FormatDate. The same dates
            // appear again among the form nodes.
            period = declaration.AddNode(
                header,
                new TreeNode(
                    StringTable.Get(-371584441),
                    null
                )
            );

            declaration.AddNode( period, new TreeNode( StringTable.Get(-371584491), formatter.FormatDate(from), null ) );
            declaration.AddNode( period, new TreeNode( StringTable.Get(-371584485), formatter.FormatDate(to), null ) );

            // form collects a flat list of company fields and, later, one or two nodes per totals
            // row.
            form = declaration.AddNode(
                body,
                new TreeNode(
                    StringTable.Get(-371584439),
                    null
                )
            );

            // From here every node carries nodePrefix and nodeNamespace and takes its name from
            // the string table. Values come from the company record, the report dates or the
            // stripped tax number.
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371584512), taxNumber, null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577346), companyName, null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577364), company.FieldGet(StringTable.Get(-371577382)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577396), formatter.StripSeparators( company.FieldGet(StringTable.Get(-371577414)).Trim() ), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577428), formatter.FormatDate(from), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577446), formatter.FormatDate(to), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577464), company.FieldGet(StringTable.Get(-371577498)), null ) );

            // The stripped value is recomputed for the test and for each use. With 16 or more
            // characters it is split into its first eight characters and the remainder, written as
            // two nodes, followed by one more company field. Example: a 16-character value gives
            // parts of 8 and 8; a 20-character value gives 8 and 12. Shorter values add none of
            // these three nodes.
            if( formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Length >= 16 ) {
                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577496),
                        formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Substring(0, 8),
                        null
                    )
                );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577530),
                        formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Substring(8),
                        null
                    )
                );

                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577548), company.FieldGet(StringTable.Get(-371577566)).Trim(), null ) );
            }

            // These three nodes are added for every company, whatever the branches before and
            // after them decide.
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577580), company.FieldGet(StringTable.Get(-371540030)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577598), company.FieldGet(StringTable.Get(-371540044)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577616), company.FieldGet(StringTable.Get(-371540058)).Trim(), null ) );

            // The whole block depends on one company field being non-blank after trimming. When it
            // is blank, none of the nodes below are written, including the two optional ones
            // nested inside. The tested field's own value is itself written as one of the nodes.
            if( company.FieldGet(StringTable.Get(-371577618)).Trim() != string.Empty ) {
                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577648),
                        company.FieldGet(StringTable.Get(-371577650)).Trim(),
                        null
                    )
                );

                // A fixed string-table value, not a company field. It is written whenever the
                // outer condition holds.
                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577680), StringTable.Get(-371577682), null ) );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577706),
                        company.FieldGet(StringTable.Get(-371577724)).Trim(),
                        null
                    )
                );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577738),
                        company.FieldGet(StringTable.Get(-371577618)).Trim(),
                        null
                    )
                );

                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577756), company.FieldGet(StringTable.Get(-371577774)).Trim(), null ) );
                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577788), company.FieldGet(StringTable.Get(-371577806)).Trim(), null ) );

                // Each of these two nodes is added only when its own field is non-blank, and only
                // inside the outer condition.
                if( company.FieldGet(StringTable.Get(-371577820)).Trim() != string.Empty ) {
                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            StringTable.Get(-371577834),
                            company.FieldGet(StringTable.Get(-371577820)).Trim(),
                            null
                        )
                    );
                }

                if( company.FieldGet(StringTable.Get(-371577852)).Trim() != string.Empty ) {
                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            StringTable.Get(-371576842),
                            company.FieldGet(StringTable.Get(-371577852)).Trim(),
                            null
                        )
                    );
                }
            }

            // Written for every company after the optional block. The value reuses a company field
            // that was already written earlier in the form.
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371576860), company.FieldGet(StringTable.Get(-371540044)).Trim(), null ) );
            // Stamped with the current local date at the moment of export, so two runs on
            // different days differ in this node.
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371576878), formatter.FormatDate(System.DateTime.Now), null ) );

            // Each totals row adds a form node whose name is read from the row itself, so the
            // query decides which elements appear and in what order. The Skip at the end advances
            // the row; without it this loop would not end.
            while( totals.Status ) {
                // Rounds to thousands: the double is truncated to long, then 500 is added before
                // integer division. Example: 12,499.9 truncates to 12,499, and 12,999 / 1000 = 12.
                // 12,500 gives 13,000 / 1000 = 13.
                amount =
                    ((long)totals.FieldGetDouble(StringTable.Get(-371588832)) + 500)
                    / 1000;

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        totals.FieldGet(StringTable.Get(-371576896)),
                        formatter.FormatNumber((double)amount, 0),
                        null
                    )
                );

                // A second node is added only when the row names one. Its amount comes from a
                // different column and is rounded the same way as the first.
                if( totals.FieldGet(StringTable.Get(-371576910)) != string.Empty ) {
                    amount =
                        ((long)totals.FieldGetDouble(StringTable.Get(-371576924)) + 500)
                        / 1000;

                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            totals.FieldGet(StringTable.Get(-371576910)),
                            formatter.FormatNumber((double)amount, 0),
                            null
                        )
                    );
                }

                totals.Skip();
            }

            // Runs with the draft set, so ExportReportToSheet adds its partner and group sections
            // to this tree instead of writing text files. Its result replaces success, and the
            // save below only happens when it is true.
            success = ExportReportToSheet(
                owner,
                companyId,
                from,
                to,
                useAlternateColumn,
                folder,
                sheetFormCode,
                declaration,
                root
            );

            if( success ) {
                // The name format receives the first four characters of formCode, a file-name-safe
                // trimmed company name and both dates. Substring(0, 4) throws
                // ArgumentOutOfRangeException when formCode is shorter than four characters.
                fileName =
                    System.IO.Path.Combine(
                        folder,
                        string.Format(
                            StringTable.Get(-371576920),
                            formCode.Substring(0, 4),
                            formatter.ToFileName( company.FieldGet(StringTable.Get(-371555588)).Trim() ),
                            formatter.FormatDate(from),
                            formatter.FormatDate(to)
                        )
                    )
                ;

                // The true argument goes straight to InvoiceDraft.Save. The returned flag becomes
                // the method's result and gates the open prompt.
                success = declaration.Save( fileName, true );

                // Because && short-circuits, Confirm is only shown after a successful save.
                // Declining the prompt leaves success true.
                if( success &&
                    MessageDialog.Confirm(
                        owner,
                        localizer.Translate(StringTable.Get(-371523883)),
                        string.Format(
                            localizer.Translate(
                                StringTable.Get(-371576946)
                            ),
                            fileName
                        ),
                        MessageKind.Information
                    )
                ) {
                    string arguments;
                    // The current directory is captured here so it can be put back after the
                    // launch attempt, whatever happens during it.
                    string currentDirectory =
                        System.IO.Directory.GetCurrentDirectory()
                    ;

                    // fileName is inserted into a string-table format to build the command-line
                    // arguments for the external program.
                    arguments = string.Format( StringTable.Get(-371576964), fileName );

                    // Any exception that reaches this handler is shown in an error dialog, with a
                    // separator string and the arguments appended to the exception message.
                    try {
                        LaunchProgram(owner, arguments);
                    }
                    catch( System.Exception exception ) {
                        MessageDialog.Show(
                            owner,
                            localizer.Translate(StringTable.Get(-371548216)),
                            exception.Message + StringTable.Get(-371551719) + arguments, MessageKind.Error
                        );
                    }

                    // Runs on both the success and failure paths, because the catch above does not
                    // rethrow.
                    System.IO.Directory.SetCurrentDirectory(currentDirectory);
                }
            }

            // company is freed only inside this branch, where it was opened. totals is freed below
            // on every path.
            company.FreeQuery();
        }

        totals.FreeQuery();
        return success;
    }

    /// <summary>
    /// Builds the same tree as ExportReport from the same queries and fields and runs the same
    /// sheet pass. The only difference is the saved file name: it uses another string-table format
    /// with the company name and dates but no part of formCode. This variant therefore has no
    /// four-character requirement on formCode.
    /// </summary>
    public bool ExportReportGrouped(
        Window owner,
        string companyId,
        System.DateTime from,
        System.DateTime to,
        bool useAlternateColumn,
        string folder,
        string formCode,
        string sheetFormCode
    ) {
        InvoiceDraft declaration;
        List<TreeNode> form;
        MyQuery company, totals;
        bool success;
        List<TreeNode> header;
        long amount;
        string fileName;
        // Same setting lookup as in ExportReport, bound to two parameters of the totals query.
        string settingValue = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
        totals = connection.AddQuery(
            StringTable.Get(-371584839),
            new List<QueryParameter> {
                Parameter( StringTable.Get(-371525725), companyId ),
                Parameter( StringTable.Get(-371555533), formatter.ToQueryDate(from) ),
                Parameter( StringTable.Get(-371555533), formatter.ToQueryDate(to) ),
                Parameter( StringTable.Get(-371555533), settingValue ),
                Parameter( StringTable.Get(-371584167), settingValue )
            },
            true
        );
        // As in ExportReport, an empty totals result skips everything: no tree, no sheet files,
        // and false is returned.
        success = totals.Status;
        if( success ) {
            declaration = new InvoiceDraft();
            company = queryService.OpenByIdWithTransaction(
                companyId,
                null
            );

            // companyName stays untrimmed and taxNumber is separator-stripped, exactly as in
            // ExportReport, so both methods produce matching header and taxpayer values.
            string
                companyName = company.FieldGet(StringTable.Get(-371555588)),
                taxNumber = formatter.StripSeparators(company.FieldGet(StringTable.Get(-371585680))
            );

            declaration.SetDeclaration(StringTable.Get(-371584181));
            declaration.SetRoot( StringTable.Get(-371584228) );
            List< TreeNode >
                root = declaration.AddNode(
                    null,
                    new TreeNode( StringTable.Get(-371584304), null )
                ),
                body = declaration.AddNode(
                    root,
                    new TreeNode( StringTable.Get(-371584308), null )
                ),
                taxpayer,
                period
            ;

            header = declaration.AddNode(
                body,
                new TreeNode( StringTable.Get(-371584326), null )
            );

            declaration.AddNode( header, new TreeNode( StringTable.Get(-371584354), formCode, null ) );
            declaration.AddNode( header, new TreeNode( StringTable.Get(-371584395), StringTable.Get(-371584403), null ) );
            taxpayer = declaration.AddNode( header, new TreeNode( StringTable.Get(-371584429), null ) );

            declaration.AddNode( taxpayer, new TreeNode( StringTable.Get(-371584451), companyName, null ) );
            declaration.AddNode( taxpayer, new TreeNode( StringTable.Get(-371584477), taxNumber, null ) );

            period = declaration.AddNode(
                header,
                new TreeNode(
                    StringTable.Get(-371584441),
                    null
                )
            );

            declaration.AddNode( period, new TreeNode( StringTable.Get(-371584491), formatter.FormatDate(from), null ) );
            declaration.AddNode( period, new TreeNode( StringTable.Get(-371584485), formatter.FormatDate(to), null ) );

            form = declaration.AddNode(
                body,
                new TreeNode(
                    StringTable.Get(-371584439),
                    null
                )
            );

            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371584512), taxNumber, null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577346), companyName, null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577364), company.FieldGet(StringTable.Get(-371577382)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577396), formatter.StripSeparators( company.FieldGet(StringTable.Get(-371577414)).Trim() ), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577428), formatter.FormatDate(from), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577446), formatter.FormatDate(to), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577464), company.FieldGet(StringTable.Get(-371577498)), null ) );

            // Same 16-character split as in ExportReport: the first eight characters and the rest
            // become two nodes, plus one extra company field.
            if( formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Length >= 16 ) {
                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577496),
                        formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Substring(0, 8),
                        null
                    )
                );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577530),
                        formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585707)).Trim() ).Substring(8),
                        null
                    )
                );

                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577548), company.FieldGet(StringTable.Get(-371577566)).Trim(), null ) );
            }

            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577580), company.FieldGet(StringTable.Get(-371540030)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577598), company.FieldGet(StringTable.Get(-371540044)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577616), company.FieldGet(StringTable.Get(-371540058)).Trim(), null ) );

            // Same optional block as in ExportReport, controlled by one company field being
            // non-blank.
            if( company.FieldGet(StringTable.Get(-371577618)).Trim() != string.Empty ) {
                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577648),
                        company.FieldGet(StringTable.Get(-371577650)).Trim(),
                        null
                    )
                );

                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577680), StringTable.Get(-371577682), null ) );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577706),
                        company.FieldGet(StringTable.Get(-371577724)).Trim(),
                        null
                    )
                );

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        StringTable.Get(-371577738),
                        company.FieldGet(StringTable.Get(-371577618)).Trim(),
                        null
                    )
                );

                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577756), company.FieldGet(StringTable.Get(-371577774)).Trim(), null ) );
                declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371577788), company.FieldGet(StringTable.Get(-371577806)).Trim(), null ) );

                if( company.FieldGet(StringTable.Get(-371577820)).Trim() != string.Empty ) {
                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            StringTable.Get(-371577834),
                            company.FieldGet(StringTable.Get(-371577820)).Trim(),
                            null
                        )
                    );
                }

                if( company.FieldGet(StringTable.Get(-371577852)).Trim() != string.Empty ) {
                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            StringTable.Get(-371576842),
                            company.FieldGet(StringTable.Get(-371577852)).Trim(),
                            null
                        )
                    );
                }
            }

            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371576860), company.FieldGet(StringTable.Get(-371540044)).Trim(), null ) );
            declaration.AddNode( form, new TreeNode( nodePrefix, nodeNamespace, StringTable.Get(-371576878), formatter.FormatDate(System.DateTime.Now), null ) );

            // Same totals loop as in ExportReport: the row supplies the node name, and amounts are
            // rounded to thousands by adding 500 before integer division.
            while( totals.Status ) {
                amount =
                    ((long)totals.FieldGetDouble(StringTable.Get(-371588832)) + 500)
                    / 1000;

                declaration.AddNode(
                    form,
                    new TreeNode(
                        nodePrefix,
                        nodeNamespace,
                        totals.FieldGet(StringTable.Get(-371576896)),
                        formatter.FormatNumber((double)amount, 0),
                        null
                    )
                );

                if( totals.FieldGet(StringTable.Get(-371576910)) != string.Empty ) {
                    amount =
                        ((long)totals.FieldGetDouble(StringTable.Get(-371576924)) + 500)
                        / 1000;

                    declaration.AddNode(
                        form,
                        new TreeNode(
                            nodePrefix,
                            nodeNamespace,
                            totals.FieldGet(StringTable.Get(-371576910)),
                            formatter.FormatNumber((double)amount, 0),
                            null
                        )
                    );
                }

                totals.Skip();
            }

            // ExportReportToSheet again receives the draft and root, so partner and group sections
            // are added to this tree rather than written as text files.
            success = ExportReportToSheet(
                owner,
                companyId,
                from,
                to,
                useAlternateColumn,
                folder,
                sheetFormCode,
                declaration,
                root
            );

            if( success ) {
                // This format takes only the file-name-safe company name and the two dates. It
                // does not read formCode, unlike the ExportReport name.
                fileName =
                    System.IO.Path.Combine(
                        folder,
                        string.Format(
                            StringTable.Get(-371577008),
                            formatter.ToFileName( company.FieldGet(StringTable.Get(-371555588)).Trim() ),
                            formatter.FormatDate(from),
                            formatter.FormatDate(to)
                        )
                    )
                ;

                // Saving and the open prompt behave exactly as in ExportReport.
                success = declaration.Save( fileName, true );

                if( success &&
                    MessageDialog.Confirm(
                        owner,
                        localizer.Translate(StringTable.Get(-371523883)),
                        string.Format(
                            localizer.Translate(
                                StringTable.Get(-371576946)
                            ),
                            fileName
                        ),
                        MessageKind.Information
                    )
                ) {
                    string arguments;
                    string currentDirectory =
                        System.IO.Directory.GetCurrentDirectory()
                    ;

                    arguments = string.Format( StringTable.Get(-371576964), fileName );

                    try {
                        LaunchProgram(owner, arguments);
                    }
                    catch( System.Exception exception ) {
                        MessageDialog.Show(
                            owner,
                            localizer.Translate(StringTable.Get(-371548216)),
                            exception.Message + StringTable.Get(-371551719) + arguments, MessageKind.Error
                        );
                    }

                    // Restored after the launch attempt on both success and failure paths.
                    System.IO.Directory.SetCurrentDirectory(currentDirectory);
                }
            }

            company.FreeQuery();
        }

        // totals is released on every path before the result is returned.
        totals.FreeQuery();
        return success;
    }

    /// <summary>
    /// Builds one summary-table entry from five string-table keys, stored in the first, second,
    /// third, seventh and eighth slots. The summary row helpers take their field codes from these
    /// slots.
    /// </summary>
    private static ImportRecord SummaryField(
        int first, int second, int third, int seventh, int eighth
    ) {
        ImportRecord field = new ImportRecord();

        field.FirstText( StringTable.Get(first) );
        field.SecondText( StringTable.Get(second) );
        field.ThirdText( StringTable.Get(third) );
        field.SeventhText( StringTable.Get(seventh) );
        field.EighthText( StringTable.Get(eighth) );

        return field;
    }

    /// <summary>
    /// Parameters are listed in the order the detail row helpers write their lines: first, sixth,
    /// fourth, fifth, second, third, seventh. Each table row therefore reads left to right in
    /// output order.
    /// </summary>
    private static ImportRecord DetailField(
        int first, int sixth, int fourth, int fifth, int second, int third, int seventh
    ) {
        ImportRecord field = new ImportRecord();

        field.FirstText( StringTable.Get(first) );
        field.SixthText( StringTable.Get(sixth) );
        field.FourthText( StringTable.Get(fourth) );
        field.FifthText( StringTable.Get(fifth) );
        field.SecondText( StringTable.Get(second) );
        field.ThirdText( StringTable.Get(third) );
        field.SeventhText( StringTable.Get(seventh) );

        return field;
    }

    /// <summary>
    /// Linear search for a record with the same account id and the same record id, using ordinal
    /// string equality. Returns false for an empty list and stops at the first match. Leftover and
    /// group passes use it to avoid repeating rows already written anywhere in the current
    /// ExportReportToSheet call.
    /// </summary>
    private static bool IsProcessed(
        List< ProcessedRecord > processed,
        string accountId,
        string recordId
    ) {
        bool found = false;

        foreach( ProcessedRecord record in processed ) {
            found =
                record.AccountId() == accountId &&
                record.RecordId() == recordId
            ;

            if( found ) {
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Adds a new body under root with its own header and returns a fresh form node for one
    /// partner's or group's rows. The header holds the form code, a fixed value, taxpayer, partner
    /// and period blocks, and the partner name again. Each call adds a sibling body, so the tree
    /// gets one body per sheet section.
    /// </summary>
    private List< TreeNode > AddPartnerSection(
        InvoiceDraft draft,
        List< TreeNode > root,
        string formCode,
        MyQuery company,
        MyQuery partner,
        System.DateTime from, System.DateTime to
    ) {
        List< TreeNode >
            body =
                draft.AddNode(
                    root,
                    new TreeNode(
                        StringTable.Get( -371584308 ),
                        null
                    )
                ),
            header =
                draft.AddNode(
                    body,
                    new TreeNode(
                        StringTable.Get( -371584326 ),
                        null
                    )
                ),
            taxpayer,
            partnerNode,
            period
        ;
        string partnerTaxNumber;

        // These first two header nodes match what ExportReport writes in its own header, so every
        // body begins the same way.
        draft.AddNode( header, new TreeNode( StringTable.Get( -371584354 ), formCode, null ) );
        draft.AddNode( header, new TreeNode( StringTable.Get( -371584395 ), StringTable.Get( -371584403 ), null ) );

        taxpayer =
            draft.AddNode(
                header,
                new TreeNode(
                    StringTable.Get( -371584429 ),
                    null
                )
            )
        ;

        // The taxpayer block is read from the company query passed in, which ExportReportToSheet
        // opens with companySql. It does not come from the record ExportReport opened.
        draft.AddNode(
            taxpayer,
            new TreeNode(
                StringTable.Get(-371584451),
                company.FieldGet(StringTable.Get(-371555588)).Trim(),
                null
            )
        );

        draft.AddNode(
            taxpayer,
            new TreeNode( StringTable.Get( -371584477 ), formatter.StripSeparators( company.FieldGet(StringTable.Get(-371585680)).Trim() ), null )
        );

        // The partner block is the part that differs from ExportReport's header. It holds the
        // partner's trimmed name and its shortened tax number.
        partnerNode =
            draft.AddNode(
                header,
                new TreeNode(
                    StringTable.Get( -371570526 ),
                    null
                )
            );

        draft.AddNode(
            partnerNode,
            new TreeNode(
                StringTable.Get( -371570554 ),
                partner.FieldGet(StringTable.Get(-371546817)).Trim(),
                null
            )
        );

        // Separators are removed and the result is cut to at most eight characters. Example: an
        // 11-character stripped value keeps its first 8; a value of 8 or fewer is kept whole.
        partnerTaxNumber = formatter.StripSeparators( partner.FieldGet(StringTable.Get(-371546847)).Trim() );

        draft.AddNode(
            partnerNode,
            new TreeNode(
                StringTable.Get( -371570569 ),
                partnerTaxNumber.Length > 8
                    ?   partnerTaxNumber.Substring(0, 8)
                    :   partnerTaxNumber,
                null
            )
        );

        // The period block uses the same string-table names and FormatDate output as
        // ExportReport's period block.
        period =
            draft.AddNode(
                header,
                new TreeNode(
                    StringTable.Get( -371584441 ),
                    null
                )
            );

        draft.AddNode( period, new TreeNode( StringTable.Get( -371584491 ), formatter.FormatDate(from), null ) );
        draft.AddNode( period, new TreeNode( StringTable.Get( -371584485 ), formatter.FormatDate(to), null ) );

        // The partner's trimmed name is written a second time, directly under header and after the
        // period block.
        draft.AddNode(
            header,
            new TreeNode(
                StringTable.Get( -371570585 ),
                partner.FieldGet(StringTable.Get(-371546817)).Trim(),
                null
            )
        );

        // The returned form node becomes the nodes argument of AddSheetHeader and of every row
        // helper for this partner or group.
        return
            draft.AddNode(
                body,
                new TreeNode(
                    StringTable.Get( -371584439 ),
                    null
                )
            );
    }

    /// <summary>
    /// Has two output modes. With a null draft, each partner and group with rows gets a text file
    /// written through WriteFile. With a draft, the same rows become nodes under sections from
    /// AddPartnerSection, and the files are still opened with FileMode.Create. Returns false only
    /// when a partner file cannot be opened; that also ends the partner loop and skips the group
    /// phase. The processed list lives for the whole call, so rows written for one partner are
    /// recognised by every later check.
    /// </summary>
    public bool ExportReportToSheet(
        Window owner,
        string companyId,
        System.DateTime from,
        System.DateTime to,
        bool useAlternateColumn,
        string folder,
        string formCode,
        InvoiceDraft draft,
        List<TreeNode> root
    ) {
        // All query texts come from the string table. itemSql, openingSql and closingSql are
        // format strings that receive keyColumn in two places before they run.
        string
            partnerSql = StringTable.Get(-371577033),
            itemSql = StringTable.Get(-371578509),
            openingSql = StringTable.Get(-371577990),
            closingSql = StringTable.Get(-371579523),
            headerSql = StringTable.Get(-371579027),
            companySql = StringTable.Get(-371579091),
            entrySql = StringTable.Get(-371579138),
            groupSql = StringTable.Get(-371579333),
            invoiceByIdSql = StringTable.Get(-371580575),
            paymentSql = StringTable.Get(-371580897),
            remainingSql = StringTable.Get(-371580226)
        ;
        // success starts true, and only a failed partner-file open turns it false. opened controls
        // the partner loop. found holds the most recent processed-record check.
        bool
            success = true,
            opened,
            found
        ;

        // Collects every partner file name, including ones that later fail to open or get deleted,
        // so the group phase can skip those names.
        List<string>
            writtenFiles = new List<string>()
        ;

        // Shared by all row helpers for the whole call and never cleared. IsProcessed searches it
        // in the leftover and group passes.
        List<ProcessedRecord>
            processed = new List<ProcessedRecord>()
        ;

        // Page and row counters are 1-based and shared by reference with the row helpers, which
        // index the 36-entry field tables with row - 1. maxRows equals that size: once a counter
        // reaches it, the page advances and the row returns to 1. fileCount counts files for which
        // WriteFile wrote output.
        int
            summaryPage = 1,
            detailPage = 1,
            detailRow = 1,
            summaryRow = 1,
            maxRows = 36,
            fileCount = 0
        ;

        string
            fileName,
            sql,
            keyColumn
        ;

        BufferedFile file;

        List<string> lines, handledIds;
        List< TreeNode > sheetNodes;

        // 36 entries, one per row position on a summary page. The entry at index n gives the field
        // codes for row n + 1.
        List<ImportRecord> summaryFields = new List<ImportRecord> {
            SummaryField( -371573479, -371573491, -371573519, -371573531, -371573527 ),
            SummaryField( -371573539, -371573567, -371573579, -371573575, -371573587 ),
            SummaryField( -371573615, -371573627, -371573623, -371573635, -371573663 ),
            SummaryField( -371573675, -371573671, -371573683, -371573711, -371573723 ),
            SummaryField( -371573719, -371573731, -371573759, -371572747, -371572743 ),
            SummaryField( -371572755, -371572783, -371572795, -371572791, -371572803 ),
            SummaryField( -371572831, -371572843, -371572839, -371572851, -371572879 ),
            SummaryField( -371572891, -371572887, -371572899, -371572927, -371572939 ),
            SummaryField( -371572935, -371572947, -371572975, -371572987, -371572983 ),
            SummaryField( -371572995, -371573023, -371573035, -371573031, -371573043 ),
            SummaryField( -371573071, -371573083, -371573079, -371573091, -371573119 ),
            SummaryField( -371573131, -371573127, -371573139, -371573167, -371573179 ),
            SummaryField( -371573175, -371573187, -371573215, -371573227, -371573223 ),
            SummaryField( -371573235, -371574287, -371574299, -371574295, -371574307 ),
            SummaryField( -371574335, -371574347, -371574343, -371574355, -371574383 ),
            SummaryField( -371574395, -371574391, -371574403, -371574431, -371574443 ),
            SummaryField( -371574439, -371574451, -371574479, -371574491, -371574487 ),
            SummaryField( -371574499, -371574527, -371574539, -371574535, -371574547 ),
            SummaryField( -371574575, -371574587, -371574583, -371574595, -371574623 ),
            SummaryField( -371574635, -371574631, -371574643, -371574671, -371574683 ),
            SummaryField( -371574679, -371574691, -371574719, -371574731, -371574727 ),
            SummaryField( -371574739, -371574767, -371574779, -371574775, -371573763 ),
            SummaryField( -371573791, -371573803, -371573799, -371573811, -371573839 ),
            SummaryField( -371573851, -371573847, -371573859, -371573887, -371573899 ),
            SummaryField( -371573895, -371573907, -371573935, -371573947, -371573943 ),
            SummaryField( -371573955, -371573983, -371573995, -371573991, -371574003 ),
            SummaryField( -371574031, -371574043, -371574039, -371574051, -371574079 ),
            SummaryField( -371574091, -371574087, -371574099, -371574127, -371574139 ),
            SummaryField( -371574135, -371574147, -371574175, -371574187, -371574183 ),
            SummaryField( -371574195, -371574223, -371574235, -371574231, -371574243 ),
            SummaryField( -371574271, -371575307, -371575303, -371575315, -371575343 ),
            SummaryField( -371575355, -371575351, -371575363, -371575391, -371575403 ),
            SummaryField( -371575399, -371575411, -371575439, -371575451, -371575447 ),
            SummaryField( -371575459, -371575487, -371575499, -371575495, -371575507 ),
            SummaryField( -371575535, -371575547, -371575543, -371575555, -371575583 ),
            SummaryField( -371575595, -371575591, -371575603, -371575631, -371575643 )
        };

        // 36 entries, one per row position on a detail page. Each detail row writes seven lines,
        // one per slot, in the order DetailField lists them.
        List<ImportRecord> detailFields = new List<ImportRecord> {
            DetailField( -371575639, -371575651, -371575679, -371575691, -371575687, -371575699, -371575727 ),
            DetailField( -371575739, -371575735, -371575747, -371575775, -371575787, -371575783, -371575795 ),
            DetailField( -371574799, -371574811, -371574807, -371574819, -371574847, -371574859, -371574855 ),
            DetailField( -371574867, -371574895, -371574907, -371574903, -371574915, -371574943, -371574955 ),
            DetailField( -371574951, -371574963, -371574991, -371575003, -371574999, -371575011, -371575039 ),
            DetailField( -371575051, -371575047, -371575059, -371575087, -371575099, -371575095, -371575107 ),
            DetailField( -371575135, -371575147, -371575143, -371575155, -371575183, -371575195, -371575191 ),
            DetailField( -371575203, -371575231, -371575243, -371575239, -371575251, -371575279, -371575291 ),
            DetailField( -371575287, -371576323, -371576351, -371576363, -371576359, -371576371, -371576399 ),
            DetailField( -371576411, -371576407, -371576419, -371576447, -371576459, -371576455, -371576467 ),
            DetailField( -371576495, -371576507, -371576503, -371576515, -371576543, -371576555, -371576551 ),
            DetailField( -371576563, -371576591, -371576603, -371576599, -371576611, -371576639, -371576651 ),
            DetailField( -371576647, -371576659, -371576687, -371576699, -371576695, -371576707, -371576735 ),
            DetailField( -371576747, -371576743, -371576755, -371576783, -371576795, -371576791, -371576803 ),
            DetailField( -371576831, -371575819, -371575815, -371575827, -371575855, -371575867, -371575863 ),
            DetailField( -371575875, -371575903, -371575915, -371575911, -371575923, -371575951, -371575963 ),
            DetailField( -371575959, -371575971, -371575999, -371576011, -371576007, -371576019, -371576047 ),
            DetailField( -371576059, -371576055, -371576067, -371576095, -371576107, -371576103, -371576115 ),
            DetailField( -371576143, -371576155, -371576151, -371576163, -371576191, -371576203, -371576199 ),
            DetailField( -371576211, -371576239, -371576251, -371576247, -371576259, -371576287, -371576299 ),
            DetailField( -371576295, -371576307, -371569167, -371569179, -371569175, -371569187, -371569215 ),
            DetailField( -371569227, -371569223, -371569235, -371569263, -371569275, -371569271, -371569283 ),
            DetailField( -371569311, -371569323, -371569319, -371569331, -371569359, -371569371, -371569367 ),
            DetailField( -371569379, -371569407, -371569419, -371569415, -371569427, -371569455, -371569467 ),
            DetailField( -371569463, -371569475, -371569503, -371569515, -371569511, -371569523, -371569551 ),
            DetailField( -371569563, -371569559, -371569571, -371569599, -371569611, -371569607, -371569619 ),
            DetailField( -371569647, -371569659, -371569655, -371568643, -371568671, -371568683, -371568679 ),
            DetailField( -371568691, -371568719, -371568731, -371568727, -371568739, -371568767, -371568779 ),
            DetailField( -371568775, -371568787, -371568815, -371568827, -371568823, -371568835, -371568863 ),
            DetailField( -371568875, -371568871, -371568883, -371568911, -371568923, -371568919, -371568931 ),
            DetailField( -371568959, -371568971, -371568967, -371568979, -371569007, -371569019, -371569015 ),
            DetailField( -371569027, -371569055, -371569067, -371569063, -371569075, -371569103, -371569115 ),
            DetailField( -371569111, -371569123, -371569151, -371570187, -371570183, -371570195, -371570223 ),
            DetailField( -371570235, -371570231, -371570243, -371570271, -371570283, -371570279, -371570291 ),
            DetailField( -371570319, -371570331, -371570327, -371570339, -371570367, -371570379, -371570375 ),
            DetailField( -371570387, -371570415, -371570427, -371570423, -371570435, -371570463, -371570475 )
        };

        // company is freed at the very end on every path. Everything else in this method runs only
        // if it returns a row.
        MyQuery
            partners,
            company =
                connection
                    .AddQuery(
                        companySql,
                        new List<QueryParameter> {
                            Parameter( StringTable.Get(-371555574), companyId )
                        },
                        true
                    )
        ;

        if( company.Status ) {
            // Lists the partners for the company and period. Each partner row drives one file and
            // one pass over items, entries and leftovers.
            partners =
                connection
                    .AddQuery(
                        partnerSql,
                        new List<QueryParameter> {
                            Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(from) ),
                            Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(to) ),
                            Parameter( StringTable.Get(-371546803), companyId )
                        },
                        true
                    )
            ;

            if( partners.Status ) {
                // The wait cursor is set only when partners exist, but it is reset to null at the
                // end of the method on every path.
                System.Windows.Input.Mouse.OverrideCursor =
                    System.Windows.Input.Cursors.Wait
                ;

                // Fixed lower bound for the opening and payment lookups in the partner phase.
                // Matches are therefore searched from this date up to the report end, not from the
                // report start.
                System.DateTime
                    openingDate = new System.DateTime(2000, 1, 1)
                ;

                // Chooses the column name that is formatted into itemSql, openingSql and
                // closingSql and used as a parameter name in the opening query.
                keyColumn =
                    useAlternateColumn
                    ?   StringTable.Get(-371546891)
                    :   StringTable.Get(-371523840)
                ;

                // lines and handledIds are reused for every partner and cleared at the start and
                // end of each pass. opened starts true so the first iteration runs.
                opened = true;
                lines = new List<string>();
                handledIds = new List<string>();

                // Uses the non-short-circuit &, so both operands are always evaluated. The loop
                // ends after the last partner, or right after a file fails to open, because opened
                // is then false and the Skip below still runs.
                while( partners.Status & opened ) {
                    lines?.Clear();
                    handledIds?.Clear();

                    // Built from a string-table format with the form code, both dates, the company
                    // id and the partner name made file-name-safe, plus a suffix appended outside
                    // the format.
                    fileName =
                        System.IO.Path.Combine(
                            folder,
                            string.Format(
                                StringTable.Get(-371570471),
                                formCode,
                                formatter.FormatDate(from), formatter.FormatDate(to),
                                formatter.ToFileName(companyId), formatter.ToFileName( partners.FieldGet(StringTable.Get(-371546817)) )
                            )
                        ) + StringTable.Get(-371570497)
                    ;

                    // Recorded before opening, so the group phase never reuses this name, whether
                    // the file opened, was written or was later deleted.
                    writtenFiles.Add(fileName);
                    // FileMode.Create truncates any existing file with this name. The 512 is
                    // passed to BufferedFile as given.
                    file = new BufferedFile( fileName, 512 );
                    opened = file.Open(System.IO.FileMode.Create);

                    if( opened ) {
                        sheetNodes = null;

                        // Output text is encoded with Windows code page 1250, taken directly from
                        // CodePagesEncodingProvider.Instance.
                        file.SetEncoding(System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1250));

                        sql =
                            string.Format(
                                itemSql,
                                keyColumn,
                                keyColumn
                            )
                        ;

                        // Items for this partner in the report period. Its partner parameter uses
                        // the partner row's own field, while the entries and leftovers queries
                        // below use a different partner field.
                        MyQuery
                            items =
                                connection
                                    .AddQuery(
                                        sql,
                                        new List<QueryParameter> {
                                            Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(from) ),
                                            Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(to) ),
                                            Parameter( StringTable.Get(-371548998), companyId ),
                                            Parameter( StringTable.Get(-371546803), partners.FieldGet(StringTable.Get(-371546803)) )
                                        },
                                        true
                                    )
                        ;

                        // With no items the counters are reset and the item, opening and closing
                        // passes are skipped. Entries and leftovers still run for this partner.
                        if( items.Status ) {
                            // In draft mode a new section is added for this partner. In text mode
                            // sheetNodes stays null, and the helpers only touch it in draft mode.
                            if( draft != null ) {
                                sheetNodes =
                                    AddPartnerSection(
                                        draft,
                                        root,
                                        formCode,
                                        company,
                                        partners,
                                        from, to
                                    );
                            }

                            // Both page and row counters restart at 1 for every partner, so page
                            // numbers in lines and node names are per file.
                            summaryPage = detailPage = summaryRow = detailRow = 1;

                            // AddSheetHeader does nothing in text mode. The matching header lines
                            // are written later by WriteFile.
                            AddSheetHeader(
                                draft,
                                sheetNodes,
                                company,
                                partners.FieldGet(StringTable.Get(-371546817)).Trim(),
                                formatter.StripSeparators(
                                    partners.FieldGet(StringTable.Get(-371546847)).Trim()
                                ),
                                from, to
                            );

                            // Walks every item row. Only rows whose tested field is empty produce
                            // output; other rows are skipped without a line or a processed record.
                            while( items.Status ) {
                                if( items.FieldGet(StringTable.Get(-371570604)) == string.Empty ) {
                                    sql =
                                        string.Format(
                                            openingSql,
                                            keyColumn,
                                            keyColumn
                                        )
                                    ;

                                    // Looks for rows between openingDate and the report end whose
                                    // keyColumn equals this item's record id. The helpers read
                                    // only the current, first row of matches.
                                    MyQuery
                                        matches =
                                            connection
                                                .AddQuery(
                                                    sql,
                                                    new List<QueryParameter> {
                                                        Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(openingDate) ),
                                                        Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(to) ),
                                                        Parameter( StringTable.Get(-371548998), companyId ),
                                                        Parameter( keyColumn, items.FieldGet(StringTable.Get(-371570618)) )
                                                    },
                                                    true
                                                )
                                    ;

                                    // With a match, the item gets a summary row plus two detail
                                    // rows, its own and the match's, each tagged with a different
                                    // string-table kind. Detail overflow is checked once after the
                                    // pair. Example: detailRow 35 uses entries 35 and 36, ends at
                                    // 37, and the detail page advances.
                                    if( matches.Status ) {
                                        AddEntrySummaryRow(
                                            summaryFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            partners.FieldGet(StringTable.Get(-371546847)),
                                            items,
                                            ref summaryPage,
                                            ref summaryRow,
                                            draft,
                                            sheetNodes
                                        );

                                        AddEntryDetailRow(
                                            detailFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            partners.FieldGet(StringTable.Get(-371546847)),
                                            items,
                                            StringTable.Get(-371588832),
                                            ref detailPage,
                                            ref detailRow,
                                            draft,
                                            sheetNodes
                                        );

                                        AddEntryDetailRow(
                                            detailFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            partners.FieldGet(StringTable.Get(-371546847)),
                                            matches,
                                            StringTable.Get(-371570634),
                                            ref detailPage,
                                            ref detailRow,
                                            draft,
                                            sheetNodes
                                        );

                                        if( maxRows <= detailRow ) {
                                            detailPage++;
                                            detailRow = 1;
                                        }
                                    }
                                    else {
                                        // Without a match, only the summary row is added, and the
                                        // summary page rolls over once summaryRow reaches 36.
                                        AddEntrySummaryRow(
                                            summaryFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            partners.FieldGet(StringTable.Get(-371546847)),
                                            items,
                                            ref summaryPage,
                                            ref summaryRow,
                                            draft,
                                            sheetNodes
                                        );

                                        if( maxRows <= summaryRow ) {
                                            summaryPage++;
                                            summaryRow = 1;
                                        }
                                    }

                                    // matches is freed for both outcomes before the next item.
                                    matches.FreeQuery();
                                }

                                items.Skip();
                            }

                            // Runs after all items for this partner, with keyColumn formatted in,
                            // and is freed whether or not it returned rows.
                            MyQuery
                                closing =
                                    connection
                                        .AddQuery(
                                            string.Format(
                                                closingSql,
                                                keyColumn,
                                                keyColumn
                                            ),
                                            new List<QueryParameter> {
                                                Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(from) ),
                                                Parameter( StringTable.Get(-371548683), formatter.ToQueryDate(to) ),
                                                Parameter( StringTable.Get(-371548998), companyId ),
                                                Parameter( StringTable.Get(-371546803), partners.FieldGet(StringTable.Get(-371546803)) )
                                            },
                                            true
                                        )
                            ;

                            if( closing.Status ) {
                                while( closing.Status ) {
                                    // Skips closing rows whose tested field value is already in
                                    // handledIds, that is, equal to an id recorded by an earlier
                                    // helper call for this partner.
                                    if( ! handledIds.Contains( closing.FieldGet(StringTable.Get(-371570604)) ) ) {
                                        AddEntryDetailRow(
                                            detailFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            partners.FieldGet(StringTable.Get(-371546847)),
                                            closing,
                                            StringTable.Get(-371570634),
                                            ref detailPage,
                                            ref detailRow,
                                            draft,
                                            sheetNodes
                                        );

                                        if( maxRows <= detailRow ) {
                                            detailPage++;
                                            detailRow = 1;
                                        }
                                    }

                                    closing.Skip();
                                }
                            }

                            closing.FreeQuery();
                        }
                        else {
                            // Keeps the counters at 1 when there were no items, so the entry and
                            // leftover passes start on page one.
                            summaryPage = detailPage = summaryRow = detailRow = 1;
                        }

                        items.FreeQuery();

                        // Runs for every partner whose file opened, whether or not items were
                        // found.
                        MyQuery
                            entries =
                                connection
                                    .AddQuery(
                                        entrySql,
                                        new List<QueryParameter> {
                                            Parameter( StringTable.Get(-371532421), companyId ),
                                            Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(from) ),
                                            Parameter( StringTable.Get(-371532609), formatter.ToQueryDate(to) ),
                                            Parameter( StringTable.Get(-371570655), partners.FieldGet(StringTable.Get(-371531554)) )
                                        },
                                        true
                                    )
                        ;

                        if( entries.Status ) {
                            while( entries.Status ) {
                                // Looks up the invoice named by the current entry. If none is
                                // found the entry adds nothing, and invoice is still freed below.
                                MyQuery
                                    invoice =
                                        connection
                                            .AddQuery(
                                                invoiceByIdSql,
                                                new List<QueryParameter> {
                                                    Parameter( StringTable.Get(-371533578), companyId ),
                                                    Parameter( StringTable.Get(-371570669), entries.FieldGet(StringTable.Get(-371570683)) )
                                                },
                                                true
                                            )
                                ;

                                if( invoice.Status ) {
                                    // Payments for this invoice between openingDate and the report
                                    // end, restricted to this partner.
                                    MyQuery
                                        matches =
                                            connection
                                                .AddQuery(
                                                    paymentSql,
                                                    new List<QueryParameter> {
                                                        Parameter( StringTable.Get(-371533578), companyId ),
                                                        Parameter( StringTable.Get(-371569673), invoice.FieldGet(StringTable.Get(-371569671)) ),
                                                        Parameter( StringTable.Get(-371570655), partners.FieldGet(StringTable.Get(-371531554)) ),
                                                        Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(openingDate) ),
                                                        Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(to) )
                                                    },
                                                    true
                                                )
                                    ;

                                    if( matches.Status ) {
                                        // The account id recorded for this invoice comes from the
                                        // entry row, not from the partner row.
                                        AddInvoiceSummaryRow(
                                            summaryFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            entries.FieldGet(StringTable.Get(-371546847)),
                                            invoice,
                                            ref summaryPage,
                                            ref summaryRow,
                                            draft,
                                            sheetNodes
                                        );

                                        // With a payment, the invoice detail row and the payment
                                        // detail row follow the summary row, tagged with two
                                        // different string-table kinds. The detail page is checked
                                        // once after both rows.
                                        AddInvoiceDetailRow(
                                            detailFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            entries.FieldGet(StringTable.Get(-371546847)),
                                            invoice,
                                            StringTable.Get(-371588832),
                                            ref detailPage,
                                            ref detailRow,
                                            draft,
                                            sheetNodes
                                        );

                                        AddInvoiceDetailRow(
                                            detailFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            entries.FieldGet(StringTable.Get(-371546847)),
                                            matches,
                                            StringTable.Get(-371570634),
                                            ref detailPage,
                                            ref detailRow,
                                            draft,
                                            sheetNodes
                                        );

                                        if( maxRows <= detailRow ) {
                                            detailPage++;
                                            detailRow = 1;
                                        }
                                    }
                                    else {
                                        // With no payment, only the summary row is written, and
                                        // summary overflow is checked.
                                        AddInvoiceSummaryRow(
                                            summaryFields,
                                            lines,
                                            handledIds,
                                            processed,
                                            entries.FieldGet(StringTable.Get(-371546847)),
                                            invoice,
                                            ref summaryPage,
                                            ref summaryRow,
                                            draft,
                                            sheetNodes
                                        );

                                        if( maxRows <= summaryRow ) {
                                            summaryPage++;
                                            summaryRow = 1;
                                        }
                                    }

                                    matches.FreeQuery();
                                }

                                // invoice is freed whether or not it was found; matches was
                                // already freed inside the branch.
                                invoice.FreeQuery();
                                entries.Skip();
                            }
                        }

                        entries.FreeQuery();

                        // Rows for this partner in the report period that the earlier passes may
                        // not have written.
                        MyQuery leftovers =
                            connection
                                .AddQuery(
                                    remainingSql,
                                    new List<QueryParameter> {
                                        Parameter( StringTable.Get(-371533578), companyId ),
                                        Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(from) ),
                                        Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(to) ),
                                        Parameter( StringTable.Get(-371570655), partners.FieldGet(StringTable.Get(-371531554)) )
                                    },
                                    true
                                )
                        ;

                        if( leftovers.Status ) {
                            while( leftovers.Status ) {
                                // Leftover rows already recorded anywhere in this call under the
                                // same account and record id are left out. The rest get a detail
                                // row tagged with another string-table kind.
                                found =
                                    IsProcessed(
                                        processed,
                                        leftovers.FieldGet(StringTable.Get(-371546847)),
                                        leftovers.FieldGet(StringTable.Get(-371569671))
                                    )
                                ;

                                if( ! found ) {
                                    AddInvoiceDetailRow(
                                        detailFields,
                                        lines,
                                        handledIds,
                                        processed,
                                        leftovers.FieldGet(StringTable.Get(-371546847)),
                                        leftovers,
                                        StringTable.Get(-371549568),
                                        ref detailPage,
                                        ref detailRow,
                                        draft,
                                        sheetNodes
                                    );

                                    if( maxRows <= detailRow ) {
                                        detailPage++;
                                        detailRow = 1;
                                    }
                                }

                                leftovers.Skip();
                            }
                        }

                        leftovers.FreeQuery();

                        // A counter still at row 1 means the current page received nothing, so
                        // that page is not counted. Example: exactly 36 summary rows roll over to
                        // page 2, row 1, and one page is reported. No rows at all gives page 1,
                        // row 1, and 0 pages.
                        if( summaryRow == 1 ) {
                            summaryPage--;
                        }

                        if( detailRow == 1 ) {
                            detailPage--;
                        }

                        // Text mode only. headerSql is passed where WriteFile expects its partner
                        // query, and the partner row's id field is passed as the partner id.
                        if( draft == null ) {
                            WriteFile(
                                file,
                                lines,
                                ref fileCount,
                                formCode,
                                summaryPage,
                                detailPage,
                                companyId, companySql,
                                headerSql,
                                from, to,
                                partners.FieldGet(StringTable.Get(-371546803))
                            );
                        }

                        // When neither kind of page has rows, the file is closed and deleted. A
                        // partner with at least one row keeps its file in either mode.
                        if( summaryPage == 0 &&
                            detailPage == 0
                        ) {
                            file.Close();
                            ArchiveService.DeleteFile(fileName);
                        }

                        // Cleared so the next partner starts with no lines and no handled ids.
                        lines?.Clear();
                        handledIds?.Clear();
                    }
                    else {
                        // Reports the file that could not be opened. No queries for this partner
                        // are run.
                        MessageDialog.Show(
                            owner,
                            localizer.Translate(StringTable.Get(-371548216)),
                            string.Format(
                                localizer.Translate(StringTable.Get(-371569685)),
                                fileName
                            ),
                            MessageKind.Error
                        );

                        // Set after the dialog. The loop condition then stops the partner pass,
                        // and the group phase is skipped.
                        success = false;
                    }

                    // Closed at the end of every partner iteration, before moving to the next
                    // partner row.
                    file.Close();
                    partners.Skip();
                }

                lines?.Clear();
                handledIds?.Clear();
            }

            // partners is freed whether or not it had rows.
            partners.FreeQuery();

            // The group phase runs only if every partner file opened.
            if( success ) {
                MyQuery
                    groups =
                        connection
                            .AddQuery(
                                groupSql,
                                new List<QueryParameter> {
                                    Parameter( StringTable.Get(-371532421), companyId ),
                                    Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(from) ),
                                    Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(to) )
                                },
                                true
                            )
                ;

                if( groups.Status ) {
                    // Created once and kept across all groups; every row helper in this phase
                    // appends to it.
                    List< string >
                        groupHandledIds = new List< string >();

                    // Each pass of this loop handles one contiguous run of rows sharing a group
                    // id. The inner loop advances groups itself; the outer loop only skips a row
                    // when the name is taken or the file fails to open.
                    while( groups.Status ) {
                        List< string >
                            groupLines = new List< string >();

                        // Same name format as the partner files, filled from the group row, so a
                        // group whose name matches an earlier partner file is skipped below.
                        fileName =
                            System.IO.Path.Combine(
                                folder,
                                string.Format(
                                    StringTable.Get(-371570471),
                                    formCode,
                                    formatter.FormatDate(from), formatter.FormatDate(to),
                                    formatter.ToFileName(companyId), formatter.ToFileName( groups.FieldGet(StringTable.Get(-371546817)) )
                                )
                            ) + StringTable.Get(-371570497)
                        ;

                        // Names already used in the partner phase are skipped by advancing a
                        // single row.
                        if( ! writtenFiles.Contains(fileName) ) {
                            MyQuery invoice, matches, leftovers;
                            BufferedFile groupFile = new BufferedFile( fileName, 512 );

                            // If the group file cannot be opened, one row is skipped and the pass
                            // continues, with no message and no change to success.
                            if( groupFile.Open(System.IO.FileMode.Create) ) {
                                List< TreeNode > groupNodes = null;

                                if( draft != null ) {
                                    groupNodes =
                                        AddPartnerSection(
                                            draft,
                                            root,
                                            formCode,
                                            company,
                                            groups,
                                            from, to
                                        );
                                }

                                // Counters restart at 1 for each group file, just as they do for
                                // each partner.
                                summaryPage = detailPage = summaryRow = detailRow = 1;

                                AddSheetHeader(
                                    draft,
                                    groupNodes,
                                    company,
                                    groups.FieldGet(StringTable.Get(-371546817)).Trim(),
                                    formatter.StripSeparators(
                                        groups.FieldGet(StringTable.Get(-371546847)).Trim()
                                    ),
                                    from, to
                                );

                                // Read from the first row of the run before the inner loop moves
                                // on. groupKey is later passed to WriteFile as the partner id,
                                // groupAccount to the leftover rows, and groupId marks where the
                                // run ends.
                                string groupKey =
                                    groups.FieldGet(StringTable.Get(-371525667))
                                ;

                                string groupAccount =
                                    groups.FieldGet(StringTable.Get(-371546847))
                                ;

                                string groupId =
                                    groups.FieldGet(StringTable.Get(-371570655))
                                ;

                                // Gathers rows while the group id stays the same. Rows of one
                                // group must be adjacent in the result, because a later
                                // non-adjacent row starts a new run with its own file pass.
                                while( groups.Status &&
                                    groupId == groups.FieldGet(StringTable.Get(-371570655))
                                ) {
                                    // Looks up the invoice named by the group row. Every row
                                    // advances through Skip below, whether or not an invoice is
                                    // found.
                                    invoice =
                                        connection
                                            .AddQuery(
                                                invoiceByIdSql,
                                                new List<QueryParameter> {
                                                    Parameter( StringTable.Get(-371533578), companyId ),
                                                    Parameter( StringTable.Get(-371570669), groups.FieldGet(StringTable.Get(-371570683)) )
                                                },
                                                true
                                            )
                                    ;

                                    if( invoice.Status ) {
                                        // Invoices already recorded, for example during the
                                        // partner phase, are not written again for the group.
                                        found =
                                            IsProcessed(
                                                processed,
                                                groups.FieldGet(StringTable.Get(-371546847)),
                                                invoice.FieldGet(StringTable.Get(-371569671))
                                            )
                                        ;

                                        if( ! found ) {
                                            // Payments here are searched from the report start,
                                            // not from openingDate as in the partner phase.
                                            matches =
                                                connection
                                                    .AddQuery(
                                                        paymentSql,
                                                        new List<QueryParameter> {
                                                            Parameter( StringTable.Get(-371533578), companyId ),
                                                            Parameter( StringTable.Get(-371569673), invoice.FieldGet( StringTable.Get(-371569671) ) ),
                                                            Parameter( StringTable.Get(-371570655), groups.FieldGet(StringTable.Get(-371531554)) ),
                                                            Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(from) ),
                                                            Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(to) )
                                                        },
                                                        true
                                                    )
                                            ;

                                            if( matches.Status ) {
                                                // Row handling mirrors the partner phase but writes
                                                // into groupLines and groupHandledIds and under
                                                // groupNodes.
                                                AddInvoiceSummaryRow(
                                                    summaryFields,
                                                    groupLines,
                                                    groupHandledIds,
                                                    processed,
                                                    groups.FieldGet(StringTable.Get(-371546847)),
                                                    invoice,
                                                    ref summaryPage,
                                                    ref summaryRow,
                                                    draft,
                                                    groupNodes
                                                );

                                                AddInvoiceDetailRow(
                                                    detailFields,
                                                    groupLines,
                                                    groupHandledIds,
                                                    processed,
                                                    groups.FieldGet(StringTable.Get(-371546847)),
                                                    invoice,
                                                    StringTable.Get(-371588832),
                                                    ref detailPage,
                                                    ref detailRow,
                                                    draft,
                                                    groupNodes
                                                );

                                                AddInvoiceDetailRow(
                                                    detailFields,
                                                    groupLines,
                                                    groupHandledIds,
                                                    processed,
                                                    groups.FieldGet(StringTable.Get(-371546847)),
                                                    matches,
                                                    StringTable.Get(-371570634),
                                                    ref detailPage,
                                                    ref detailRow,
                                                    draft,
                                                    groupNodes
                                                );

                                                if( maxRows <= detailRow ) {
                                                    detailPage++;
                                                    detailRow = 1;
                                                }
                                            }
                                            else {
                                                AddInvoiceSummaryRow(
                                                    summaryFields,
                                                    groupLines,
                                                    groupHandledIds,
                                                    processed,
                                                    groups.FieldGet(StringTable.Get(-371546847)),
                                                    invoice,
                                                    ref summaryPage,
                                                    ref summaryRow,
                                                    draft,
                                                    groupNodes
                                                );

                                                if( maxRows <= summaryRow ) {
                                                    summaryPage++;
                                                    summaryRow = 1;
                                                }
                                            }

                                            // matches is released through the connection, and only
                                            // on the branch that opened it.
                                            connection.FreeQuery(matches);
                                        }
                                    }

                                    // invoice is released through the connection for every group
                                    // row, found or not.
                                    connection.FreeQuery(invoice);
                                    groups.Skip();
                                }

                                // found is reset before the leftover check, so its final value
                                // reflects only this group.
                                found = false;
                                // Leftover rows for this group id in the report period.
                                leftovers =
                                    connection
                                        .AddQuery(
                                            remainingSql,
                                            new List<QueryParameter> {
                                                Parameter( StringTable.Get(-371533578), companyId ),
                                                Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(from) ),
                                                Parameter( StringTable.Get(-371570625), formatter.ToQueryDate(to) ),
                                                Parameter( StringTable.Get(-371570655), groupId )
                                            },
                                            true
                                        )
                                ;

                                if( leftovers.Status ) {
                                    while( leftovers.Status ) {
                                        // After this loop, found holds the result for the last
                                        // leftover row only.
                                        found =
                                            IsProcessed(
                                                processed,
                                                leftovers.FieldGet(StringTable.Get(-371546847)),
                                                leftovers.FieldGet(StringTable.Get(-371569671))
                                            )
                                        ;

                                        if( ! found ) {
                                            // Leftover detail rows are recorded under
                                            // groupAccount, read from the first row of the run.
                                            AddInvoiceDetailRow(
                                                detailFields,
                                                groupLines,
                                                groupHandledIds,
                                                processed,
                                                groupAccount,
                                                leftovers,
                                                StringTable.Get(-371570634),
                                                ref detailPage,
                                                ref detailRow,
                                                draft,
                                                groupNodes
                                            );

                                            if( maxRows <= detailRow ) {
                                                detailPage++;
                                                detailRow = 1;
                                            }
                                        }

                                        leftovers.Skip();
                                    }
                                }
                                else {
                                    // With no leftover rows, found instead records whether any
                                    // processed record carries this group's account.
                                    foreach( ProcessedRecord record in processed ) {
                                        found =
                                            record.AccountId() ==
                                                groupAccount;

                                        if( found ) {
                                            break;
                                        }
                                    }
                                }

                                connection.FreeQuery(leftovers);

                                // Empty trailing pages are not counted, as in the partner phase.
                                if( summaryRow == 1 ) {
                                    summaryPage--;
                                }

                                if( detailRow == 1 ) {
                                    detailPage--;
                                }

                                // Only a group that produced text lines is written. In draft mode
                                // groupLines always stays empty, so the else path runs for every
                                // group.
                                if( groupLines.Count > 0 ) {
                                    if( draft == null ) {
                                        WriteFile(
                                            groupFile,
                                            groupLines,
                                            ref fileCount,
                                            formCode,
                                            summaryPage,
                                            detailPage,
                                            companyId, companySql,
                                            headerSql,
                                            from, to,
                                            groupKey
                                        );
                                    }
                                }
                                else {
                                    groupFile.Close();

                                    // The group file is deleted only when found is false,
                                    // according to whichever rule set found above.
                                    if( ! found ) {
                                        ArchiveService.DeleteFile(fileName);
                                    }
                                }
                            }
                            else {
                                // An unopened group file advances one row only; the remaining rows
                                // of the run start a new pass.
                                groups.Skip();
                            }

                            // Closed for every group whose name was not already taken, after the
                            // branch above has run.
                            groupFile.Close();
                        }
                        else {
                            groups.Skip();
                        }
                    }
                }

                connection.FreeQuery(groups);

                // The summary message with fileCount is shown only in text mode, and only when the
                // group phase ran.
                if( draft == null ) {
                    MessageDialog.Show(
                        owner,
                        localizer.Translate(
                            StringTable.Get(-371523883)
                        ),
                        string.Format(
                            localizer.Translate(
                                StringTable.Get(-371569703)
                            ),
                            fileCount
                        ),
                        MessageKind.Information
                    );
                }
            }
        }

        // Runs on every path, including when company or partners returned nothing.
        System.Windows.Input.Mouse.OverrideCursor = null;

        // company was opened at the start of the method and is released last.
        company.FreeQuery();
        return success;
    }

    /// <summary>
    /// In draft mode only, adds six header nodes for page one of a sheet: company tax number,
    /// company name, partner tax number cut to eight characters, partner name, and the two dates.
    /// Node names come from string-table formats filled with PadNumber(1, 4). In text mode the
    /// method does nothing.
    /// </summary>
    private void AddSheetHeader(
        InvoiceDraft draft,
        List< TreeNode > nodes,
        MyQuery company,
        string partnerName, string partnerTaxNumber,
        System.DateTime from, System.DateTime to
    ) {
        if( draft != null ) {
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569737),
                        formatter.PadNumber(1, 4)
                    ),
                    formatter.StripSeparators(company.FieldGet(StringTable.Get(-371585680)).Trim() ),
                    null
                )
            ); 

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569756),
                        formatter.PadNumber(1, 4)
                    ),
                    company.FieldGet(StringTable.Get(-371555588)).Trim(),
                    null
                )
            ); 

            // A partner tax number longer than eight characters is cut to its first eight; shorter
            // values are kept whole, as in AddPartnerSection.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569771),
                        formatter.PadNumber(1, 4)
                    ),
                    partnerTaxNumber.Length > 8
                        ?   partnerTaxNumber.Substring(0, 8)
                        :   partnerTaxNumber,
                    null
                )
            ); 

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569790),
                        formatter.PadNumber(1, 4)
                    ),
                    partnerName,
                    null
                )
            ); 

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569805),
                        formatter.PadNumber(1, 4)
                    ),
                    formatter.FormatDate(from),
                    null
                )
            ); 

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371569824),
                        formatter.PadNumber(1, 4)
                    ),
                    formatter.FormatDate(to),
                    null
                )
            ); 
        }
    }

    /// <summary>
    /// Writes one text file: five count lines, six partner lines, then the collected row lines.
    /// Nothing is written when both page counts are zero. The partner data is re-read through the
    /// query passed as partnerSql, with partnerId and companyId. If the company or partner lookup
    /// returns no row, only the count lines are written.
    /// </summary>
    private void WriteFile(
        BufferedFile file,
        List< string > lines,
        ref int fileCount,
        string formCode,
        int summaryPages,
        int detailPages,
        string companyId, string companySql, string partnerSql,
        System.DateTime from, System.DateTime to,
        string partnerId
    ) {
        if( summaryPages > 0 || detailPages > 0 ) {
            // fileCount rises before anything is written, so it also counts files whose lookups
            // below find no row.
            fileCount++;

            // Every header line goes through a string-table format and is written in full with
            // Write(line, 0, line.Length).
            string
                line =
                    string.Format(StringTable.Get(-371569839), formCode);

            file.Write(line, 0, line.Length);

            // The value written is lines.Count + summaryPages + 9. Example: 40 row lines and 2
            // summary pages give 51.
            line =
                string.Format(
                    StringTable.Get(-371569846),
                    lines.Count + summaryPages + 9
                )
            ;

            file.Write(line, 0, line.Length);

            // Total pages are the summary pages plus the detail pages, both already reduced for
            // empty trailing pages.
            line =
                string.Format(
                    StringTable.Get(-371569885),
                    summaryPages + detailPages
                )
            ;

            file.Write(line, 0, line.Length);

            line = string.Format(StringTable.Get(-371569914), summaryPages);
            file.Write(line, 0, line.Length);

            line = string.Format(StringTable.Get(-371569935), detailPages);
            file.Write(line, 0, line.Length);

            // company is looked up again with companySql. The partner query runs only if it
            // returns a row.
            MyQuery
                company =
                    connection
                        .AddQuery(
                            companySql,
                            new List<QueryParameter> {
                                Parameter( StringTable.Get(-371555574), companyId )
                            },
                            true
                        )
            ;

            if( company.Status ) {
                MyQuery
                    partner =
                        connection
                            .AddQuery(
                                partnerSql,
                                new List<QueryParameter> {
                                    Parameter( StringTable.Get(-371525667), partnerId ),
                                    Parameter( StringTable.Get(-371527089), companyId )
                                },
                                true
                            )
                ;

                if( partner.Status ) {
                    line =
                        string.Format(
                            StringTable.Get(-371569962),
                            partner.FieldGet(StringTable.Get(-371546817)).Trim()
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    // One string-table substring is removed from the partner tax number. If more
                    // than eight characters remain, the first eight are written; otherwise an
                    // empty value is written. Example: 11 remaining characters write 8, while
                    // exactly 8 write nothing.
                    line =
                        string.Format(
                            StringTable.Get(-371569980),
                            partner.FieldGet
                                (
                                    StringTable.Get(-371546847)
                                ).Replace(
                                    StringTable.Get(
                                        -371548739
                                    ),
                                    string.Empty
                                ).Length > 8
                            ?   partner.FieldGet
                                    (
                                        StringTable.Get(-371546847)
                                    ).Replace(
                                        StringTable.Get(
                                            -371548739
                                        ),
                                        string.Empty
                                    ).Substring(
                                        0, 8
                                    )
                            :   string.Empty
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    // The partner's trimmed name is written a second time, with another format.
                    line =
                        string.Format(
                            StringTable.Get(-371569998),
                            partner.FieldGet(StringTable.Get(-371546817)).Trim()
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    line =
                        string.Format(
                            StringTable.Get(-371570016),
                            formatter.FormatDate(from)
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    line =
                        string.Format(
                            StringTable.Get(-371570018),
                            formatter.FormatDate(to)
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    // Same shortened tax value as above, under a third format.
                    line =
                        string.Format(
                            StringTable.Get(-371570036),
                            partner.FieldGet
                                (
                                    StringTable.Get(-371546847)
                                ).Replace(
                                    StringTable.Get(
                                        -371548739
                                    ),
                                    string.Empty
                                ).Length > 8
                            ?   partner.FieldGet
                                    (
                                        StringTable.Get(-371546847)
                                    ).Replace(
                                        StringTable.Get(
                                            -371548739
                                        ),
                                        string.Empty
                                    ).Substring(
                                        0, 8
                                    )
                            :   string.Empty
                        )
                    ;

                    file.Write(line, 0, line.Length);

                    // The row lines follow in the order the helpers added them; each one was
                    // already built from lineFormat.
                    foreach( string text in lines ) {
                        file.Write(text, 0, text.Length);
                    }
                }

                partner.FreeQuery();
            }

            company.FreeQuery();
        }
    }

    /// <summary>
    /// Adds one detail row for the current row of source. It records the row as processed under
    /// accountId and in handledIds, then writes seven values. In text mode these are lines keyed by
    /// the detail table entry for this row; in draft mode they are nodes named by page and row.
    /// kind is written as given. row advances by one, and page rollover is left to the caller.
    /// </summary>
    private void AddInvoiceDetailRow(
        List< ImportRecord > fields,
        List< string > lines, List< string > handledIds,
        List< ProcessedRecord > processed,
        string accountId,
        MyQuery source, string kind,
        ref int page, ref int row,
        InvoiceDraft draft, List< TreeNode > nodes
    ) {
        long firstAmount, secondAmount;

        // The sign of the first amount decides the rounding offset for both amounts, so halves
        // round away from zero. Example: -2,500 gives (-2,500 - 500) / 1000 = -3, while -2,499.6
        // truncates to -2,499 and gives -2. A positive second amount with a negative first, such
        // as 1,200, gives (1,200 - 500) / 1000 = 0.
        if( source.FieldGetDouble(StringTable.Get(-371581561)) < 0 ) {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371581561
                    )
                ) - 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371570054
                    )
                ) - 500)
                / 1000;
        }
        else {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371581561
                    )
                ) + 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371570054
                    )
                ) + 500)
                / 1000;
        }

        // Recorded before any output, so later IsProcessed and handledIds checks see the row in
        // both modes.
        ProcessedRecord
            record = new ProcessedRecord();

        record.AccountId(accountId);

        record.RecordId
            (
                source.FieldGet(
                    StringTable.Get(
                        -371569671
                    )
                )
            )
        ;

        processed.Add(record);

        // handledIds receives the same record id. The closing pass compares it against another
        // column of its rows.
        handledIds.Add(
            source.FieldGet(
                StringTable.Get(
                    -371569671
                )
            )
        );

        // Text mode indexes fields[row - 1], so row must stay between 1 and 36 for the 36-entry
        // tables.
        if( draft == null ) {
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FirstText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371569671
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SixthText(),
                    page,
                    kind
                )
            );

            // Seven lines per row, in the slot order DetailField was built with, each prefixed
            // with the current page number.
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FourthText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371569673
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FifthText(),
                    page,
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371570080
                            )
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SecondText(),
                    page,
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371570094
                            )
                        )
                    )
                )
            );

            // The amounts are written as raw longs, without the number formatting used for nodes.
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].ThirdText(),
                    page,
                    firstAmount
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SeventhText(),
                    page,
                    secondAmount
                )
            );
        }
        else {
            // In draft mode, node names use the page padded to four digits and the row number as
            // passed.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570108),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    source.FieldGet(
                        StringTable.Get(
                            -371569671
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570126),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    kind,
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570144),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    source.FieldGet(
                        StringTable.Get(-371569673)
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570146),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(-371570080)
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570164),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(-371570094)
                        )
                    ),
                    null
                )
            );

            // Draft amounts go through FormatNumber with zero decimals, unlike the raw longs in
            // text mode.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571206),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    formatter.FormatNumber((double)firstAmount, 0),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571224),
                        formatter.PadNumber(page, 4),
                        row
                    ),
                    formatter.FormatNumber((double)secondAmount, 0),
                    null
                )
            );
        }

        // Advances after both modes, so the caller's next row uses the next table entry.
        row++;
    }

    /// <summary>
    /// Summary counterpart of AddInvoiceDetailRow. It uses the same rounding and the same processed
    /// and handledIds records, but writes four values: record id, one date and the two rounded
    /// amounts.
    /// </summary>
    private void AddInvoiceSummaryRow(
        List< ImportRecord > fields,
        List< string > lines, List< string > handledIds,
        List< ProcessedRecord > processed,
        string accountId,
        MyQuery source,
        ref int page, ref int row,
        InvoiceDraft draft, List< TreeNode > nodes
    ) {
        long firstAmount, secondAmount;

        // Same sign-dependent rounding as the detail helper: the first amount's sign chooses -500
        // or +500 for both amounts.
        if( source.FieldGetDouble(StringTable.Get(-371581561)) < 0 ) {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371581561
                    )
                ) - 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371570054
                    )
                ) - 500)
                / 1000;
        }
        else {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371581561
                    )
                ) + 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371570054
                    )
                ) + 500)
                / 1000;
        }

        // Recorded before output, so a summary row alone is enough for later leftover checks to
        // skip this record.
        ProcessedRecord
            record = new ProcessedRecord();

        record.AccountId(accountId);

        record.RecordId
            (
                source.FieldGet(
                    StringTable.Get(
                        -371569671
                    )
                )
            )
        ;

        processed.Add(record);

        handledIds.Add(
            source.FieldGet(
                StringTable.Get(
                    -371569671
                )
            )
        );

        // Text mode uses the first, second, third and seventh slots of the summary table entry for
        // this row.
        if( draft == null ) {
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FirstText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371569671
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SecondText(),
                    page,
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371570094
                            )
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].ThirdText(),
                    page,
                    firstAmount
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SeventhText(),
                    page,
                    secondAmount
                )
            );
        }
        else {
            // Summary node names pad both page and row to four digits.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571258),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    source.FieldGet(
                        StringTable.Get(
                            -371569671
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571276),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371570094
                            )
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571294),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)firstAmount, 0),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571312),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)secondAmount, 0),
                    null
                )
            );
        }

        // Summary rows advance their own counter, which is separate from the detail counter.
        row++;
    }

    /// <summary>
    /// Detail row for entry-style sources: items, opening matches and closing rows. It follows the
    /// invoice detail helper but reads amounts, record id, tested id and dates from other columns,
    /// and pads the row number in node names.
    /// </summary>
    private void AddEntryDetailRow(
        List< ImportRecord > fields,
        List< string > lines, List< string > handledIds,
        List< ProcessedRecord > processed,
        string accountId,
        MyQuery source,
        string kind,
        ref int page, ref int row,
        InvoiceDraft draft, List< TreeNode > nodes
    ) {
        long firstAmount, secondAmount;

        // Rounding is chosen from the sign of this source's first amount column and applied to
        // both amounts.
        if( source.FieldGetDouble(StringTable.Get(-371546767)) < 0 ) {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546767
                    )
                ) - 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546781
                    )
                ) - 500)
                / 1000;
        }
        else {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546767
                    )
                ) + 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546781
                    )
                ) + 500)
                / 1000;
        }

        ProcessedRecord
            record = new ProcessedRecord();

        record.AccountId(accountId);

        // The record id comes from the column the opening query matches on keyColumn, and it is
        // what IsProcessed later compares.
        record.RecordId
            (
                source.FieldGet(
                    StringTable.Get(
                        -371570618
                    )
                )
            )
        ;

        processed.Add(record);

        handledIds.Add(
            source.FieldGet(
                StringTable.Get(
                    -371570618
                )
            )
        );

        // Text mode writes seven lines: record id, kind, the tested id column, two dates and two
        // amounts.
        if( draft == null ) {
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FirstText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371570618
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SixthText(),
                    page,
                    kind
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FourthText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371570604
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FifthText(),
                    page,
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371546914
                            )
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SecondText(),
                    page,
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371546944
                            )
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].ThirdText(),
                    page,
                    firstAmount
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SeventhText(),
                    page,
                    secondAmount
                )
            );
        }
        else {
            // Draft node names use the same string-table formats as the invoice detail helper, so
            // both kinds of rows share one numbering per page.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570108),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    source.FieldGet(
                        StringTable.Get(
                            -371570618
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570126),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    kind,
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570144),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    source.FieldGet(
                        StringTable.Get(-371570604)
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570146),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371546914
                            )
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371570164),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatDate(
                        source.FieldGetDate(
                            StringTable.Get(
                                -371546944
                            )
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571206),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)firstAmount, 0),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571224),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)secondAmount, 0),
                    null
                )
            );
        }

        // Advances the detail counter. The caller checks for page rollover after a pair of rows.
        row++;
    }

    /// <summary>
    /// Summary counterpart for entry-style sources. It writes the record id, one date and the two
    /// rounded amounts, and marks the row processed.
    /// </summary>
    private void AddEntrySummaryRow(
        List< ImportRecord > fields,
        List< string > lines, List< string > handledIds,
        List< ProcessedRecord > processed,
        string accountId,
        MyQuery source,
        ref int page, ref int row,
        InvoiceDraft draft, List< TreeNode > nodes
    ) {
        // The date is read once up front and reused in both output modes.
        System.DateTime
            date = source.FieldGetDate(StringTable.Get(-371546944));

        long firstAmount, secondAmount;

        // Same sign-dependent rounding as the other helpers, based on this source's first amount
        // column.
        if( source.FieldGetDouble(StringTable.Get(-371546767)) < 0 ) {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546767
                    )
                ) - 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546781
                    )
                ) - 500)
                / 1000;
        }
        else {
            firstAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546767
                    )
                ) + 500)
                / 1000;

            secondAmount =
                ((long)
                source.FieldGetDouble(
                    StringTable.Get(
                        -371546781
                    )
                ) + 500)
                / 1000;
        }

        ProcessedRecord
            record = new ProcessedRecord();

        record.AccountId(accountId);

        record.RecordId
            (
                source.FieldGet(
                    StringTable.Get(
                        -371570618
                    )
                )
            )
        ;

        processed.Add(record);

        handledIds.Add(
            source.FieldGet(
                StringTable.Get(
                    -371570618
                )
            )
        );

        // Text mode uses the summary table entry for the current row; row must be between 1 and
        // 36.
        if( draft == null ) {
            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].FirstText(),
                    page,
                    source.FieldGet(
                        StringTable.Get(
                            -371570618
                        )
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SecondText(),
                    page,
                    formatter.FormatDate(
                        date
                    )
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].ThirdText(),
                    page,
                    firstAmount
                )
            );

            lines.Add(
                string.Format(
                    lineFormat,
                    fields[row - 1].SeventhText(),
                    page,
                    secondAmount
                )
            );
        }
        else {
            // Summary nodes share their name formats with the invoice summary helper, padding page
            // and row to four digits.
            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571258),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    source.FieldGet(
                        StringTable.Get(
                            -371570618
                        )
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571276),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatDate(
                        date
                    ),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571294),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)firstAmount, 0),
                    null
                )
            );

            draft.AddNode(
                nodes,
                new TreeNode(
                    nodePrefix,
                    nodeNamespace,
                    string.Format(
                        StringTable.Get(-371571312),
                        formatter.PadNumber(page, 4),
                        formatter.PadNumber(row, 4)
                    ),
                    formatter.FormatNumber((double)secondAmount, 0),
                    null
                )
            );
        }

        // Only the summary counter advances; rollover is left to the caller.
        row++;
    }

    /// <summary>
    /// Starts an executable located in a folder read through queryService, with that folder as
    /// working directory and a maximized window, passing the given arguments. Any exception, such
    /// as a missing folder value or a missing file, is caught and shown in an error dialog instead
    /// of propagating.
    /// </summary>
    public void LaunchProgram(
        Window owner,
        string arguments
    ) {
        try {
            // The folder is read at each launch, so a changed setting takes effect on the next
            // call.
            string
                programFolder =
                    queryService.SaveRecordFields(
                        StringTable.Get(-371571314),
                        null, null, null
                    )
            ;

            // arguments passes through string.Format with no values, so doubled braces collapse to
            // single ones and a lone brace throws FormatException, which the catch below reports.
            System.Diagnostics.Process
                .Start
                (
                    new System.Diagnostics.ProcessStartInfo(
                        System.IO.Path.Combine(
                            programFolder,
                            StringTable.Get(-371571343)
                        ),
                        string.Format(arguments)
                    ) {
                        // With UseShellExecute false, the combined path is started directly as a
                        // program, so it must name an executable rather than a document.
                        UseShellExecute  = false,
                        WorkingDirectory = programFolder,
                        CreateNoWindow   = false,
                        WindowStyle =
                            System.Diagnostics
                                .ProcessWindowStyle
                                .Maximized
                    }
                )
            ;
        }
        catch( System.Exception exception ) {
            // Only the exception message is shown, with a translated error title.
            MessageDialog.Show(
                owner,
                localizer.Translate(StringTable.Get(-371548216)),
                exception.Message,
                MessageKind.Error
            );
        }
    }
}
