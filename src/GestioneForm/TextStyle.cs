/// <summary>
/// A nyomtatott kimutatások betűstílusa; a tagjait a nyomtatási motor adja.
/// </summary>
public sealed class TextStyle
{
}
