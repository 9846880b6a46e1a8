namespace QuadeRio
{
    /// <summary>
    /// The kinds of mail account that the wizard reads.
    /// </summary>
    internal static class SelectMailType
    {
        public const string ZohoMail = "ZohoMail";
    }
}
