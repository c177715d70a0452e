/// <summary>
/// Egy oszlopkifejezés hivatkozása (a ColumnNode kifejezése, argumentumai, rendezése, feltétele).
/// </summary>
internal class ColumnRef
{
}
