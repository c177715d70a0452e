using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Az adatbázis-szolgáltatók, amelyekkel a kapcsolat megnyitható.
    /// </summary>
    public partial class MyConnect
    {
        /// <summary>
        /// A kezelt adatbázis típusok (MDF: SQLite fájl, MYSQL: MariaDB szerver), elöl a kapcsolat saját típusa
        /// </summary>
        public List<ListItem2> Provider()
        {
            var items = new List<ListItem2> { new ListItem2 { Name = StringTable.Get(-371480318) }, new ListItem2 { Name = StringTable.Get(-371565134) } };
            ListItem2 own = items.Find(i => i.Name == databaseType);
            if (own != null)
            {
                items.Remove(own);
                items.Insert(0, own);
            }
            return items;
        }
    }
}
