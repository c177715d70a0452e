using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public partial class RecordSearchWindow : Window
    {
        Formatter g = new Formatter();
        CalculationContext dm;
        Localizer l;
        string sTipus;
        string sColName;
        int iColInd;
        int iKeresMez;

        public RecordSearchWindow(CalculationContext form)
        {
            InitializeComponent();

            dm = form;
            dm.Mode = EditMode.TablaOszlop;
            l = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            Title = l.Translate(StringTable.Get(-371685854)) + "::" + form.Caption() + "::" + form.dff();

            iKeresMez = form.dfd();

            form.ddc = true;

            searchBox.Text = form.ddb.Length == 1 ? form.ddb : form.ddb.Length == 0 ? string.Empty : form.ddb[0].ToString();
            searchBox.Focus();
            searchBox.CaretIndex = form.ddb.Length;
            form.ddb = string.Empty;

            sColName = form.ofs();
            iColInd = form.ofw(sColName);
            sTipus = form.dfe(sColName);

            if (sTipus == "INTEGER")
            {
                hintLabel.Text = l.Translate("5.1.30cM");
                searchBox.MaxLength = 10;
            }
            else if (sTipus == "TEXT" || sTipus == "VARCHAR")
            {
                hintLabel.Text = l.Translate("3.1.57sM");
                searchBox.MaxLength = 30;
            }
            else
            {
                hintLabel.Text = l.Translate("3.3.21lM");
                searchBox.MaxLength = 10;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.dm.ddc = false;
        }

        private void btnKeres_Click(object sender, RoutedEventArgs e)
        {
            string StrKeres = string.Empty;

            if (findFirstBox.IsChecked == true)
            {
                dm.ddc = false;
                int iMuvelet = 0;

                if (sTipus == "INTEGER")
                {
                    if (!g.nxg(searchBox.Text))
                    {
                        DialogHelper.Show(this, l.Translate("5.1.7dN"), l.Translate("dCM"), MessageKind.Information);
                        return;
                    }

                    StrKeres = g.FormatDate(g.ParseDate(searchBox.Text));
                }
                else if (sTipus == "TEXT" || sTipus == "VARCHAR")
                {
                    iMuvelet = 6;
                    StrKeres = searchBox.Text;
                }
                else
                {
                    Shared.MyConnect myConn = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
                    System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                    if (myConn.GetDatabaseType() == "ACCESS")
                    {
                        StrKeres = searchBox.Text.Replace(',', '.');
                    }
                    else
                    {
                        StrKeres = searchBox.Text.Replace(numberFormat.NumberGroupSeparator, string.Empty);
                    }
                }
                
                dm.ddl.Clear();
                dm.ddf[0] = StrKeres;
                dm.ddg[0] = sColName;
                dm.ddf[1] = string.Empty;
                dm.ddg[1] = string.Empty;
                dm.ddf[2] = string.Empty;
                dm.ddg[2] = string.Empty;
                dm.dev = string.Empty;

                if (sColName.Length > 0)
                {
                    dm.dfd(sColName, sTipus, StrKeres, iMuvelet, string.Empty);

                    dm.ogd();

                    foreach (CalculationContext w in dm.dcb)
                    {
                        dm.dfd(dm, w);
                    }
                    dm.ddc = true;
                }

                searchBox.Focus();
                return;
            }

            int i;
            Int32 iKezdet = (forwardButton.IsChecked == true) ? 0 : dm.dbz.Items.Count - 1;
            Int32 iLepes = (forwardButton.IsChecked == true) ? -1 : 1;
            double dDouble = 0;
            DateTime dtIdo = DateTime.Now;
            if (sTipus == "TEXT" || sTipus == "VARCHAR")
            {
                StrKeres = (caseSensitiveBox.IsChecked == false) ? searchBox.Text.ToLower() : searchBox.Text;
            }
            else if (sTipus == "FLOAT")
            {
                double.TryParse(searchBox.Text, out dDouble);
            }
            else if (sTipus == "INTEGER")
            {
                dtIdo = g.ParseDate(searchBox.Text);
            }
            IDataRecord dr;
            IList<DataGridCellInfo> Gridcells = dm.dbz.SelectedCells;

            Int32 sor1;
            if (iKeresMez == -1)
            {
                sor1 = (forwardButton.IsChecked == true) ? dm.dfd() - 1 : dm.dfd() + 1;
            }
            else
            {
                sor1 = (forwardButton.IsChecked == true) ? iKeresMez - 1 : iKeresMez + 1;
            }

            if (Gridcells.Count > 0)
            {
                if (sor1 < 0) { sor1 = 0; }

                if (sor1 > dm.dbz.Items.Count - 1) { sor1 = dm.dbz.Items.Count - 1; }

                for (i = sor1; i != iKezdet; i += iLepes)
                {
                    dr = (IDataRecord)dm.dbz.Items[i];

                    if (sTipus == "TEXT" || sTipus == "VARCHAR")
                    {
                        try
                        {
                            string strMezoErtek = (caseSensitiveBox.IsChecked == false) ? dr.GetString(iColInd).ToLower() : dr.GetString(iColInd);
                            if (startsWithBox.IsChecked == true)
                            {
                                if (strMezoErtek.Length >= StrKeres.Length && strMezoErtek.Substring(0, StrKeres.Length) == StrKeres)
                                {
                                    dm.dbz.SelectedIndex = iKeresMez = dm.dcx = i;
                                    dm.dbz.ScrollIntoView(dr);
                                    break;
                                }
                            }
                            else
                            {
                                if (strMezoErtek.Contains(StrKeres))
                                {
                                    dm.dbz.SelectedIndex = iKeresMez = dm.dcx = i;
                                    dm.dbz.ScrollIntoView(dr);
                                    break;
                                }
                            }
                        }
                        catch { }
                    }
                    else if (sTipus == "FLOAT")
                    {
                        try
                        {
                            double douMezoErtek = dr.GetDouble(iColInd);
                            if (dDouble == douMezoErtek)
                            {
                                dm.dbz.SelectedIndex = iKeresMez = dm.dcx = i;
                                dm.dbz.ScrollIntoView(dr);
                                break;
                            }
                        }
                        catch { }
                    }
                    else if (sTipus == "INTEGER")
                    {
                        try
                        {
                            DateTime dtMezoErtek = dr.GetDateTime(iColInd);
                            if (dtMezoErtek.Year == dtIdo.Year && dtMezoErtek.Month == dtIdo.Month && dtMezoErtek.Day == dtIdo.Day)
                            {
                                dm.dbz.SelectedIndex = iKeresMez = dm.dcx = i;
                                dm.dbz.ScrollIntoView(dr);
                                break;
                            }
                        }
                        catch { }
                    }
                }
            }
            searchBox.Focus();
        }

        private void OnEnterPress(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                findButton.Focus();
            }
            else if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public static string ShowSearchWindow(CalculationContext dm)
        {
            RecordSearchWindow form = new RecordSearchWindow(dm)
            {
                Owner = dm.Window,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            form.ShowDialog();

            return string.Empty;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            dm.dbz.kco(dm.dcx);
        }
    }
}
