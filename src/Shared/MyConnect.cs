using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Shared
{
    /// <summary>
    /// Adatbázis kapcsolat. A szerver típus MariaDB (MySqlConnector), a fájl típus (.mdf helyett) SQLite fájl.
    /// </summary>
    public partial class MyConnect
    {
        private readonly string databaseType;
        private readonly string serverAddress;
        private readonly string databaseName;
        private string loginName;
        private string password;
        private readonly string options;
        private DbConnection connection;

        /// <summary>Az utolsó művelet sikeres volt-e</summary>
        public bool Status { get; private set; }

        /// <summary>Az utolsó hiba szövege</summary>
        public string LastError { get; private set; }

        /// <param name="p_Type">Adatbázis típus (szerver vagy fájl)</param>
        /// <param name="p_Server">Szerver címe (host vagy host:port)</param>
        /// <param name="p_Database">Adatbázis neve, fájl típusnál a fájl útvonala</param>
        /// <param name="p_User">Felhasználó</param>
        /// <param name="p_Password">Jelszó</param>
        /// <param name="p_Options">További kapcsolati beállítások (név=érték;...)</param>
        public MyConnect(string p_Type, string p_Server, string p_Database, string p_User, string p_Password, string p_Options)
        {
            databaseType = p_Type;
            serverAddress = p_Server;
            databaseName = p_Database;
            loginName = p_User;
            password = p_Password;
            options = p_Options;
            LastError = string.Empty;
        }

        public string GetDatabaseType() { return databaseType; }
        public string GetServerAddress() { return serverAddress; }
        public string GetLoginName() { return loginName; }
        public string GetPassword() { return password; }

        /// <summary>Megszakadt kapcsolatnál a következő parancs előtt újra kapcsolódik</summary>
        public bool Reconnect { get; set; } = true;

        /// <summary>Kapcsolódás a kapott felhasználóval és jelszóval</summary>
        public bool Login()
        {
            return Connect(loginName, password);
        }

        internal bool IsFile { get { return databaseType == StringTable.Get(-371480318); } }

        /// <summary>
        /// Kapcsolódás az adatbázishoz
        /// </summary>
        public bool Connect(string p_User, string p_Password)
        {
            return Connect(p_User, p_Password, string.Empty, string.Empty);
        }

        /// <summary>
        /// Kapcsolódás; a szerverhez ügyféltanúsítvánnyal (kulcsfájl és tanúsítványfájl), ha meg vannak adva
        /// </summary>
        public bool Connect(string p_User, string p_Password, string p_CertificateKey, string p_Certificate)
        {
            loginName = p_User;
            password = p_Password;
            try
            {
                if (connection != null)
                    connection.Dispose();
                if (IsFile)
                {
                    // Csak meglévő adatbázis fájlhoz kapcsolódik, hacsak a beállítások (Mode=...) mást nem mondanak
                    var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder(options ?? string.Empty) { DataSource = databaseName };
                    if (!(options ?? string.Empty).ToLowerInvariant().Contains("mode="))
                        builder.Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWrite;
                    connection = new Microsoft.Data.Sqlite.SqliteConnection(builder.ToString());
                }
                else
                {
                    var builder = new MySqlConnector.MySqlConnectionStringBuilder(options ?? string.Empty) { Database = databaseName, UserID = loginName, Password = password };
                    string[] address = (serverAddress ?? string.Empty).Split(':');
                    builder.Server = address[0];
                    if (address.Length > 1)
                        builder.Port = uint.Parse(address[1]);
                    if (!string.IsNullOrEmpty(p_Certificate))
                    {
                        builder.SslCert = p_Certificate;
                        builder.SslKey = p_CertificateKey;
                        builder.SslMode = MySqlConnector.MySqlSslMode.Required;
                    }
                    connection = new MySqlConnector.MySqlConnection(builder.ToString());
                }
                connection.Open();
                return SetStatus(true, string.Empty);
            }
            catch (Exception ex)
            {
                connection = null;
                return SetStatus(false, ex.Message);
            }
        }

        public void Disconnect()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>A kapcsolat készletben (pool) tartott tétlen kapcsolatainak elengedése</summary>
        public void FreeResource()
        {
            if (connection is MySqlConnector.MySqlConnection)
                MySqlConnector.MySqlConnection.ClearPool((MySqlConnector.MySqlConnection)connection);
            else if (connection is Microsoft.Data.Sqlite.SqliteConnection)
                Microsoft.Data.Sqlite.SqliteConnection.ClearPool((Microsoft.Data.Sqlite.SqliteConnection)connection);
        }

        internal bool SetStatus(bool p_Status, string p_Error)
        {
            Status = p_Status;
            LastError = p_Error;
            return p_Status;
        }

        /// <summary>
        /// Lekérdezés futtatása; a visszaadott lekérdezés az első soron áll
        /// </summary>
        public MyQuery AddQuery(string p_Query, List<QueryParameter> p_Params, bool p_Open, QueryOptions p_Transaction = null)
        {
            MyQuery query = new MyQuery(this);
            if (p_Open)
                query.Open(p_Query, p_Params, p_Transaction);
            return query;
        }

        public MyQuery AddQuery(QueryOptions p_Transaction, string p_Query, List<QueryParameter> p_Params, bool p_Open)
        {
            return AddQuery(p_Query, p_Params, p_Open, p_Transaction);
        }

        /// <summary>
        /// A lekérdezés sorai rekordokként (a listák rácsának); hibánál üres lista
        /// </summary>
        public List<DbDataRecord> ReadRecords(string p_Query, List<QueryParameter> p_Params)
        {
            var records = new List<DbDataRecord>();
            try
            {
                using (DbCommand command = CreateCommand(p_Query, p_Params, null))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    DbEnumerator rows = new DbEnumerator(reader, false);
                    while (rows.MoveNext())
                        records.Add((DbDataRecord)rows.Current);
                }
                SetStatus(true, string.Empty);
            }
            catch (Exception ex)
            {
                SetStatus(false, ex.Message);
            }
            return records;
        }

        public void FreeQuery(MyQuery p_Query)
        {
            p_Query.FreeQuery();
        }

        /// <summary>
        /// Parancs futtatása; az érintett sorok száma, hibánál -1
        /// </summary>
        public int Execute(string p_Command, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            try
            {
                using (DbCommand command = CreateCommand(p_Command, p_Params, p_Transaction))
                {
                    int result = command.ExecuteNonQuery();
                    SetStatus(true, string.Empty);
                    return result;
                }
            }
            catch (Exception ex)
            {
                SetStatus(false, ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Új, üres adatbázis: fájl típusnál a megadott SQLite fájl (nem lehet már meglévő), szerver típusnál
        /// CREATE DATABASE ezen a kapcsolaton (utf8mb4, magyar rendezés). Hamis és LastError, ha nem sikerült.
        /// </summary>
        public bool CreateDatabase(string p_Database)
        {
            try
            {
                if (IsFile)
                {
                    if (System.IO.File.Exists(p_Database))
                        return SetStatus(false, string.Format(new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))).Translate(StringTable.Get(-371400556)), p_Database));
                    var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { DataSource = p_Database, Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWriteCreate, Pooling = false };
                    using (var file = new Microsoft.Data.Sqlite.SqliteConnection(builder.ToString()))
                    {
                        file.Open();
                        using (DbCommand command = file.CreateCommand())
                        {
                            // az új fájlba is kerüljön SQLite fejléc (különben 0 bájtos marad)
                            command.CommandText = "PRAGMA user_version = 0";
                            command.ExecuteNonQuery();
                        }
                    }
                    return SetStatus(true, string.Empty);
                }
                return Execute("CREATE DATABASE `" + p_Database.Replace("`", string.Empty) + "` CHARACTER SET utf8mb4 COLLATE utf8mb4_hungarian_ci", new List<QueryParameter>(), null) >= 0;
            }
            catch (Exception ex)
            {
                return SetStatus(false, ex.Message);
            }
        }

        /// <summary>
        /// A tábla (nézet) létrehozása a leírása szerint, ha még nincs ilyen nevű (a két motor ugyanazt a szöveget futtatja)
        /// </summary>
        internal bool CreateTable(TableDefinition p_Table, QueryOptions p_Transaction)
        {
            string command;
            if (p_Table.Query != null)
            {
                command = "CREATE VIEW IF NOT EXISTS " + p_Table.Table + " AS " + p_Table.Query;
            }
            else
            {
                var lines = new List<string>();
                foreach (KeyValuePair<string, string> column in p_Table.Columns)
                    lines.Add("    " + column.Key + " " + column.Value);
                if (p_Table.PrimaryKey.Count > 0)
                    lines.Add("    PRIMARY KEY (" + string.Join(", ", p_Table.PrimaryKey) + ")");
                command = "CREATE TABLE IF NOT EXISTS " + p_Table.Table + " (\n" + string.Join(",\n", lines) + "\n)";
            }
            return Execute(command, new List<QueryParameter>(), p_Transaction) >= 0;
        }

        public DbTransaction BeginTransaction()
        {
            try
            {
                DbTransaction transaction = new DbTransaction { Transaction = connection.BeginTransaction() };
                SetStatus(true, string.Empty);
                return transaction;
            }
            catch (Exception ex)
            {
                SetStatus(false, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Bejegyzés ennek az adatbázisnak az eseménynaplójába (dátum, idő, gép, felhasználó, szöveg) a megadott
        /// tranzakcióban, vagy ha nincs, a sajátjában.
        /// </summary>
        public void Log(string p_Message, QueryOptions p_Transaction = null)
        {
            QueryOptions transaction = p_Transaction ?? BeginTransaction();
            MyQuery query = AddQuery(StringTable.Get(-371571370), new List<QueryParameter>(), true, transaction);
            query.ClearFieldsInfo();
            query.FieldPutDate(StringTable.Get(-371571420), DateTime.Now);
            query.FieldPut(StringTable.Get(-371571433), DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            query.FieldPut(StringTable.Get(-371571450), Environment.MachineName);
            query.FieldPut(StringTable.Get(-371571447), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
            query.FieldPut(StringTable.Get(-371571464), p_Message);
            query.FieldPut(StringTable.Get(-371571477), StringTable.Get(-371548330));
            bool inserted = query.Insert(StringTable.Get(-371571494), transaction) >= 0;
            query.FreeQuery();
            if (p_Transaction == null && inserted)
                Commit(transaction);
            else if (p_Transaction == null)
                Rollback(transaction);
        }

        public bool Commit(QueryOptions p_Transaction)
        {
            return EndTransaction(p_Transaction, true);
        }

        public bool Rollback(QueryOptions p_Transaction)
        {
            return EndTransaction(p_Transaction, false);
        }

        /// <summary>A tranzakció véglegesítése vagy visszagörgetése</summary>
        private bool EndTransaction(QueryOptions p_Transaction, bool p_Commit)
        {
            try
            {
                if (p_Commit)
                    p_Transaction.Transaction.Commit();
                else
                    p_Transaction.Transaction.Rollback();
                p_Transaction.Transaction.Dispose();
                return SetStatus(true, string.Empty);
            }
            catch (Exception ex)
            {
                return SetStatus(false, ex.Message);
            }
        }

        /// <summary>
        /// Parancs összeállítása. A paraméterek neve az oszlop neve: az SQL szöveg minden @név előfordulása
        /// a soron következő azonos nevű paramétert kapja; ha az elfogyott, az utolsót újra.
        /// A ? helyére a lista következő, még fel nem használt paramétere kerül.
        /// </summary>
        internal DbCommand CreateCommand(string p_Command, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            if (connection == null)
                throw new InvalidOperationException(new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))).Translate(StringTable.Get(-371400557)));
            if (Reconnect && connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            DbCommand command = connection.CreateCommand();
            if (p_Transaction != null)
                command.Transaction = p_Transaction.Transaction;
            var used = new HashSet<QueryParameter>();
            var last = new Dictionary<string, QueryParameter>(StringComparer.OrdinalIgnoreCase);
            var text = new System.Text.StringBuilder();
            char quote = '\0';
            for (int i = 0; i < p_Command.Length; i++)
            {
                char c = p_Command[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '?')
                {
                    // Helyi paraméter: a lista következő, még fel nem használt eleme
                    QueryParameter parameter = (p_Params ?? new List<QueryParameter>()).Find(p => !used.Contains(p));
                    if (parameter != null)
                    {
                        used.Add(parameter);
                        text.Append(AddParameter(command, parameter));
                        continue;
                    }
                }
                else if (c == '@' && i + 1 < p_Command.Length && (char.IsLetter(p_Command[i + 1]) || p_Command[i + 1] == '_'))
                {
                    int end = i + 1;
                    while (end < p_Command.Length && (char.IsLetterOrDigit(p_Command[end]) || p_Command[end] == '_'))
                        end++;
                    string name = p_Command.Substring(i + 1, end - i - 1);
                    QueryParameter parameter = null;
                    foreach (QueryParameter current in p_Params ?? new List<QueryParameter>())
                    {
                        if (!used.Contains(current) && string.Equals(current.Name, name, StringComparison.OrdinalIgnoreCase))
                        {
                            parameter = current;
                            break;
                        }
                    }
                    if (parameter == null)
                        last.TryGetValue(name, out parameter);
                    if (parameter != null)
                    {
                        used.Add(parameter);
                        last[name] = parameter;
                        text.Append(AddParameter(command, parameter));
                        i = end - 1;
                        continue;
                    }
                }
                text.Append(c);
            }
            command.CommandText = text.ToString();
            return command;
        }

        static string AddParameter(DbCommand p_Command, QueryParameter p_Parameter)
        {
            DbParameter parameter = p_Command.CreateParameter();
            parameter.ParameterName = "@p" + p_Command.Parameters.Count;
            parameter.Value = ToDbValue(p_Parameter.Value);
            p_Command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        internal static object ToDbValue(object p_Value)
        {
            if (p_Value == null)
                return DBNull.Value;
            if (p_Value is DateTime)
            {
                DateTime date = (DateTime)p_Value;
                if (date == DateTime.MinValue)
                    return DBNull.Value;
                return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return p_Value;
        }
    }
}
