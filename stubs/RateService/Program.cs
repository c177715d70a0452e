// Az árfolyam-szolgáltatás helyettesítőjének indítója (lásd RateServer.cs):
//   dotnet run --project stubs/RateService -- [--port 18089] [--rates rates.csv]
// A kapu alapértéke a seed.sql ARFOLYAM_SZOLGALTATAS beállításában álló cím kapuja (18089); az árfolyamfájl
// alapértéke a program mellé másolt rates.csv. Ctrl+C (vagy a folyamat leállítása), konzolról indítva Enter is leállítja.
using System;
using System.IO;
using System.Threading;

namespace RateService
{
    public static class Program
    {
        public static int Main(string[] p_Args)
        {
            int port = 18089;
            string rates = Path.Combine(AppContext.BaseDirectory, "rates.csv");
            for (int i = 0; i + 1 < p_Args.Length; i += 2)
            {
                if (p_Args[i] == "--port")
                    port = int.Parse(p_Args[i + 1]);
                else if (p_Args[i] == "--rates")
                    rates = Path.GetFullPath(p_Args[i + 1]);
            }
            using (RateServer server = new RateServer(rates, port).Start())
            {
                Console.WriteLine("Árfolyam-szolgáltatás (helyettesítő): " + server.Address + "?deviza=EUR&datum=2026-03-02, árfolyamfájl: " + rates);
                using (ManualResetEventSlim stop = new ManualResetEventSlim())
                {
                    Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                    if (!Console.IsInputRedirected)
                        new Thread(() => { try { Console.ReadLine(); } catch (IOException) { } stop.Set(); }) { IsBackground = true }.Start();
                    stop.Wait();
                }
            }
            return 0;
        }
    }
}
