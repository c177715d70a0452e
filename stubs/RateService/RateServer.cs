// Az árfolyam-szolgáltatás helyettesítője. A program (InvoiceController.GetExchangeRateAsync a RemoteClienttel) egy
// webszolgáltatástól kéri egy devizanem napi árfolyamát; az a szolgáltatás itt nem érhető el. Ez a kis HTTP szerver
// ugyanarra a kérésre ugyanolyan formájú választ ad, egy árfolyamfájlból.
//
// Kérés:   GET <cím>?deviza=EUR&datum=2026-03-02        (a cím útvonala bármi lehet, pl. /arfolyam)
// Válasz:  EUR;2026-03-02;2026-03-02;395,12;1            (200, text/plain)
//          devizanem; a kért nap; az árfolyam napja (a kért nap vagy az előtte utolsó jegyzett nap); az árfolyam
//          (tizedesvesszővel); egység. A hívó a negyedik elemet veszi árfolyamnak.
//          Ha a devizanemnek nincs árfolyama a kért napig: 404, üres válasz (a hívó ezt üres árfolyamnak veszi).
// Árfolyamfájl: soronként devizanem;dátum;árfolyam (a dátum éééé-hh-nn, az árfolyam tizedesponttal vagy -vesszővel);
//          a # kezdetű és az üres sorok megjegyzések. A fájlt minden kérésnél újraolvassa.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RateService
{
    /// <summary>A helyettesítő árfolyam-szolgáltatás: HTTP szerver a 127.0.0.1 címen, a megadott kapun</summary>
    public sealed class RateServer : IDisposable
    {
        readonly string ratesFile;
        readonly HttpListener listener = new HttpListener();
        Task loop;

        /// <summary>A szerver kapuja</summary>
        public int Port { get; }

        /// <summary>A szolgáltatás címe, ahogy a beállításba (ARFOLYAM_SZOLGALTATAS) kerül</summary>
        public string Address { get { return "http://127.0.0.1:" + Port + "/arfolyam"; } }

        public RateServer(string p_RatesFile, int p_Port)
        {
            ratesFile = p_RatesFile;
            Port = p_Port;
            listener.Prefixes.Add("http://127.0.0.1:" + p_Port + "/");
        }

        /// <summary>Egy szabad kapu a helyi gépen</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A szerver indítása (a kérések kiszolgálása a háttérben fut)</summary>
        public RateServer Start()
        {
            listener.Start();
            loop = Task.Run(Serve);
            return this;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    break; // leállították
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
                {
                    // a kliens közben bontotta a kapcsolatot
                }
            }
        }

        void Answer(HttpListenerContext p_Context)
        {
            string answer = Rate(p_Context.Request.QueryString["deviza"], p_Context.Request.QueryString["datum"]);
            byte[] body = Encoding.UTF8.GetBytes(answer);
            p_Context.Response.StatusCode = answer.Length > 0 ? 200 : 404;
            p_Context.Response.ContentType = "text/plain; charset=utf-8";
            p_Context.Response.ContentLength64 = body.Length;
            p_Context.Response.OutputStream.Write(body, 0, body.Length);
            p_Context.Response.Close();
        }

        /// <summary>
        /// A válasz a devizanemre és a napra (a formát lásd a fájl elején); üres, ha nincs árfolyam vagy hibás a kérés
        /// </summary>
        public string Rate(string p_Currency, string p_Date)
        {
            DateTime day;
            string currency = (p_Currency ?? string.Empty).Trim().ToUpperInvariant();
            if (currency.Length == 0 || !DateTime.TryParseExact((p_Date ?? string.Empty).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
                return string.Empty;
            DateTime found = DateTime.MinValue;
            decimal rate = 0;
            foreach (KeyValuePair<DateTime, decimal> entry in Rates(currency))
            {
                if (entry.Key <= day && entry.Key > found)
                {
                    found = entry.Key;
                    rate = entry.Value;
                }
            }
            if (found == DateTime.MinValue)
                return string.Empty;
            return string.Join(";", currency, day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), found.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                rate.ToString(CultureInfo.InvariantCulture).Replace('.', ','), "1");
        }

        /// <summary>A devizanem árfolyamai a fájlból (nap, árfolyam)</summary>
        IEnumerable<KeyValuePair<DateTime, decimal>> Rates(string p_Currency)
        {
            var rates = new List<KeyValuePair<DateTime, decimal>>();
            if (!File.Exists(ratesFile))
                return rates;
            foreach (string line in File.ReadAllLines(ratesFile))
            {
                string[] parts = line.Split(';');
                DateTime day;
                decimal rate;
                if (line.TrimStart().StartsWith("#") || parts.Length < 3 || parts[0].Trim().ToUpperInvariant() != p_Currency)
                    continue;
                if (DateTime.TryParseExact(parts[1].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)
                    && decimal.TryParse(parts[2].Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out rate))
                    rates.Add(new KeyValuePair<DateTime, decimal>(day, rate));
            }
            return rates;
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
            try
            {
                loop?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }
    }
}
