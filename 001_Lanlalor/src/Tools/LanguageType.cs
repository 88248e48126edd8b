namespace Lanlalor.Tools
{
    /// <summary>
    /// Rhino的界面语言: Chinese for identifier 2052, Others for any other (see RhinoLanguage).
    /// </summary>
    public enum LanguageType
    {
        Chinese,
        Others
    }
}
