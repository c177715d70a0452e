using System;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Árfolyam-lekérdezés egy webszolgáltatástól (HTTP GET). A válasz a szolgáltatás pontosvesszővel
/// tagolt sora (a hívó a 4. elemét használja árfolyamként); hiba esetén üres szöveg.
/// </summary>
public class RemoteClient
{
    static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>A szolgáltatás címe</summary>
    string address = string.Empty;
    /// <summary>A kérés (útvonal és paraméterek) mintája: {0} = devizanem, {1} = dátum</summary>
    string request = string.Empty;

    /// <summary>A szolgáltatás címének és a kérés mintájának ({0} = devizanem, {1} = dátum) beállítása</summary>
    public void bqy(string p_Address, string p_Request)
    {
        address = p_Address ?? string.Empty;
        request = p_Request ?? string.Empty;
    }

    /// <summary>A devizanem árfolyama a megadott napon: a szolgáltatás válasza, vagy üres szöveg, ha nem sikerült</summary>
    public async Task<string> bqz(string p_Currency, string p_Date)
    {
        string result = string.Empty;
        try
        {
            string url = address + string.Format(request, Uri.EscapeDataString(p_Currency ?? string.Empty), Uri.EscapeDataString(p_Date ?? string.Empty));
            using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                    result = (await response.Content.ReadAsStringAsync().ConfigureAwait(false)).Trim();
            }
        }
        catch (Exception)
        {
            result = string.Empty;
        }
        return result;
    }
}
