/// <summary>
/// Converts text to and from Base64 through a given encoding, and returns null for null input. The
/// same encoding must be used both ways for text to round-trip.
/// </summary>
public static class EncodingExtensions
{
    public static string EncodeBase64(this System.Text.Encoding encoding, string text)
    {
        if (text == null)
        {
            return null;
        }

        byte[] textAsBytes = encoding.GetBytes(text);
        return System.Convert.ToBase64String(textAsBytes);
    }

    public static string DecodeBase64(this System.Text.Encoding encoding, string encodedText)
    {
        if (encodedText == null)
        {
            return null;
        }

        byte[] encodedTextAsBytes = System.Convert.FromBase64String(encodedText);
        return encoding.GetString(encodedTextAsBytes);
    }
}
