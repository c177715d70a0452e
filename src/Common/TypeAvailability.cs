/*
 * Looks up once whether a type named by a string-table entry can be loaded, and keeps the answer.
 */
using System;

internal static class TypeAvailability
{
    private static readonly bool available;

    static TypeAvailability()
    {
        try
        {
            available = Type.GetType(StringTable.Get(-371553235)) != null;
        }
        catch
        {
            // Any exception during lookup counts as unavailable.
            available = false;
        }
    }

    public static bool IsAvailable()
    {
        return available;
    }
}
