using System;
using System.Collections.Generic;
using System.Globalization;
using Reports;

/// <summary>
/// Számlák exportja (NAV Online Számla XML) egy adatszolgáltatóhoz.
/// </summary>
public class InvoiceExporter
{
    /// <summary>Az adatszolgáltató (cég) kódja</summary>
    readonly string entityCode;

    public InvoiceExporter(string p_EntityCode)
    {
        entityCode = p_EntityCode ?? string.Empty;
    }

    /// <summary>A szöveg (UTF-8) SHA-512 kivonata nagybetűs hexadecimális szövegként (128 karakter)</summary>
    public string ComputeSha512Hex(string p_Text)
    {
        return System.Convert.ToHexString(System.Security.Cryptography.SHA512.HashData(System.Text.Encoding.UTF8.GetBytes(p_Text ?? string.Empty)));
    }

    /// <summary>A számla adatelemeinek (a gyökérelem névterének) előtagja a beolvasott XML-ben; üres: nincs előtag</summary>
    public string summaryElementPath { get; private set; } = string.Empty;

    /// <summary>Az alaptípusok (adószám részei, címek) névterének előtagja a beolvasott XML-ben; üres: nincs előtag</summary>
    public string addressElementPath { get; private set; } = string.Empty;

    /// <summary>
    /// A beolvasott számla XML (InvoiceDraft.bpc()) előtagjai: a gyökérelemé az adatelemeké, az első más névterű
    /// elemé (a NAV XML-ben a base: névtér: adószám, cím) az alaptípusoké. Ha nincs más névterű elem, ugyanaz.
    /// </summary>
    public void LoadXmlPaths(List<TreeNode> p_Nodes)
    {
        summaryElementPath = string.Empty;
        addressElementPath = string.Empty;
        if (p_Nodes == null || p_Nodes.Count == 0 || p_Nodes[0] == null)
            return;
        TreeNode root = p_Nodes[0];
        summaryElementPath = Prefix(root.GetName());
        addressElementPath = summaryElementPath;
        List<TreeNode> level = root.GetChildren();
        while (level != null && level.Count > 0)
        {
            List<TreeNode> next = new List<TreeNode>();
            foreach (TreeNode node in level)
            {
                if (node == null)
                    continue;
                if (node.GetFirstValue() != null && node.GetFirstValue() != root.GetFirstValue())
                {
                    addressElementPath = Prefix(node.GetName());
                    return;
                }
                if (node.GetChildren() != null)
                    next.AddRange(node.GetChildren());
            }
            level = next;
        }
    }

    /// <summary>Az elem teljes neve az előtaggal ("előtag:név"; üres előtagnál csak a név)</summary>
    public string FormatQueryKey(string p_Prefix, string p_Name)
    {
        return string.IsNullOrEmpty(p_Prefix) ? p_Name : p_Prefix + ":" + p_Name;
    }

    /// <summary>
    /// A számla sorai (az invoiceLines gyermekei közül a line elemek) könyvelési blokkokként: nettó, áfakulcs, áfa,
    /// és az áfakulcs áfakódjából (AFAKODOK_03 = kulcs) a p_AccountColumn oszlop áfaszámlája (szállítói számlánál
    /// AFAKODOK_04, vevőinél _05). p_AllFound: minden áfás sornak van áfaszámlája. Van-e legalább egy sor.
    /// </summary>
    public bool bhp(InvoiceDraft p_Invoice, List<TreeNode> p_Lines, List<BodyBlock> p_Blocks, ref bool p_AllFound, string p_AccountColumn)
    {
        Formatter formatter = new Formatter();
        QueryService queryService = null;
        p_AllFound = true;
        if (p_Lines == null)
            return false;
        foreach (TreeNode line in p_Lines)
        {
            if (line == null || line.GetName() != FormatQueryKey(summaryElementPath, StringTable.Get(-371537321)) || line.GetChildren() == null)
                continue;
            List<TreeNode> children = line.GetChildren();
            BodyBlock block = new BodyBlock() { LineNumber = Text(p_Invoice, children, -371537318), VatAccount = string.Empty };
            List<TreeNode> normal = p_Invoice.bpc(children, FormatQueryKey(summaryElementPath, StringTable.Get(-371538456)));
            List<TreeNode> simplified = p_Invoice.bpc(children, FormatQueryKey(summaryElementPath, StringTable.Get(-371538646)));
            if (normal != null)
            {
                block.NetAmount = formatter.ParseNumber(Text(p_Invoice, normal, -371538504));
                block.VatRate = Math.Round(formatter.ParseNumber(Text(p_Invoice, normal, -371538563)) * 100.0, 2);
                block.VatAmount = Text(p_Invoice, normal, -371538617) != string.Empty ? formatter.ParseNumber(Text(p_Invoice, normal, -371538617)) : Math.Round(block.NetAmount * block.VatRate / 100.0, 2);
            }
            else if (simplified != null)
            {
                // Egyszerűsített számla: bruttó összeg és áfatartalom; a kulcs = tartalom / (1 - tartalom), egészre kerekítve
                double content = formatter.ParseNumber(Text(p_Invoice, simplified, -371538674));
                double gross = formatter.ParseNumber(Text(p_Invoice, simplified, -371538746));
                block.VatRate = content > 0.0 && content < 1.0 ? Math.Round(content / (1.0 - content) * 100.0, 0) : 0.0;
                block.NetAmount = Math.Round(gross / (100.0 + block.VatRate) * 100.0, 2);
                block.VatAmount = Math.Round(gross - block.NetAmount, 2);
            }
            if (block.VatRate != 0.0)
            {
                queryService ??= new QueryService();
                block.VatAccount = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371588604), block.VatRate.ToString(CultureInfo.InvariantCulture), p_AccountColumn, null).Trim();
                if (block.VatAccount == string.Empty)
                    p_AllFound = false;
            }
            p_Blocks.Add(block);
        }
        return p_Blocks.Count > 0;
    }

    /// <summary>A p_Key nevű (adatnévtérbeli) elem szövege a csomópontok között; üres, ha nincs ilyen</summary>
    string Text(InvoiceDraft p_Invoice, List<TreeNode> p_Nodes, int p_Key)
    {
        TreeNode node = p_Nodes == null ? null : p_Invoice.FindNode(p_Nodes, FormatQueryKey(summaryElementPath, StringTable.Get(p_Key)));
        return node == null || node.GetDate() == null ? string.Empty : node.GetDate().Trim();
    }

    /// <summary>Az elemnév előtagja (a kettőspont előtti rész); üres, ha nincs</summary>
    static string Prefix(string p_Name)
    {
        int colon = (p_Name ?? string.Empty).IndexOf(':');
        return colon > 0 ? p_Name.Substring(0, colon) : string.Empty;
    }
}
