/// <summary>
/// Egy megnyitott adatbázis tranzakció (a MyConnect.BeginTransaction adja).
/// </summary>
public class QueryOptions
{
    internal System.Data.Common.DbTransaction Transaction;
}

/// <summary>
/// A QueryOptions másik neve, ahogy a hívók egy része írja.
/// </summary>
public sealed class DbTransaction : QueryOptions
{
}
