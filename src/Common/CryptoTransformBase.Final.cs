internal abstract partial class CryptoTransformBase
{
    /// <summary>A transzformáció lezárása: a még pufferelt bájtokból képzett utolsó kimenet</summary>
    public abstract byte[] Transform();
}
