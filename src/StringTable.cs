namespace QuadeRio
{
    /// <summary>
    /// Stand-in for the program's hidden string table, which is not recovered: each id gives a text that names
    /// the id only, distinct per id and usable in a file name.
    /// </summary>
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return "[" + id + "]";
        }
    }
}
