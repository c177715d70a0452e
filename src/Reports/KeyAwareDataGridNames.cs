namespace Reports
{
    /// <summary>
    /// A lista rácsának (KeyAwareDataGrid) további nevei: a hívók egy része így írja.
    /// </summary>
    public static class KeyAwareDataGridNames
    {
        /// <summary>A sor kiválasztása, és a fókusz a rácsra (kco)</summary>
        public static void SelectRow(this KeyAwareDataGrid p_Grid, int p_Index) { p_Grid.kco(p_Index); }
    }
}
