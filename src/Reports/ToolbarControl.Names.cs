using System.Windows;

namespace Reports
{
    /// <summary>
    /// A panel beállításának további nevei: a ConfigurationWindow első lapja (InitializePanel) és a haladó lapja
    /// (AdvancedPanel: HasContent / LoadContent), a PreviewWindow így hívja a Setup-ot és az IsPanelReady-t.
    /// </summary>
    public sealed partial class ToolbarControl
    {
        public void InitializePanel(Window owner, string userCode, string rights) { Setup(owner, userCode, rights); }
        public void LoadContent(Window owner, string userCode, string rights) { Setup(owner, userCode, rights); }
        public new bool HasContent() { return IsPanelReady(); }

        /// <summary>A cégek listájában a cég kiválasztása a kódja (T103_01) szerint</summary>
        public bool SelectCompany(string companyCode)
        {
            return firstRequest != null && firstRequest.Locate(StringTable.Get(-371555574), companyCode);
        }
    }
}
