/// <summary>A memóriában tartott titkok (jelszavak) átalakításának kulcsa</summary>
internal static class TransformKeyProvider {
    private static readonly global::System.Lazy<byte[]> key = new global::System.Lazy<byte[]>(() => global::System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));

    /// <summary>A futás idejére egyszer sorsolt 32 bájtos kulcs</summary>
    public static byte[] wu() {
        return key.Value;
    }
}
