using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Reports;

/// <summary>
/// XML dokumentum TreeNode fában: felépítés csomópontonként (AddNode), keresés név szerint, mentés fájlba
/// és beolvasás fájlból. A csomópont neve az elem neve (előtaggal: "előtag:név"), a Date értéke az elem
/// szövege, a Children a gyermekelemei. A TreeNode ötelemű konstruktorával (előtag, névtér, név, érték, ...)
/// készült csomópont neve az előtag, a második értéke az elem neve, az első értéke a névtere.
/// A hívók ugyanazt a műveletet több néven írják: a második nevek az elsőre mutatnak.
/// </summary>
public class InvoiceDraft
{
    const string DefaultDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

    /// <summary>Az XML deklaráció, ahogy a fájl elejére kerül</summary>
    string declaration = DefaultDeclaration;
    /// <summary>Az előtag és saját névtér nélküli elemek névtere (null: nincs)</summary>
    string rootNamespace;
    /// <summary>A dokumentum legfelső szintű csomópontjai (a gyökérelem)</summary>
    List<TreeNode> nodes = new List<TreeNode>();

    static InvoiceDraft()
    {
        // ISO-8859-2 és más kódlapok a deklaráció szerinti íráshoz, olvasáshoz
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>Új, üres dokumentum kezdése a megadott XML deklarációval</summary>
    public void SetDeclaration(string p_Declaration)
    {
        declaration = p_Declaration ?? string.Empty;
        rootNamespace = null;
        nodes = new List<TreeNode>();
    }

    public void LoadTemplate(string p_Declaration) { SetDeclaration(p_Declaration); }
    public void Create(string p_Declaration) { SetDeclaration(p_Declaration); }

    /// <summary>A gyökérelem (és az előtag nélküli elemek) névterének beállítása</summary>
    public void SetRoot(string p_Namespace)
    {
        rootNamespace = string.IsNullOrEmpty(p_Namespace) ? null : p_Namespace;
    }

    public void WriteHeader(string p_Namespace) { SetRoot(p_Namespace); }

    /// <summary>
    /// A csomópont hozzáadása a szülő gyermekeihez (a szülő egy korábbi AddNode eredménye; null: a dokumentum
    /// legfelső szintje). Visszaadja az új csomópont gyermekeinek listáját, ehhez lehet a további elemeket adni.
    /// A TreeNode kételemű konstruktora (név, érték) az értéket a harmadik értékbe teszi, a Date üres marad:
    /// ilyenkor az érték a Date-be is bekerül, hogy a GetDate() és a mentés is lássa.
    /// </summary>
    public List<TreeNode> AddNode(List<TreeNode> p_Parent, TreeNode p_Node)
    {
        if (p_Node.GetDate() == null && p_Node.GetIsFolder() && p_Node.GetThirdValue() != null)
            p_Node.ReplaceDate(p_Node.GetThirdValue());
        (p_Parent ?? nodes).Add(p_Node);
        if (p_Node.Children == null)
            p_Node.Children = new List<TreeNode>();
        return p_Node.Children;
    }

    /// <summary>
    /// Az első p_Name nevű csomópont a listában vagy (szintenként lefelé) a leszármazottaik között;
    /// null: a dokumentum minden csomópontja között. Nincs ilyen: null.
    /// </summary>
    public TreeNode FindNode(List<TreeNode> p_Nodes, string p_Name)
    {
        List<TreeNode> level = p_Nodes ?? nodes;
        TreeNode found = null;
        while (found == null && level != null && level.Count > 0)
        {
            found = level.Find(n => n != null && QualifiedName(n) == p_Name);
            if (found == null)
                found = level.Find(n => n != null && LocalName(QualifiedName(n)) == LocalName(p_Name));
            if (found == null)
            {
                List<TreeNode> next = new List<TreeNode>();
                foreach (TreeNode node in level)
                    if (node?.Children != null)
                        next.AddRange(node.Children);
                level = next;
            }
        }
        return found;
    }


    /// <summary>
    /// A p_Name nevű csomópont (keresés, mint FindNode) gyermekeinek listája; null, ha nincs ilyen csomópont.
    /// </summary>
    public List<TreeNode> bpc(List<TreeNode> p_Nodes, string p_Name)
    {
        TreeNode node = FindNode(p_Nodes, p_Name);
        return node == null ? null : node.Children ?? new List<TreeNode>();
    }

    /// <summary>A dokumentum legfelső szintű csomópontjai</summary>
    public List<TreeNode> bpc()
    {
        return nodes;
    }

    /// <summary>
    /// A dokumentum beolvasása: p_Xml egy XML fájl neve, vagy (ha "&lt;" jellel kezdődik) maga az XML szöveg.
    /// Hiba esetén üres dokumentum marad, és az eredmény hamis.
    /// </summary>
    public bool nzc(string p_Xml)
    {
        nodes = new List<TreeNode>();
        rootNamespace = null;
        declaration = DefaultDeclaration;
        try
        {
            XmlDocument document = new XmlDocument();
            if ((p_Xml ?? string.Empty).TrimStart().StartsWith("<"))
                document.LoadXml(p_Xml);
            else
                document.Load(p_Xml);
            if (document.FirstChild is XmlDeclaration xmlDeclaration)
                declaration = xmlDeclaration.OuterXml;
            if (document.DocumentElement != null)
            {
                rootNamespace = string.IsNullOrEmpty(document.DocumentElement.NamespaceURI) ? null : document.DocumentElement.NamespaceURI;
                nodes.Add(ReadElement(document.DocumentElement));
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// A dokumentum mentése a fájlba a deklaráció kódolásával (p_Indent: tagolt, soronkénti elemekkel).
    /// Sikerült-e.
    /// </summary>
    public bool Save(string p_File, bool p_Indent)
    {
        try
        {
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = p_Indent,
                OmitXmlDeclaration = true,
                NewLineHandling = NewLineHandling.Entitize
            };
            using (StreamWriter stream = new StreamWriter(p_File, false, DeclaredEncoding()))
            {
                if (declaration != string.Empty)
                    stream.WriteLine(declaration);
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    bool first = true;
                    foreach (TreeNode node in nodes)
                    {
                        WriteNode(writer, node, first);
                        first = false;
                    }
                }
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool Close(string p_File, bool p_Indent) { return Save(p_File, p_Indent); }

    /// <summary>Az elem és leszármazottai csomópontként</summary>
    static TreeNode ReadElement(XmlElement p_Element)
    {
        List<TreeNode> children = new List<TreeNode>();
        foreach (XmlNode child in p_Element.ChildNodes)
            if (child is XmlElement element)
                children.Add(ReadElement(element));

        string ns = string.IsNullOrEmpty(p_Element.NamespaceURI) ? null : p_Element.NamespaceURI;
        TreeNode node = new TreeNode(p_Element.Name, ns, children.Count > 0 ? null : p_Element.InnerText, null);
        if (children.Count > 0)
            node.Children = children;
        return node;
    }

    /// <summary>Az elem kiírása: gyermekek nélkül a szövege a Date; az ötelemű TreeNode (név, attribútum, értéke,
    /// szöveg, -) attribútummal, mint az ÁNYK &lt;mezo eazon="kód"&gt;érték&lt;/mezo&gt; mezői</summary>
    void WriteNode(XmlWriter p_Writer, TreeNode p_Node, bool p_Root)
    {
        string prefix, localName, ns;
        NameParts(p_Node, out prefix, out localName, out ns);
        p_Writer.WriteStartElement(prefix, localName, ns);
        if (p_Root)
        {
            // Az előtagos névterek a gyökérelemen, hogy ne ismétlődjenek elemenként
            Dictionary<string, string> prefixes = new Dictionary<string, string>();
            CollectPrefixes(p_Node, prefixes);
            foreach (KeyValuePair<string, string> item in prefixes)
                if (item.Key != prefix)
                    p_Writer.WriteAttributeString("xmlns", item.Key, null, item.Value);
        }
        if (p_Node.GetSecondValue() != null)
            p_Writer.WriteAttributeString(p_Node.GetFirstValue(), p_Node.GetSecondValue());
        if (p_Node.Children != null && p_Node.Children.Count > 0)
        {
            foreach (TreeNode child in p_Node.Children)
                WriteNode(p_Writer, child, false);
        }
        else
        {
            if (!string.IsNullOrEmpty(p_Node.GetDate()))
                p_Writer.WriteString(p_Node.GetDate());
        }
        p_Writer.WriteEndElement();
    }

    /// <summary>Az elem előtagja, neve és névtere a csomópontból</summary>
    void NameParts(TreeNode p_Node, out string p_Prefix, out string p_LocalName, out string p_Namespace)
    {
        string name = QualifiedName(p_Node);
        int colon = name.IndexOf(':');
        p_Prefix = colon > 0 ? name.Substring(0, colon) : null;
        p_LocalName = colon >= 0 ? name.Substring(colon + 1) : name;
        p_Namespace = string.IsNullOrEmpty(p_Node.GetFirstValue()) || p_Node.GetSecondValue() != null ? (p_Prefix == null ? rootNamespace : null) : p_Node.GetFirstValue();
    }

    /// <summary>Az előtagos elemek névterei a csomópontban és leszármazottaiban</summary>
    void CollectPrefixes(TreeNode p_Node, Dictionary<string, string> p_Prefixes)
    {
        string prefix, localName, ns;
        NameParts(p_Node, out prefix, out localName, out ns);
        if (prefix != null && ns != null && !p_Prefixes.ContainsKey(prefix))
            p_Prefixes.Add(prefix, ns);
        if (p_Node.Children != null)
            foreach (TreeNode child in p_Node.Children)
                CollectPrefixes(child, p_Prefixes);
    }

    /// <summary>A csomópont teljes neve ("előtag:név" vagy név)</summary>
    static string QualifiedName(TreeNode p_Node)
    {
        return p_Node.Name ?? string.Empty;
    }

    /// <summary>A név előtag nélkül</summary>
    static string LocalName(string p_Name)
    {
        if (p_Name == null)
            return string.Empty;
        int colon = p_Name.IndexOf(':');
        return colon >= 0 ? p_Name.Substring(colon + 1) : p_Name;
    }

    /// <summary>A deklarációban megadott kódolás (BOM nélküli UTF-8, ha nincs megadva vagy ismeretlen)</summary>
    Encoding DeclaredEncoding()
    {
        Encoding encoding = new UTF8Encoding(false);
        Match match = Regex.Match(declaration ?? string.Empty, "encoding\\s*=\\s*[\"']([^\"']+)[\"']");
        if (match.Success)
        {
            try
            {
                Encoding declared = Encoding.GetEncoding(match.Groups[1].Value);
                if (declared.CodePage != Encoding.UTF8.CodePage)
                    encoding = declared;
            }
            catch (ArgumentException)
            {
            }
        }
        return encoding;
    }
}
