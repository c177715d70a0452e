/// <summary>
/// Bájtsorozatot blokkonként átalakító (titkosító/visszafejtő) művelet jelölője;
/// a műveleteket a CryptoTransformBase adja.
/// </summary>
internal interface ICipherTransform
{
}
