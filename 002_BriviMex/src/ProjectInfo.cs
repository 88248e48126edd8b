namespace BriviMex
{
    /// <summary>
    /// The plug-in's own texts for BriviMexInfo. VersionGH2 matches AssemblyVersion in AssemblyInfo.cs.
    /// </summary>
    public static class ProjectInfo
    {
        public const string FullNameZh = "BriviMex 运算器集";

        public const string DescriptionGH2 = "BriviMex: Grasshopper components for curves, surfaces, lists, texts, documents, layers, blocks and views.";

        public const string Author = "Lanlalor";

        public const string AuthorByC = "山田太郎 (Lanlalor)";

        public const string VersionGH2 = "2.0.99";
    }

    /// <summary>
    /// The plug-in's id. It is the token of id 46742, the same one BriviMexAssemblyPriority passes to
    /// FindAssembly, so BriviMexInfo.Id and both FindAssembly calls agree.
    /// </summary>
    public static class ProjectKey
    {
        public static string BriviMex => StringTable.Default.p3FUn4AA20(46742);
    }
}
