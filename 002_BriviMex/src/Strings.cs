namespace BriviMex
{
    /// <summary>
    /// The plug-in's own display texts for components written with keys (Explode_Block): the
    /// category and subcategory names, the separator between description sentences and df, which turns
    /// a key into its display text.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Separator between the sentences of a description; it also leads a component's name, so
        /// it is a space rather than a line break.
        /// </summary>
        public const char symbol = ' ';

        public const string primitiveLanlalor = "Lanlalor";

        public const string subLanlalor5 = "Block";

        /// <summary>
        /// The display text for a key: the key itself, less its "000" end marker; a marker after
        /// an opening bracket ("-- Output1 Geometry(000") ends a heading, shown with a colon.
        /// </summary>
        public static string df(string key)
        {
            if (key.EndsWith("(000"))
                return key.Substring(0, key.Length - 4) + ":";
            if (key.EndsWith("000"))
                return key.Substring(0, key.Length - 3);
            return key;
        }
    }
}
