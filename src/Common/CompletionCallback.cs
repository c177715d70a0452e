/// <summary>
/// Egy átalakítás (CryptoTransformBase) beállítási adatainak jelölője: kulcs, kezdővektor;
/// egymásba csomagolhatók (CopiedSegment).
/// </summary>
internal interface CompletionCallback
{
}
