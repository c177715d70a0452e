/// <summary>
/// Jelölő típus: a TrustChecker ezen keresztül éri el a program saját szerelvényét,
/// hogy annak attribútumaiból megállapítsa, részleges bizalommal fut-e.
/// </summary>
internal static class PartialTrustAssembly
{
}
