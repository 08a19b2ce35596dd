// Stand-in for the program's string table. The table that the code reads its hidden strings from is
// not part of this source, so every id gives a placeholder made from the id itself ("#" + id);
// nothing is decoded. Both names mean the same lookup.
internal static class StringTable
{
    public static string dia(int id)
    {
        return "#" + id;
    }

    public static string Get(int id)
    {
        return dia(id);
    }
}
