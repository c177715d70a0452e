/*
 * Builds and prints an invoice report from an invoice XML string. PrintReport parses the XML into
 * an InvoiceDraft and uses InvoiceExporter query keys to look up the invoice, supplier, customer,
 * detail, line and summary node lists. It stores what the page header needs in fields, creates the
 * ReportDocument and text styles, then writes one row per line item followed by per-rate and total
 * summary rows. The document receives DrawPageHeader as an Action, and that method reads the
 * stored fields, so they must be filled before the document is created. The two methods share the
 * ReportLayout: Row is the current vertical position, and DrawPageHeader is the only place that
 * moves it back up to the top of a page.
 */
using Reports;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;

/// <summary>
/// Holds the state of one report run: PrintReport overwrites the node fields and most header
/// strings on each call, and DrawPageHeader reads them. Calling PrintReport again on the same
/// instance reuses the instance's layout, so its Row and page number carry on from the previous
/// run.
/// </summary>
public sealed class ReportPrinter {
  private readonly Localizer localizer;
  private Formatter formatter;
  private readonly QueryService queryService;
  /// <summary>
  /// Parsed invoice tree for the current run; every node lookup below goes through its bpc and
  /// FindNode methods.
  /// </summary>
  private InvoiceDraft invoice;
  /// <summary>
  /// Created only after every required node has been found, so it stays unassigned when validation
  /// fails before that point.
  /// </summary>
  private ReportDocument document;
  /// <summary>
  /// Shared cursor and page geometry: Row is the y position of the next body row, and it is
  /// compared with page height minus three row heights to decide when a new page is needed.
  /// </summary>
  private ReportLayout layout;
  /// <summary>
  /// The six styles all use the same font name and differ only in bold flag and size; they are
  /// assigned in PrintReport after the document exists, because their sizes come from
  /// document.ToFontSize.
  /// </summary>
  private TextStyle titleStyle;
  private TextStyle normalStyle;
  private TextStyle smallStyle;
  private TextStyle boldStyle;
  private TextStyle smallBoldStyle;
  private TextStyle footerStyle;
  private string entityName;
  private string sourceXml;
  private Window ownerWindow;

  /// <summary>
  /// Root list returned for the invoice query key; every other node list except the line-item
  /// children is searched within it or within lists taken from it.
  /// </summary>
  private List<TreeNode> invoiceNodes;
  private TreeNode invoiceNumberNode;
  private TreeNode issueDateNode;

  /// <summary>
  /// Null when the invoice has no modification element; in that case modifiedInvoiceNode keeps its
  /// previous value, and the header line that uses it is skipped while that value is null.
  /// </summary>
  private List<TreeNode> modificationNodes;
  private TreeNode modifiedInvoiceNode;

  private List<TreeNode> supplierNodes;
  private List<TreeNode> customerNodes;

  private List<TreeNode> detailNodes;

  /// <summary>
  /// Children of the line-items element; may be null, and the item loop substitutes an empty list
  /// so that no rows are written.
  /// </summary>
  private List<TreeNode> lineNodes;
  private List<BodyBlock> bodyBlocks;
  /// <summary>
  /// Holds the three tax-number parts that are joined into supplierTaxNumber; the customer uses the
  /// same sub-keys under customerTaxNumberNodes.
  /// </summary>
  private List<TreeNode> supplierTaxNumberNodes;

  private TreeNode supplierTaxpayerIdNode;
  private TreeNode supplierVatCodeNode;
  private TreeNode supplierCountyCodeNode;
  private TreeNode supplierAccountNode;

  /// <summary>
  /// The address element may hold either a simple or a detailed form; the simple form is checked
  /// first and wins when both are present.
  /// </summary>
  private List<TreeNode> supplierAddressNodes;
  private List<TreeNode> supplierSimpleAddressNodes;
  private List<TreeNode> supplierDetailedAddressNodes;

  private TreeNode supplierNameNode;
  private TreeNode customerNameNode;

  private List<TreeNode> customerTaxNumberNodes;
  private List<TreeNode> customerVatDataNodes;

  private TreeNode communityVatNumberNode;
  private TreeNode thirdStateTaxIdNode;
  private TreeNode customerVatStatusNode;
  private TreeNode customerAccountNode;
  private TreeNode customerExtraNode;
  private TreeNode customerTaxpayerIdNode;
  private TreeNode customerVatCodeNode;
  private TreeNode customerCountyCodeNode;

  private List<TreeNode> customerAddressNodes;
  private List<TreeNode> customerSimpleAddressNodes;
  private List<TreeNode> customerDetailedAddressNodes;

  private TreeNode deliveryDateNode;
  private TreeNode currencyNode;
  private TreeNode exchangeRateNode;

  private TreeNode paymentMethodNode;
  private TreeNode paymentDateNode;
  private TreeNode appearanceNode;

  private List<TreeNode> summaryNodes;

  /// <summary>
  /// Strings precomputed for the header callback so that each page header only concatenates values
  /// and does not query the tree again.
  /// </summary>
  private string customerName;
  private string extraText;
  private string extraNote;
  private string modifiedInvoiceNumber;
  private string paymentMethodText;
  private bool hasBodyBlocks;
  /// <summary>
  /// Three header address lines per party; in the detailed form part 3 combines up to three fields
  /// joined by a separator and then trimmed.
  /// </summary>
  private string supplierAddressPart1;
  private string supplierAddressPart2;
  private string supplierAddressPart3;
  private string supplierTaxNumber;
  private string customerAddressPart1;
  private string customerAddressPart2;
  private string customerAddressPart3;
  private string customerTaxNumber;
  private bool printDirectly;

  /// <summary>
  /// Sets the layout defaults and starts every header string empty, so the header can concatenate
  /// them even when the XML lacks the matching nodes.
  /// </summary>
  public ReportPrinter() {
    this.localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
    this.formatter = new Formatter();
    this.queryService = new QueryService();
    // Row starts far below the break limit (999 > 270 - 3*4 = 258), so the first page-break check
    // in the body forces NewPage before any row is written.
    this.layout = new ReportLayout() {
      Row = 999
    };
    // Units are the same as the cell coordinates used below: body rows are 4 tall on a 195 by 270
    // page, and the page number starts at 0 so the first header increments it to 1.
    this.layout.SetRowHeight(4);
    this.layout.SetPageWidth(195);
    this.layout.SetPageHeight(270);
    this.layout.SetPageNumber(0);
    this.customerName = string.Empty;
    this.extraText = string.Empty;
    this.extraNote = string.Empty;
    this.modifiedInvoiceNumber = string.Empty;
    this.paymentMethodText = string.Empty;
    this.supplierAddressPart1 = string.Empty;
    this.supplierAddressPart2 = string.Empty;
    this.supplierAddressPart3 = string.Empty;
    this.supplierTaxNumber = string.Empty;
    this.customerAddressPart1 = string.Empty;
    this.customerAddressPart2 = string.Empty;
    this.customerAddressPart3 = string.Empty;
    this.customerTaxNumber = string.Empty;
  }

  /// <summary>
  /// Builds a cell rectangle from absolute coordinates: Left and Top go through the initializer,
  /// and the right and bottom edges are passed to dbs and dbt as they are, not as a width and
  /// height.
  /// </summary>
  private static ReportCell2 CreateCell(double left, double top, double right, double bottom) {
    ReportCell2 cell = new ReportCell2() {
      Left = left,
      Top = top
    };
    cell.dbs(right);
    cell.dbt(bottom);
    return cell;
  }

  /// <summary>
  /// Returns false when a required node is missing: the invoice root, its number or issue date, the
  /// supplier, customer or detail lists, or any customer tax identification. In those cases nothing
  /// is drawn. When an exception is thrown, the message is shown through MessageDialog.apf and the
  /// method returns whatever success held at that moment. The nested if (success) blocks are what
  /// stop each later stage from running after a failed check.
  /// </summary>
  public bool PrintReport(Window owner, string entityCode, string mode, string xml, bool printDirectly) {
    this.sourceXml = xml;
    this.ownerWindow = owner;
    bool success = true;
    this.printDirectly = printDirectly;
    try {
      // The XML is passed to nzc before any query; the exporter then receives invoice.bpc() to
      // load its paths, and FormatQueryKey depends on those paths.
      this.invoice = new InvoiceDraft();
      this.invoice.nzc(xml);
      InvoiceExporter exporter = new InvoiceExporter(entityCode);
      exporter.LoadXmlPaths(this.invoice.bpc());
      // A null first argument makes this the top-level search; the later bpc calls pass a parent
      // list to narrow the search to that subtree.
      this.invoiceNodes = this.invoice.bpc((List<TreeNode>)null, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536218)));
      success = this.invoiceNodes != null;
      if (success) {
        // Number and issue date are both mandatory because the header and the output file name
        // read them without null checks.
        this.invoiceNumberNode = this.invoice.FindNode(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536236)));
        this.issueDateNode = this.invoice.FindNode(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536256)));
        success = this.invoiceNumberNode != null && this.issueDateNode != null;
        if (success) {
          this.modifiedInvoiceNumber = string.Empty;
          // The modification block is optional; when it is present, the referenced invoice number
          // is copied into modifiedInvoiceNumber.
          this.modificationNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536261)));
          if (this.modificationNodes != null) {
            this.modifiedInvoiceNode = this.invoice.FindNode(this.modificationNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536302)));
            this.modifiedInvoiceNumber = this.modifiedInvoiceNode.GetDate();
          }
          // The four section lists are fetched together, but only supplier, customer and detail
          // are checked below; a null lineNodes just yields a report with no item rows.
          this.supplierNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536330)));
          this.customerNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536347)));
          this.detailNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536368)));
          this.lineNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536372)));
          this.bodyBlocks = new List<BodyBlock>();
          bool blocksFound = false;
          // bhp fills bodyBlocks and blocksFound, and its result goes to hasBodyBlocks; the last
          // argument is one of two strings, chosen by whether mode equals a fixed string.
          this.hasBodyBlocks = exporter.bhp(this.invoice, this.lineNodes, this.bodyBlocks, ref blocksFound, !(mode == StringTable.Get(-371546903)) ? StringTable.Get(-371537413) : StringTable.Get(-371537427));
          success = this.supplierNodes != null && this.customerNodes != null && this.detailNodes != null;
          if (success) {
            // Searches the supplier subtree using the summary path, while the tax-number and
            // address sub-fields below use addressElementPath.
            this.supplierNameNode = this.invoice.FindNode(this.supplierNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537441)));
            this.supplierTaxNumberNodes = this.invoice.bpc(this.supplierNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537462)));
            // Each of the three tax-number parts is looked up only when the tax-number list
            // exists; otherwise the part is null.
            this.supplierTaxpayerIdNode = this.supplierTaxNumberNodes != null ? this.invoice.FindNode(this.supplierTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537502))) : (TreeNode)null;
            this.supplierVatCodeNode = this.supplierTaxNumberNodes != null ? this.invoice.FindNode(this.supplierTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537517))) : (TreeNode)null;
            this.supplierCountyCodeNode = this.supplierTaxNumberNodes != null ? this.invoice.FindNode(this.supplierTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537531))) : (TreeNode)null;
            // A missing part becomes an empty string, but both separators are always added, so a
            // supplier with no tax data still prints the two separators after the label.
            this.supplierTaxNumber = (this.supplierTaxpayerIdNode != null ? this.supplierTaxpayerIdNode.GetDate() : string.Empty) + StringTable.Get(-371548739) + (this.supplierVatCodeNode != null ? this.supplierVatCodeNode.GetDate() : string.Empty) + StringTable.Get(-371548739) + (this.supplierCountyCodeNode != null ? this.supplierCountyCodeNode.GetDate() : string.Empty);
            // Unlike the other lookups, this key is passed directly and not built by
            // FormatQueryKey; when it is missing the header prints the label with nothing after
            // it.
            this.supplierAccountNode = this.invoice.FindNode(this.supplierNodes, StringTable.Get(-371537550));
            // The simple and detailed lists are both searched inside supplierAddressNodes, so
            // their keys must match children of that list.
            this.supplierAddressNodes = this.invoice.bpc(this.supplierNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537582)));
            this.supplierSimpleAddressNodes = this.invoice.bpc(this.supplierAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537588)));
            this.supplierDetailedAddressNodes = this.invoice.bpc(this.supplierAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537608)));
            // The simple form takes its three parts from three separate keys, and each value is
            // trimmed; a missing key gives an empty string.
            if (this.supplierSimpleAddressNodes != null) {
              this.supplierAddressPart1 = this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))) != null ? this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))).GetDate().Trim() : string.Empty;
              this.supplierAddressPart2 = this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))) != null ? this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))).GetDate().Trim() : string.Empty;
              this.supplierAddressPart3 = this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537674))) != null ? this.invoice.FindNode(this.supplierSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537674))).GetDate().Trim() : string.Empty;
            } else if (this.supplierDetailedAddressNodes != null) {
              this.supplierAddressPart1 = this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))) != null ? this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))).GetDate().Trim() : string.Empty;
              this.supplierAddressPart2 = this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))) != null ? this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))).GetDate().Trim() : string.Empty;
              this.supplierAddressPart3 = this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537688))) != null ? this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537688))).GetDate().Trim() : string.Empty;
              // Each optional extra field is prefixed with the separator only when it exists. With
              // a base value "A", one extra "B" and no second extra, part 3 becomes "A" +
              // separator + "B".
              this.supplierAddressPart3 += this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537703))) != null ? StringTable.Get(-371548964) + this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537703))).GetDate().Trim() : string.Empty;
              this.supplierAddressPart3 += this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537729))) != null ? StringTable.Get(-371548964) + this.invoice.FindNode(this.supplierDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537729))).GetDate().Trim() : string.Empty;
              // The final Trim removes leading whitespace that the separator adds when the base
              // field is missing or empty.
              this.supplierAddressPart3 = this.supplierAddressPart3.Trim();
            }
            this.customerNameNode = this.invoice.FindNode(this.customerNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537760)));
            // A missing customer name node is replaced by a translated fixed text, so the header
            // always has a customer name.
            this.customerName = this.customerNameNode == null ? this.localizer.Translate(StringTable.Get(-371537761)) : this.customerNameNode.GetDate();
            // The customer's tax identity can sit in a domestic tax-number list, a community VAT
            // node or a third-state tax id node, all inside this VAT data list.
            this.customerVatDataNodes = this.invoice.bpc(this.customerNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537782)));
            if (this.customerVatDataNodes != null) {
              this.customerTaxNumberNodes = this.invoice.bpc(this.customerVatDataNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537820)));
              this.communityVatNumberNode = this.invoice.FindNode(this.customerVatDataNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537828)));
              this.thirdStateTaxIdNode = this.invoice.FindNode(this.customerVatDataNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537867)));
            }
            this.customerVatStatusNode = this.invoice.FindNode(this.customerNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537873)));
            // && binds tighter than ||, so the last term passes only when the status node exists
            // and its text equals a fixed string. At least one of the four conditions must hold,
            // or the run stops here without a document.
            success = this.customerTaxNumberNodes != null || this.communityVatNumberNode != null || this.thirdStateTaxIdNode != null || this.customerVatStatusNode != null && this.customerVatStatusNode.GetDate() == StringTable.Get(-371537913);
            if (success) {
              // Priority order: the domestic three-part number built like the supplier's, then the
              // community number, then the third-state id, otherwise empty (the status-only case).
              if (this.customerTaxNumberNodes != null) {
                this.customerTaxpayerIdNode = this.customerTaxNumberNodes != null ? this.invoice.FindNode(this.customerTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537502))) : (TreeNode)null;
                this.customerVatCodeNode = this.customerTaxNumberNodes != null ? this.invoice.FindNode(this.customerTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537517))) : (TreeNode)null;
                this.customerCountyCodeNode = this.invoice.FindNode(this.customerTaxNumberNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537531)));
                this.customerTaxNumber = (this.customerTaxpayerIdNode != null ? this.customerTaxpayerIdNode.GetDate() : string.Empty) + StringTable.Get(-371548739) + (this.customerVatCodeNode != null ? this.customerVatCodeNode.GetDate() : string.Empty) + StringTable.Get(-371548739) + (this.customerCountyCodeNode != null ? this.customerCountyCodeNode.GetDate() : string.Empty);
              } else if (this.communityVatNumberNode != null)
                this.customerTaxNumber = this.communityVatNumberNode.GetDate();
              else if (this.thirdStateTaxIdNode != null)
                this.customerTaxNumber = this.thirdStateTaxIdNode.GetDate();
              else
                this.customerTaxNumber = string.Empty;
            }
            if (success) {
              // The customer address lists are guarded against a null parent, unlike the supplier
              // ones, and the final else clears all three parts.
              this.customerAddressNodes = this.invoice.bpc(this.customerNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536912)));
              this.customerSimpleAddressNodes = this.customerAddressNodes != null ? this.invoice.bpc(this.customerAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537588))) : null;
              this.customerDetailedAddressNodes = this.customerAddressNodes != null ? this.invoice.bpc(this.customerAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537608))) : null;
              if (this.customerSimpleAddressNodes != null) {
                this.customerAddressPart1 = this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))) != null ? this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))).GetDate().Trim() : string.Empty;
                this.customerAddressPart2 = this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))) != null ? this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))).GetDate().Trim() : string.Empty;
                this.customerAddressPart3 = this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537674))) != null ? this.invoice.FindNode(this.customerSimpleAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537674))).GetDate().Trim() : string.Empty;
              } else if (this.customerDetailedAddressNodes != null) {
                this.customerAddressPart1 = this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))) != null ? this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537646))).GetDate().Trim() : string.Empty;
                this.customerAddressPart2 = this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))) != null ? this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537661))).GetDate().Trim() : string.Empty;
                this.customerAddressPart3 = this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537688))) != null ? this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537688))).GetDate().Trim() : string.Empty;
                this.customerAddressPart3 += this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537703))) != null ? StringTable.Get(-371548964) + this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537703))).GetDate().Trim() : string.Empty;
                this.customerAddressPart3 += this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537729))) != null ? StringTable.Get(-371548964) + this.invoice.FindNode(this.customerDetailedAddressNodes, exporter.FormatQueryKey(exporter.addressElementPath, StringTable.Get(-371537729))).GetDate().Trim() : string.Empty;
                this.customerAddressPart3 = this.customerAddressPart3.Trim();
              } else {
                this.customerAddressPart1 = string.Empty;
                this.customerAddressPart2 = string.Empty;
                this.customerAddressPart3 = string.Empty;
              }
            }
            if (success) {
              // The entity name is read through the query service for entityCode and is used both
              // in the output file name and in the saved document name.
              this.entityName = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), entityCode, StringTable.Get(-371555588), (QueryOptions)null);
              // The output file is placed in the folder of the running executable, with a file
              // name built from a format string and the entity name after ToFileName.
              string directoryName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
              string fileName = string.Format(StringTable.Get(-371536918), (object)this.formatter.ToFileName(this.entityName));
              string outputPath = Path.Combine(directoryName, fileName);
              // Arguments, in order: owner window, translated title, portrait orientations, the
              // header Action, normal margins, no sorting, page width, output path, and a document
              // name. The name is the entity name, the title and the invoice number, each passed
              // through ToFileName, joined by the same separator used in tax numbers and followed
              // by a fixed suffix.
              this.document = new ReportDocument(owner, this.localizer.Translate(StringTable.Get(-371536961)), PageOrientation.Portrait, PageOrientation2.Portrait, (Action)(() => this.DrawPageHeader()), PageMargin.Normal, SortOrder.None, this.layout.GetPageWidth(), outputPath, this.formatter.ToFileName(this.entityName) + StringTable.Get(-371548739) + this.formatter.ToFileName(this.localizer.Translate(StringTable.Get(-371536961))) + StringTable.Get(-371548739) + this.formatter.ToFileName(this.invoiceNumberNode.GetDate()) + StringTable.Get(-371536987));
              this.document.dab(true);
              this.document.ToFontSize((double)this.layout.GetRowHeight());
              // One font name is read once and reused for every style, so changing the report font
              // only needs this value.
              string fontName = this.queryService.SaveRecordFields(StringTable.Get(-371536984), (string)null, (string)null, (string)null);
              // Title style: bold, size 14 after conversion by ToFontSize; the third CreateFont
              // flag matches the bold setting in each style below.
              this.titleStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.titleStyle.SetBold(true);
              this.titleStyle.SetItalic(false);
              this.titleStyle.SetUnderline(false);
              this.titleStyle.Size = this.document.ToFontSize(14);
              this.titleStyle.Font = this.document.CreateFont(fontName, false, true, false);
              this.normalStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.normalStyle.SetBold(false);
              this.normalStyle.SetItalic(false);
              this.normalStyle.SetUnderline(false);
              this.normalStyle.Size = this.document.ToFontSize(10);
              this.normalStyle.Font = this.document.CreateFont(fontName, false, false, false);
              this.boldStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.boldStyle.SetBold(true);
              this.boldStyle.SetItalic(false);
              this.boldStyle.SetUnderline(false);
              this.boldStyle.Size = this.document.ToFontSize(10);
              this.boldStyle.Font = this.document.CreateFont(fontName, false, true, false);
              this.smallStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.smallStyle.SetBold(false);
              this.smallStyle.SetItalic(false);
              this.smallStyle.SetUnderline(false);
              this.smallStyle.Size = this.document.ToFontSize(8);
              this.smallStyle.Font = this.document.CreateFont(fontName, false, false, false);
              this.smallBoldStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.smallBoldStyle.SetBold(true);
              this.smallBoldStyle.SetItalic(false);
              this.smallBoldStyle.SetUnderline(false);
              this.smallBoldStyle.Size = this.document.ToFontSize(8);
              this.smallBoldStyle.Font = this.document.CreateFont(fontName, false, true, false);
              this.footerStyle = new TextStyle() {
                Name = fontName,
                Family = new System.Windows.Media.FontFamily(fontName)
              };
              this.footerStyle.SetBold(false);
              this.footerStyle.SetItalic(false);
              this.footerStyle.SetUnderline(false);
              this.footerStyle.Size = this.document.ToFontSize(7);
              this.footerStyle.Font = this.document.CreateFont(fontName, false, false, false);
              // Per-line working values; all of them are reset at the start of each line item, so
              // a value missing from one line never carries over from the previous line.
              double vatRate = 0.0;
              double netAmount = 0.0;
              double summaryRate = 0.0;
              double vatAmount = 0.0;
              double unitPrice = 0.0;
              double quantity = 0.0;
              // The optional detail fields are read once. A missing delivery or payment date gives
              // an empty header cell, and a missing exchange rate skips the home-currency lines.
              this.deliveryDateNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371536997)));
              this.currencyNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537039)));
              this.exchangeRateNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537044)));
              this.paymentMethodNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537061)));
              // Maps four specific payment codes to their own translated labels and any other code
              // to a fallback label; a missing node gets a separate translated text.
              this.paymentMethodText = this.paymentMethodNode == null ? this.localizer.Translate(StringTable.Get(-371537217)) : (!(this.paymentMethodNode.GetDate() == StringTable.Get(-371537097)) ? (!(this.paymentMethodNode.GetDate() == StringTable.Get(-371537109)) ? (!(this.paymentMethodNode.GetDate() == StringTable.Get(-371537141)) ? (!(this.paymentMethodNode.GetDate() == StringTable.Get(-371537169)) ? this.localizer.Translate(StringTable.Get(-371537202)) : this.localizer.Translate(StringTable.Get(-371537199))) : this.localizer.Translate(StringTable.Get(-371537154))) : this.localizer.Translate(StringTable.Get(-371537126))) : this.localizer.Translate(StringTable.Get(-371537094)));
              this.paymentDateNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537238)));
              this.appearanceNode = this.invoice.FindNode(this.detailNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537256)));
              // Summary list searched within the invoice root; when it is null, the whole summary
              // section is skipped and only item rows are printed.
              this.summaryNodes = this.invoice.bpc(this.invoiceNodes, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371537286)));
              string description = string.Empty;
              string unitName = string.Empty;
              // Only children with one specific element name become item rows; other siblings in
              // the list are ignored.
              foreach (TreeNode lineNode in this.lineNodes ?? new List<TreeNode>())
              {
                if (lineNode.GetName() == StringTable.Get(-371537321))
                {
                  // Page break when Row > 270 - 4*3 = 258, which leaves room below the last row
                  // above the header line at 260.
                  if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                    this.document.NewPage();
                  List<TreeNode> lineChildren = lineNode.GetChildren();
                  // Chained assignment zeroes all six numbers, so a line with no amount block
                  // prints zero amounts and no rate.
                  quantity = unitPrice = vatAmount = summaryRate = netAmount = vatRate = 0.0;
                  description = unitName = string.Empty;
                  foreach (TreeNode child in lineChildren)
                  {
                    // Children with this one name are skipped; every other name is compared
                    // against the known field names, and an unknown name leaves the values
                    // unchanged.
                    if (!(child.GetName() == StringTable.Get(-371537318)))
                    {
                      if (child.GetName() == StringTable.Get(-371537336))
                      {
                        // The description is trimmed and cut to at most 50 characters: a
                        // 62-character text prints its first 50 characters, and a 40-character
                        // text prints whole.
                        description = child.GetDate().Trim().Length <= 50 ? child.GetDate().Trim() : child.GetDate().Trim().Substring(0, 50);
                      }
                      else if (child.GetName() == StringTable.Get(-371537374))
                      {
                        quantity = this.formatter.ParseNumber(child.GetDate());
                      }
                      else if (child.GetName() == StringTable.Get(-371537387))
                      {
                        unitPrice = this.formatter.ParseNumber(child.GetDate());
                      }
                      else if (child.GetName() == StringTable.Get(-371537403))
                      {
                        // Two different element names both supply the unit; if a line holds both,
                        // the one that comes later in child order wins.
                        unitName = child.GetDate();
                      }
                      else if (child.GetName() == StringTable.Get(-371538447))
                      {
                        unitName = child.GetDate();
                      }
                      else if (child.GetName() == StringTable.Get(-371538456))
                      {
                        // Normal amount block: net, rate and VAT each come from their own
                        // sub-list, and each sub-list is optional.
                        List<TreeNode> amountNodes = child.GetChildren();
                        if (amountNodes != null)
                        {
                          List<TreeNode> netNodes = this.invoice.bpc(amountNodes, StringTable.Get(-371538496));
                          if (netNodes != null)
                          {
                            TreeNode netNode = this.invoice.FindNode(netNodes, StringTable.Get(-371538504));
                            TreeNode netHomeNode = this.invoice.FindNode(netNodes, StringTable.Get(-371538540));
                            // The net amount is used only when both the amount node and its
                            // home-currency counterpart exist; otherwise it is zero.
                            if (netNode != null && netHomeNode != null)
                              netAmount = this.formatter.ParseNumber(netNode.GetDate());
                            else
                              netAmount = 0.0;
                          }
                          List<TreeNode> rateNodes = this.invoice.bpc(amountNodes, StringTable.Get(-371538545));
                          if (rateNodes != null)
                          {
                            TreeNode percentageNode = this.invoice.FindNode(rateNodes, StringTable.Get(-371538563));
                            // The percentage is stored as a fraction and scaled to percent: 0.27
                            // becomes 27.
                            if (percentageNode != null)
                              vatRate = this.formatter.ParseNumber(percentageNode.GetDate()) * 100.0;
                            else
                              vatRate = 0.0;
                          }
                          // When the VAT list exists, its amount is used only if both of its nodes
                          // are present, and otherwise VAT stays 0. When the list is missing, VAT
                          // is derived: net 1000 at rate 27 gives 1000 * 0.27 = 270.
                          List<TreeNode> vatNodes = this.invoice.bpc(amountNodes, StringTable.Get(-371538583));
                          if (vatNodes != null)
                          {
                            TreeNode vatNode = this.invoice.FindNode(vatNodes, StringTable.Get(-371538617));
                            TreeNode vatHomeNode = this.invoice.FindNode(vatNodes, StringTable.Get(-371538637));
                            if (vatNode != null && vatHomeNode != null)
                              vatAmount = this.formatter.ParseNumber(vatNode.GetDate());
                          }
                          else
                          {
                            vatAmount = netAmount * (vatRate / 100.0);
                          }
                        }
                      }
                      else if (child.GetName() == StringTable.Get(-371538646))
                      {
                        List<TreeNode> simplifiedNodes = child.GetChildren();
                        if (simplifiedNodes != null)
                        {
                          List<TreeNode> rateNodes = this.invoice.bpc(simplifiedNodes, StringTable.Get(-371538545));
                          if (rateNodes != null)
                          {
                            TreeNode contentNode = this.invoice.FindNode(rateNodes, StringTable.Get(-371538674));
                            if (contentNode != null)
                            {
                              // Three specific content strings map directly to 27, 18 and 5. Any
                              // other value x is read as a fraction of the gross amount and turned
                              // into a rate on net with x / (1 - x), rounded to 2 places before
                              // scaling: 0.2126 / 0.7874 = 0.2700 gives 27.
                              vatRate = !(contentNode.GetDate() == StringTable.Get(-371538689)) ? (!(contentNode.GetDate() == StringTable.Get(-371538720)) ? (!(contentNode.GetDate() == StringTable.Get(-371538731)) ? System.Math.Round(this.formatter.ParseNumber(contentNode.GetDate()) / (1.0 - this.formatter.ParseNumber(contentNode.GetDate())), 2, MidpointRounding.AwayFromZero) * 100.0 : 5.0) : 18.0) : 27.0;
                            }
                            else
                              vatRate = 0.0;
                          }
                          TreeNode grossNode = this.invoice.FindNode(simplifiedNodes, StringTable.Get(-371538746));
                          TreeNode grossHomeNode = this.invoice.FindNode(simplifiedNodes, StringTable.Get(-371538778));
                          if (grossNode != null && grossHomeNode != null)
                          {
                            // Net is taken out of the gross using the rate: gross 1270 at rate 27
                            // gives 1270 / 127 * 100 = 1000, and VAT is then 1000 * 0.27 = 270. As
                            // with the normal block, both gross nodes must exist, or both amounts
                            // are zero.
                            netAmount = this.formatter.ParseNumber(grossNode.GetDate()) / (100.0 + vatRate) * 100.0;
                            vatAmount = netAmount * (vatRate / 100.0);
                          }
                          else
                          {
                            netAmount = 0.0;
                            vatAmount = 0.0;
                          }
                        }
                      }
                    }
                  }
                  // Item columns: description 1-80, quantity 81-99, unit 100-109, unit price
                  // 110-128, rate 129-137, net 138-155, VAT 156-173, gross 174-194. They match the
                  // column headings drawn at y 57 by DrawPageHeader.
                  this.document.WriteText(CreateCell(1.0, this.layout.Row, 80.0, this.layout.Row + this.layout.GetRowHeight()), description, this.smallStyle, Colors.Black, TextAlignment.Left);
                  this.document.WriteText(CreateCell(81.0, this.layout.Row, 99.0, this.layout.Row + this.layout.GetRowHeight()), quantity.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(100.0, this.layout.Row, 109.0, this.layout.Row + this.layout.GetRowHeight()), unitName, this.smallStyle, Colors.Black, TextAlignment.Left);
                  this.document.WriteText(CreateCell(110.0, this.layout.Row, 128.0, this.layout.Row + this.layout.GetRowHeight()), unitPrice.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  // A zero rate leaves the rate cell blank, while zero amounts are still printed.
                  if (vatRate != 0.0)
                    this.document.WriteText(CreateCell(129.0, this.layout.Row, 137.0, this.layout.Row + this.layout.GetRowHeight()), vatRate.ToString(StringTable.Get(-371550286)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(138.0, this.layout.Row, 155.0, this.layout.Row + this.layout.GetRowHeight()), netAmount.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(156.0, this.layout.Row, 173.0, this.layout.Row + this.layout.GetRowHeight()), vatAmount.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  // The gross cell is not read from the XML; it is net plus VAT as computed above.
                  this.document.WriteText(CreateCell(174.0, this.layout.Row, 194.0, this.layout.Row + this.layout.GetRowHeight()), (netAmount + vatAmount).ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  // Advancing Row after each row is what the next page-break check measures
                  // against.
                  this.layout.Row += this.layout.GetRowHeight();
                }
              }
              // The summary is printed in the order of rateSummaryNodes' children: per-rate rows
              // as each rate element appears, and the total rows when the closing total element is
              // reached.
              if (this.summaryNodes != null)
              {
                List<TreeNode> rateSummaryNodes = this.invoice.bpc(this.summaryNodes, StringTable.Get(-371538811));
                TreeNode rateNetNode = (TreeNode)null;
                TreeNode rateVatNode = (TreeNode)null;
                if (rateSummaryNodes != null)
                {
                  double summaryNet = 0.0;
                  double summaryVat = 0.0;
                  // One blank row separates the items from the summary, and the break check runs
                  // before the heading row is written.
                  this.layout.Row += this.layout.GetRowHeight();
                  if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                    this.document.NewPage();
                  // Heading for the per-rate rows; the last four columns reuse the item column
                  // positions and the same translated captions as the page header.
                  this.document.WriteText(CreateCell(1.0, this.layout.Row, 125.0, this.layout.Row + this.layout.GetRowHeight()), this.localizer.Translate(StringTable.Get(-371538831)), this.smallStyle, Colors.Black, TextAlignment.Left);
                  this.document.WriteText(CreateCell(129.0, this.layout.Row, 137.0, this.layout.Row + this.layout.GetRowHeight()), this.localizer.Translate(StringTable.Get(-371538833)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(138.0, this.layout.Row, 155.0, this.layout.Row + this.layout.GetRowHeight()), this.localizer.Translate(StringTable.Get(-371538849)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(156.0, this.layout.Row, 173.0, this.layout.Row + this.layout.GetRowHeight()), this.localizer.Translate(StringTable.Get(-371538865)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.document.WriteText(CreateCell(174.0, this.layout.Row, 194.0, this.layout.Row + this.layout.GetRowHeight()), this.localizer.Translate(StringTable.Get(-371538895)), this.smallStyle, Colors.Black, TextAlignment.Right);
                  this.layout.Row += this.layout.GetRowHeight();
                  if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                    this.document.NewPage();
                  foreach (TreeNode summaryNode in rateSummaryNodes)
                  {
                    // Each rate element resets summaryRate, rateCode and rateLabel, but
                    // rateNetNode and rateVatNode are declared outside the loop and keep their
                    // values until a later element reassigns them.
                    if (summaryNode.GetName() == StringTable.Get(-371538898))
                    {
                      summaryRate = 0.0;
                      string rateCode = string.Empty;
                      string rateLabel = string.Empty;
                      List<TreeNode> rateChildren = summaryNode.GetChildren();
                      // The rate kind is decided in this order: a percentage, an exemption,
                      // out-of-scope, a fixed flag node, a case code, a margin scheme, a no-VAT
                      // node, and otherwise empty.
                      List<TreeNode> rateNodes = this.invoice.bpc(rateChildren, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371538919)));
                      if (rateNodes != null)
                      {
                        TreeNode percentageNode = this.invoice.FindNode(rateNodes, StringTable.Get(-371538563));
                        // In the percentage case the label is the rate text followed by a fixed
                        // suffix, and summaryRate is set, so the rate column is also printed.
                        if (percentageNode != null)
                        {
                          summaryRate = this.formatter.ParseNumber(percentageNode.GetDate()) * 100.0;
                          rateCode = (this.formatter.ParseNumber(percentageNode.GetDate()) * 100.0).ToString(StringTable.Get(-371550286));
                          rateLabel = (this.formatter.ParseNumber(percentageNode.GetDate()) * 100.0).ToString(StringTable.Get(-371550286)) + StringTable.Get(-371538933);
                        }
                        else
                        {
                          // Exemption and out-of-scope both read a code node and a reason node
                          // with the same two keys, and the reason text becomes the printed label.
                          List<TreeNode> exemptionNodes = this.invoice.bpc(rateNodes, StringTable.Get(-371537933));
                          if (exemptionNodes != null)
                          {
                            TreeNode codeNode = this.invoice.FindNode(exemptionNodes, StringTable.Get(-371537938));
                            TreeNode reasonNode = this.invoice.FindNode(exemptionNodes, StringTable.Get(-371537963));
                            rateCode = codeNode.GetDate();
                            rateLabel = reasonNode.GetDate();
                          }
                          else
                          {
                            List<TreeNode> outOfScopeNodes = this.invoice.bpc(rateNodes, StringTable.Get(-371537978));
                            if (outOfScopeNodes != null)
                            {
                              TreeNode codeNode = this.invoice.FindNode(outOfScopeNodes, StringTable.Get(-371537938));
                              TreeNode reasonNode = this.invoice.FindNode(outOfScopeNodes, StringTable.Get(-371537963));
                              rateCode = codeNode.GetDate();
                              rateLabel = reasonNode.GetDate();
                            }
                            else if (this.invoice.FindNode(rateNodes, StringTable.Get(-371537998)) != null)
                            {
                              rateCode = StringTable.Get(-371538027);
                              rateLabel = this.localizer.Translate(StringTable.Get(-371538022));
                            }
                            else
                            {
                              TreeNode caseNode = this.invoice.FindNode(rateNodes, StringTable.Get(-371538037));
                              if (caseNode != null)
                              {
                                rateCode = caseNode.GetDate();
                                // Four specific case codes each map to a translated label; any
                                // other code gives an empty label, so no label cell is written for
                                // that rate.
                                rateLabel = !(rateCode == StringTable.Get(-371538065)) ? (!(rateCode == StringTable.Get(-371538104)) ? (!(rateCode == StringTable.Get(-371538153)) ? (!(rateCode == StringTable.Get(-371538186)) ? string.Empty : this.localizer.Translate(StringTable.Get(-371538183))) : this.localizer.Translate(StringTable.Get(-371538151))) : this.localizer.Translate(StringTable.Get(-371538138))) : this.localizer.Translate(StringTable.Get(-371538085));
                              }
                              else
                              {
                                // Margin scheme: two codes have labels, and for any other code
                                // rateLabel stays empty from the reset above.
                                List<TreeNode> marginNodes = this.invoice.bpc(rateNodes, StringTable.Get(-371538218));
                                if (marginNodes != null)
                                {
                                  TreeNode marginCodeNode = this.invoice.FindNode(marginNodes, StringTable.Get(-371537938));
                                  rateCode = marginCodeNode.GetDate();
                                  if (rateCode == StringTable.Get(-371538226))
                                    rateLabel = this.localizer.Translate(StringTable.Get(-371538245));
                                  else if (rateCode == StringTable.Get(-371538264))
                                    rateLabel = this.localizer.Translate(StringTable.Get(-371538304));
                                }
                                else
                                {
                                  // Last fallback: when none of the forms above matches, both code
                                  // and label are empty and the row prints only whatever amounts
                                  // are found.
                                  TreeNode noVatNode = this.invoice.FindNode(rateNodes, StringTable.Get(-371538319));
                                  if (noVatNode != null)
                                  {
                                    rateCode = noVatNode.GetDate();
                                    rateLabel = this.localizer.Translate(StringTable.Get(-371538321));
                                  }
                                  else
                                  {
                                    rateCode = string.Empty;
                                    rateLabel = string.Empty;
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                      // The net and VAT of the rate are looked up among the same children as the
                      // rate, each under its own sub-list.
                      List<TreeNode> netNodes = this.invoice.bpc(rateChildren, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371538340)));
                      if (netNodes != null)
                        rateNetNode = this.invoice.FindNode(netNodes, StringTable.Get(-371538359));
                      List<TreeNode> vatNodes = this.invoice.bpc(rateChildren, exporter.FormatQueryKey(exporter.summaryElementPath, StringTable.Get(-371538426)));
                      if (vatNodes != null)
                        rateVatNode = this.invoice.FindNode(vatNodes, StringTable.Get(-371539469));
                      // Each cell is written only when it has data, so a rate row may show a label
                      // with no amounts or amounts with no label.
                      if (rateLabel != string.Empty)
                        this.document.WriteText(CreateCell(1.0, this.layout.Row, 125.0, this.layout.Row + this.layout.GetRowHeight()), rateLabel, this.smallStyle, Colors.Black, TextAlignment.Left);
                      if (summaryRate != 0.0)
                        this.document.WriteText(CreateCell(129.0, this.layout.Row, 137.0, this.layout.Row + this.layout.GetRowHeight()), summaryRate.ToString(StringTable.Get(-371550286)), this.smallStyle, Colors.Black, TextAlignment.Right);
                      if (rateNetNode != null)
                        this.document.WriteText(CreateCell(138.0, this.layout.Row, 155.0, this.layout.Row + this.layout.GetRowHeight()), this.formatter.ParseNumber(rateNetNode.GetDate()).ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                      if (rateVatNode != null)
                        this.document.WriteText(CreateCell(156.0, this.layout.Row, 173.0, this.layout.Row + this.layout.GetRowHeight()), this.formatter.ParseNumber(rateVatNode.GetDate()).ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                      // Gross is printed only when both net and VAT nodes are present, and it is
                      // their sum.
                      if (rateNetNode != null && rateVatNode != null)
                        this.document.WriteText(CreateCell(174.0, this.layout.Row, 194.0, this.layout.Row + this.layout.GetRowHeight()), (this.formatter.ParseNumber(rateNetNode.GetDate()) + this.formatter.ParseNumber(rateVatNode.GetDate())).ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                      // Row advances for every rate element, even when all of its cells were
                      // skipped, which leaves a blank row.
                      this.layout.Row += this.layout.GetRowHeight();
                    }
                    else if (summaryNode.GetName() == StringTable.Get(-371539596))
                      summaryNet = this.formatter.ParseNumber(summaryNode.GetDate());
                    else if (summaryNode.GetName() == StringTable.Get(-371539643))
                    {
                      // The totals read the net and VAT values already captured from earlier
                      // siblings, so the net and VAT elements must come before the closing total
                      // element in the child order to be included.
                      summaryVat = this.formatter.ParseNumber(summaryNode.GetDate());
                    }
                    else if (summaryNode.GetName() == StringTable.Get(-371539652))
                    {
                      // A zero net total skips the whole total block, including the home-currency
                      // lines; the repeated net check inside is therefore always true.
                      if (summaryNet != 0.0)
                      {
                        this.layout.Row += this.layout.GetRowHeight();
                        if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                          this.document.NewPage();
                        // The label format receives the invoice currency text; currencyNode is
                        // read here without a null check.
                        this.document.WriteText(CreateCell(1.0, this.layout.Row, 125.0, this.layout.Row + this.layout.GetRowHeight()), string.Format(this.localizer.Translate(StringTable.Get(-371539694)), (object)this.currencyNode.GetDate()), this.smallBoldStyle, Colors.Black, TextAlignment.Left);
                        if (summaryNet != 0.0)
                          this.document.WriteText(CreateCell(138.0, this.layout.Row, 155.0, this.layout.Row + this.layout.GetRowHeight()), summaryNet.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                        if (summaryVat != 0.0)
                          this.document.WriteText(CreateCell(156.0, this.layout.Row, 173.0, this.layout.Row + this.layout.GetRowHeight()), summaryVat.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                        if (summaryNet != 0.0)
                          this.document.WriteText(CreateCell(174.0, this.layout.Row, 194.0, this.layout.Row + this.layout.GetRowHeight()), (summaryNet + summaryVat).ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                        // The home-currency lines appear only when the currency differs from one
                        // fixed code and an exchange rate exists; that same code is passed as the
                        // third format argument and used in the home-currency label.
                        if (this.currencyNode.GetDate() != StringTable.Get(-371539712) && this.exchangeRateNode != null)
                        {
                          this.layout.Row += this.layout.GetRowHeight();
                          if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                            this.document.NewPage();
                          this.document.WriteText(CreateCell(1.0, this.layout.Row, 125.0, this.layout.Row + this.layout.GetRowHeight()), string.Format(this.localizer.Translate(StringTable.Get(-371539722)), (object)this.currencyNode.GetDate(), (object)this.exchangeRateNode.GetDate(), (object)StringTable.Get(-371539712)), this.smallBoldStyle, Colors.Black, TextAlignment.Left);
                          // Both totals are multiplied by the same exchange rate: net 100 and VAT
                          // 27 at rate 400 give 40000, 10800 and a gross of 50800.
                          double netInHomeCurrency = summaryNet * this.formatter.ParseNumber(this.exchangeRateNode.GetDate());
                          double vatInHomeCurrency = summaryVat * this.formatter.ParseNumber(this.exchangeRateNode.GetDate());
                          double grossInHomeCurrency = netInHomeCurrency + vatInHomeCurrency;
                          // A zero home gross, for example an exchange rate that parses as zero,
                          // suppresses the converted row but leaves the rate line above it.
                          if (grossInHomeCurrency != 0.0)
                          {
                            this.layout.Row += this.layout.GetRowHeight();
                            if (this.layout.Row > this.layout.GetPageHeight() - this.layout.GetRowHeight() * 3)
                              this.document.NewPage();
                            this.document.WriteText(CreateCell(1.0, this.layout.Row, 125.0, this.layout.Row + this.layout.GetRowHeight()), string.Format(this.localizer.Translate(StringTable.Get(-371539694)), (object)StringTable.Get(-371539712)), this.smallBoldStyle, Colors.Black, TextAlignment.Left);
                            this.document.WriteText(CreateCell(138.0, this.layout.Row, 155.0, this.layout.Row + this.layout.GetRowHeight()), netInHomeCurrency.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                            this.document.WriteText(CreateCell(156.0, this.layout.Row, 173.0, this.layout.Row + this.layout.GetRowHeight()), vatInHomeCurrency.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                            this.document.WriteText(CreateCell(174.0, this.layout.Row, 194.0, this.layout.Row + this.layout.GetRowHeight()), grossInHomeCurrency.ToString(StringTable.Get(-371549110)), this.smallStyle, Colors.Black, TextAlignment.Right);
                          }
                        }
                      }
                    }
                  }
                }
              }
              // Closing, numbering and saving run even when no rows were written; Show runs only
              // when the document reports at least one page.
              this.document.ClosePage();
              this.document.NumberPages();
              this.document.Save();
              if (this.document.PageCount() > 0)
                this.document.Show(printDirectly);
            }
          }
        }
      }
    }
    catch (Exception ex) {
      // Any failure during parsing, lookup or drawing ends up here, with a translated title and
      // the exception message.
      MessageDialog.apf(owner, this.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
    }
    // Also reached after a failed validation, in which case no document was built and success is
    // false.
    return success;
  }

  /// <summary>
  /// Draws the fixed frame and text of a page from fields that PrintReport fills before creating
  /// the document; supplierNameNode, invoiceNumberNode and issueDateNode are read without null
  /// checks. It temporarily uses a row height of 5 for its own cells and, on exit, restores 4 and
  /// sets Row to 63 so that body rows start below the rule at y 62.
  /// </summary>
  private void DrawPageHeader() {
    this.layout.Row = 0;
    ReportLayout currentLayout = this.layout;
    int pageNumber = currentLayout.GetPageNumber();
    // Counts pages as headers are drawn: the constructor sets 0, so the first header shows page 1.
    currentLayout.SetPageNumber(pageNumber + 1);
    this.layout.SetRowHeight(5);
    // The outer party box spans y 10-45 across the full page width; the call with equal left and
    // right x at 98 separates the supplier half from the customer half.
    this.document.DrawBox(0.0, 10.0, (double) this.layout.GetPageWidth(), 45.0, Colors.Black, 1);
    this.document.DrawBox(98.0, 10.0, 98.0, 45.0, Colors.Black, 1);
    // Four boxes at y 46-56 split the width into columns at 0, 49, 98, 147 and 195 for the four
    // info fields filled below.
    this.document.DrawBox(0.0, 46.0, 49.0, 56.0, Colors.Black, 1);
    this.document.DrawBox(49.0, 46.0, 98.0, 56.0, Colors.Black, 1);
    this.document.DrawBox(98.0, 46.0, 147.0, 56.0, Colors.Black, 1);
    this.document.DrawBox(147.0, 46.0, 195.0, 56.0, Colors.Black, 1);
    // Calls with equal top and bottom mark y 62 (below the column headings) and y 260 (above the
    // footer). The body break limit of 258 keeps rows above 260.
    this.document.DrawBox(0.0, 62.0, (double) this.layout.GetPageWidth(), 62.0, Colors.Black, 1);
    this.document.DrawBox(0.0, 260.0, (double) this.layout.GetPageWidth(), 260.0, Colors.Black, 1);
    // The title sits top-left, the invoice number top-right, and, when present, the modified
    // invoice number one row lower at y 5.
    this.document.WriteText(CreateCell(0.0, 0.0, 100.0, 10.0), this.localizer.Translate(StringTable.Get(-371536961)), this.titleStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(110.0, 0.0, (double) this.layout.GetPageWidth(), (double) this.layout.GetRowHeight()), string.Format(this.localizer.Translate(StringTable.Get(-371539720)), (object)this.invoiceNumberNode.GetDate()), this.boldStyle, Colors.Black, TextAlignment.Right);
    if (this.modifiedInvoiceNode != null)
      this.document.WriteText(CreateCell(110.0, 5.0, (double) this.layout.GetPageWidth(), (double) (5 + this.layout.GetRowHeight())), string.Format(this.localizer.Translate(StringTable.Get(-371539733)), (object)this.modifiedInvoiceNode.GetDate()), this.boldStyle, Colors.Black, TextAlignment.Right);
    // The footer area 260-270 holds two fixed translated texts at 265-270, left and right, and the
    // page number at 260-265 on the right, using the number incremented above.
    this.document.WriteText(CreateCell(0.0, 265.0, (double) this.layout.GetPageWidth(), 270.0), this.localizer.Translate(StringTable.Get(-371539770)), this.footerStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(0.0, 260.0, (double) this.layout.GetPageWidth(), 265.0), string.Format(this.localizer.Translate(StringTable.Get(-371539768)), (object)this.layout.GetPageNumber()), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(0.0, 265.0, (double) this.layout.GetPageWidth(), 270.0), this.localizer.Translate(StringTable.Get(-371539784)), this.footerStyle, Colors.Black, TextAlignment.Right);
    // Supplier block in the left half (x 1-98): caption, name, address, tax number and account,
    // one every 5 to 7 units from y 12 to 41.
    this.document.WriteText(CreateCell(1.0, 12.0, 98.0, 17.0), this.localizer.Translate(StringTable.Get(-371539800)), this.boldStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(1.0, 19.0, 98.0, 24.0), this.supplierNameNode.GetDate(), this.boldStyle, Colors.Black, TextAlignment.Left);
    // Address parts are always joined with two separators, so empty parts still leave their
    // separators in the printed line.
    this.document.WriteText(CreateCell(1.0, 26.0, 98.0, 31.0), this.supplierAddressPart1 + StringTable.Get(-371548964) + this.supplierAddressPart2 + StringTable.Get(-371548964) + this.supplierAddressPart3, this.normalStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(1.0, 31.0, 98.0, 36.0), this.localizer.Translate(StringTable.Get(-371539816)) + this.supplierTaxNumber, this.normalStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(1.0, 36.0, 98.0, 41.0), this.localizer.Translate(StringTable.Get(-371539850)) + (this.supplierAccountNode != null ? this.supplierAccountNode.GetDate() : string.Empty), this.normalStyle, Colors.Black, TextAlignment.Left);
    // Customer block mirrors the supplier block in the right half, ending 1 unit inside the page
    // width.
    this.document.WriteText(CreateCell(99.0, 12.0, (double) (this.layout.GetPageWidth() - 1), 17.0), this.localizer.Translate(StringTable.Get(-371539857)), this.boldStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(99.0, 19.0, (double) (this.layout.GetPageWidth() - 1), 24.0), this.customerName, this.boldStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(99.0, 26.0, (double) (this.layout.GetPageWidth() - 1), 31.0), this.customerAddressPart1 + StringTable.Get(-371548964) + this.customerAddressPart2 + StringTable.Get(-371548964) + this.customerAddressPart3, this.normalStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(99.0, 31.0, (double) (this.layout.GetPageWidth() - 1), 36.0), this.localizer.Translate(StringTable.Get(-371539816)) + this.customerTaxNumber, this.normalStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(99.0, 36.0, (double) (this.layout.GetPageWidth() - 1), 41.0), this.localizer.Translate(StringTable.Get(-371539850)) + (this.customerAccountNode != null ? this.customerAccountNode.GetDate() : string.Empty), this.normalStyle, Colors.Black, TextAlignment.Left);
    // Captions at y 47-51 and values at y 51-56, centred in the four boxes drawn above: payment
    // method, issue date, delivery date and payment date.
    this.document.WriteText(CreateCell(1.0, 47.0, 48.0, 51.0), this.localizer.Translate(StringTable.Get(-371539874)), this.boldStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(50.0, 47.0, 97.0, 51.0), this.localizer.Translate(StringTable.Get(-371539903)), this.boldStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(99.0, 47.0, 146.0, 51.0), this.localizer.Translate(StringTable.Get(-371539920)), this.boldStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(148.0, 47.0, 194.0, 51.0), this.localizer.Translate(StringTable.Get(-371539933)), this.boldStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(1.0, 51.0, 48.0, 56.0), this.paymentMethodText, this.normalStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(50.0, 51.0, 97.0, 56.0), this.issueDateNode.GetDate(), this.normalStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(99.0, 51.0, 146.0, 56.0), this.deliveryDateNode != null ? this.deliveryDateNode.GetDate() : string.Empty, this.normalStyle, Colors.Black, TextAlignment.Center);
    this.document.WriteText(CreateCell(148.0, 51.0, 194.0, 56.0), this.paymentDateNode != null ? this.paymentDateNode.GetDate() : string.Empty, this.normalStyle, Colors.Black, TextAlignment.Center);
    // Column headings for the item rows, with the same x ranges PrintReport uses for each item
    // cell; changing one side without the other misaligns the columns.
    this.document.WriteText(CreateCell(1.0, 57.0, 80.0, 61.0), this.localizer.Translate(StringTable.Get(-371539950)), this.smallBoldStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(81.0, 57.0, 99.0, 61.0), this.localizer.Translate(StringTable.Get(-371539965)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(100.0, 57.0, 109.0, 61.0), this.localizer.Translate(StringTable.Get(-371538957)), this.smallBoldStyle, Colors.Black, TextAlignment.Left);
    this.document.WriteText(CreateCell(110.0, 57.0, 128.0, 61.0), this.localizer.Translate(StringTable.Get(-371538972)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(129.0, 57.0, 137.0, 61.0), this.localizer.Translate(StringTable.Get(-371538833)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(138.0, 57.0, 155.0, 61.0), this.localizer.Translate(StringTable.Get(-371538849)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(156.0, 57.0, 173.0, 61.0), this.localizer.Translate(StringTable.Get(-371538865)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    this.document.WriteText(CreateCell(174.0, 57.0, 194.0, 61.0), this.localizer.Translate(StringTable.Get(-371538895)), this.smallBoldStyle, Colors.Black, TextAlignment.Right);
    // Restoring height 4 matters because the body's break check and row advance use the current
    // row height; Row 63 places the first body row just below the y 62 rule.
    this.layout.SetRowHeight(4);
    this.layout.Row = 63;
  }
}
