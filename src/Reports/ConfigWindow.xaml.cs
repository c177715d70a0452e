using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Shared;

namespace Reports
{
    /// <summary>
    /// 181  Rendszerkép paraméterei
    /// </summary>
    public sealed partial class ConfigWindow : BaseWindow
    {
        // Az űrlapon kezelt adatok a logikai eljárásoknak

        private readonly MyConnect _connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));  // Kapcsolódás az adatbázishoz

        public ConfigWindow()
        {
            // Ez az ablak a főablakból kerül megnyitásra
            Owner = System.Windows.Application.Current.MainWindow;

            InitializeComponent();

            // Be kell töltenem a konfigurációs paraméterek közül, a gyűjteményt

            MyQuery cmd;

            cmd = _connection.AddQuery(StringTable.Get(-371508180), new List<QueryParameter>(), true);
            if (cmd.Status)      // Ha volt találat, akkor betöltöm
            {
                ScriptBox.Text = cmd.FieldGet(StringTable.Get(-371527261));    // A listát betöltöm                                                      
            }

            cmd.FreeQuery();
        }

        private void ExecuteButton_Click(object sender, RoutedEventArgs e) // Execute command
        {


            DbTransaction transaction = null;
            bool success = false;
            try
            {
                if (ScriptBox.SelectionLength > 0)
                {
                    string[] commands = ScriptBox.Text.Substring(ScriptBox.SelectionStart, ScriptBox.SelectionLength).Replace(StringTable.Get(-371488770), string.Empty).Split(new string[] { StringTable.Get(-371507227) }, StringSplitOptions.None);
                    if (commands.Length != 0 && commands[0].Length >= 6)
                    {
                        if (commands[0].Trim().ToUpper().Substring(0, 6) != StringTable.Get(-371507221))    // Ha nem beszúró parancs, akkor tranzakciós mód
                        {
                            transaction = _connection.BeginTransaction();
                        }
                    }
                    foreach (string command in commands)
                    {
                        if (command.ToUpper().Trim() != string.Empty && command.ToUpper().Trim().Length >= 6)
                        {
                            if (command.ToUpper().Trim().Substring(0, 6) == StringTable.Get(-371507221))
                            {
                                MyQuery cmd = _connection.AddQuery(command, new List<QueryParameter>(), false, transaction);
                                if (cmd.LastError != string.Empty)
                                {
                                    ScriptBox.Text += StringTable.Get(-371507236) + cmd.LastError;
                                }
                                break;
                            }
                            else
                            {
                                success = _connection.Execute(command, new List<QueryParameter>(), transaction) >= 0;
                                if (!success)
                                {
                                    ScriptBox.Text += StringTable.Get(-371507236) + _connection.LastError;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ScriptBox.Text += StringTable.Get(-371507236) + ex.Message;
                success = false;
            }

            if (success)
            {
                if (transaction != null)
                {
                    _connection.Commit(transaction);
                }
            }
            else
            {
                if (transaction != null)
                {
                    _connection.Rollback(transaction);
                }
            }
        }

        private void SaveScript(object sender, RoutedEventArgs e) // Insert command
        {
            DbTransaction transaction = _connection.BeginTransaction();

            if (_connection.Execute(StringTable.Get(-371507261),    // A parancs, (A parancsnak van feltöltő eljárása)
                new List<QueryParameter>{new QueryParameter                    // Paraméterek paraméterjelölő vagy paramátergyűjteménnyel
                    {
                        cqz=StringTable.Get(-371527261), cra=ScriptBox.Text
                    },  new QueryParameter
                    {
                        cqz=StringTable.Get(-371571914),cra=StringTable.Get(-371507322)
                    }
                }, transaction) >= 0)                   // A végrehajtás eredménye, tranzakciós módban
            {
                _connection.Commit(transaction);
            }
            else
            {
                _connection.Rollback(transaction);
            }
        }
    }
}
