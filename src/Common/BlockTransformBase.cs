using System.Security.Cryptography;

/// <summary>
/// Blokkonkénti bájtátalakítás (titkosítás, visszafejtés) közös őse a .NET ICryptoTransform alakjában,
/// így CryptoStream is használhatja; a CryptoTransformAdapter ezen át ad tovább egy .NET átalakítást.
/// (A GestioneForm CryptoTransformBase osztálya más: az a saját Transform/TransformFinal műveleteit adja.)
/// </summary>
internal abstract class BlockTransformBase : ICryptoTransform
{
    /// <summary>Újra használható-e az átalakítás a TransformFinalBlock után</summary>
    public abstract bool CanReuseTransform { get; }

    /// <summary>Egy bemeneti blokk hossza bájtban</summary>
    public abstract int InputBlockSize { get; }

    /// <summary>Egy kimeneti blokk hossza bájtban: alapból a bemeneti blokké</summary>
    public virtual int OutputBlockSize => InputBlockSize;

    /// <summary>Egy hívásban több blokkot is átalakít-e: alapból nem, blokkonként hívandó</summary>
    public virtual bool CanTransformMultipleBlocks => false;

    /// <summary>Teljes blokkok átalakítása az output tömbbe; a kiírt bájtok száma</summary>
    public abstract int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

    /// <summary>Az utolsó (akár csonka) blokk átalakítása és a művelet lezárása</summary>
    public abstract byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount);

    public abstract void Dispose();
}
