/// <summary>Szövegbe (base64) kódolt bájtok visszafejtése</summary>
internal static class PayloadReader {
    /// <summary>A szövegben base64-gyel kódolt bájtok; null, ha a szöveg hiányzik vagy nem base64</summary>
    public static byte[] cxk(string text) {
        if (text == null) {
            return null;
        }

        byte[] buffer = new byte[text.Length * 3 / 4];
        int written;
        if (!global::System.Convert.TryFromBase64String(text, buffer, out written)) {
            return null;
        }

        global::System.Array.Resize(ref buffer, written);
        return buffer;
    }
}
