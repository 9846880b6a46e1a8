namespace QuadeRio
{
    /// <summary>
    /// Stand-in for the program's hidden resource strings, which are not recovered: each id gives a text that
    /// names the id only.
    /// </summary>
    internal class MyReSource
    {
        public string getResourcesString(int id)
        {
            return "[R" + id + "]";
        }
    }
}
