using System;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Kapcsolódás a szerverhez
    /// </summary>
    public sealed partial class LoginWindow : BaseWindow
    {
        private static Shared.MyConnect serverConnection, dataConnection;
        private static string serverName = string.Empty;
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly string registryPath = StringTable.Get(-371484604);
        private QueryService queryService;
        private FormController controller;

        /// <summary>
        /// Kapcsolódás a szerverhez
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
            SetupForm();
        }

        private void SetupForm()
        {
            controller = new FormController()
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(LoadSettings),
                Mode = EditMode.etpGetServer,
                Save = new SaveCallback(Login),
                StatusPanel = null,
                SaveButton = LoginButton
            };

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371474112), string.Empty, localizer.Translate(StringTable.Get(-371474121)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(controller.ValidateRequired), UserLabel, UserTextBox));
            controller.Start();
        }

        private bool LoadSettings()
        {
            RegistryKey tmpRrgKey = Registry.CurrentUser.OpenSubKey(registryPath);
            if (tmpRrgKey != null)
            {
                string tmpServName = tmpRrgKey.GetValue(StringTable.Get(-371474140)) == null ? string.Empty : tmpRrgKey.GetValue(StringTable.Get(-371474140)).ToString();
                ConnectionSettings.cbp(tmpRrgKey.GetValue(StringTable.Get(-371484644)) == null ? string.Empty : tmpRrgKey.GetValue(StringTable.Get(-371484644)).ToString());

                // Van neve ?
                if (tmpServName != null && tmpServName.Length > 0)
                {
                    UserTextBox.Text = tmpServName;
                }
                else
                {
                    UserTextBox.Text = StringTable.Get(-371474136);
                }
                tmpRrgKey.Close();
            }
            else
            {
                UserTextBox.Text = StringTable.Get(-371474136);
                tmpRrgKey = Registry.CurrentUser.CreateSubKey(registryPath);
                tmpRrgKey.SetValue(StringTable.Get(-371484644), StringTable.Get(-371474145), RegistryValueKind.String);
                tmpRrgKey.Close();
            }
            return true;
        }

        private bool Login()
        {
            bool tmpRes = false;

            try
            {
                RegistryKey tmpRrgKey;
                string tempafn = StringTable.Get(-371474173);

                string approectk = string.Empty, appro = string.Empty;

                if (ArchiveService.bdi(tempafn))
                {
                    BufferedFile tempdt = new BufferedFile(tempafn, 512);
                    tempdt.ald(FileMode.Open);
                    string tempka = tempdt.ntv();
                    string rekName = StringTable.Get(-371474180);

                    string keyData = Formatter.bli(tempka, rekName);
                    approectk = Formatter.nxd(keyData, StringTable.Get(-371474196));
                    appro = Formatter.nxd(keyData, StringTable.Get(-371474212));

                    tempdt.ald();
                }

                serverConnection = new Shared.MyConnect((string)Formatter.GetGlobal(StringTable.Get(-371474225)),
                                           (string)Formatter.GetGlobal(StringTable.Get(-371484211)),
                                           (string)Formatter.GetGlobal(StringTable.Get(-371474256)),
                                           UserTextBox.Text,      // Szerver neve
                                           PasswordBox.Password,
                                           string.Empty);

                if (tmpRes = serverConnection.Connect(UserTextBox.Text, PasswordBox.Password, approectk, appro))
                {
                    Formatter.SetGlobal(StringTable.Get(-371555370), serverConnection);

                    if (serverConnection.GetDatabaseType() == StringTable.Get(-371480318))
                    {
                        dataConnection = serverConnection;
                    }
                    else
                    {
                        dataConnection = new Shared.MyConnect(
                            (string)Formatter.GetGlobal(StringTable.Get(-371474225)),
                            (string)Formatter.GetGlobal(StringTable.Get(-371484211)),
                            (string)Formatter.GetGlobal(StringTable.Get(-371474256)),
                            UserTextBox.Text,               // Szerver neve
                            PasswordBox.Password,
                            string.Empty);

                        tmpRes = dataConnection.Connect(UserTextBox.Text, PasswordBox.Password, approectk, appro);
                        if (!tmpRes)
                        {
                            serverConnection.Disconnect();
                            return tmpRes;
                        }
                    }
                    Formatter.SetGlobal(StringTable.Get(-371480579), dataConnection);

                    queryService = new QueryService();
                    Formatter.SetGlobal(StringTable.Get(-371474267), StringTable.Get(-371474287));

                    Formatter.SetGlobal(StringTable.Get(-371581409), queryService.SaveRecordFields(StringTable.Get(-371581409), null, null, null));

                    UserRecord tmpDataSet = queryService.LoadRecordDetails(null, UserTextBox.Text);
                    tmpRes = tmpDataSet != null;

                    if (tmpRes)
                    {
                        tmpRes = PasswordBox.Password == Formatter.nwz(tmpDataSet.alw());
                        if (tmpRes)
                        {
                            tmpRrgKey = Registry.CurrentUser.OpenSubKey(registryPath, true);
                            if (tmpRrgKey != null)
                            {
                                tmpRrgKey.SetValue(StringTable.Get(-371474140), UserTextBox.Text, RegistryValueKind.String);
                                tmpRrgKey.Close();
                            }
                            else
                            {
                                tmpRrgKey = Registry.CurrentUser.CreateSubKey(registryPath, true);
                                tmpRrgKey.SetValue(StringTable.Get(-371474140), UserTextBox.Text, RegistryValueKind.String);
                                tmpRrgKey.Close();
                            }
                        }
                    }

                    if (tmpRes)
                    {
                        serverName = UserTextBox.Text;
                        Formatter.SetGlobal(StringTable.Get(-371586104), serverName);
                        queryService.WriteLogEntry(localizer.Translate(StringTable.Get(-371474298)), null);
                        DialogResult = tmpRes;
                    }
                    else
                    {
                        serverConnection.Disconnect();
                    }
                    Close();
                }
            }
            catch { }       // Nem sikerül a csatlakozás
            return tmpRes;
        }

        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                LoginButton.Focus();
            }
        }
    }
}
