/*
 * Reports Rhino's interface language: identifier 2052 yields Chinese, and every other identifier
 * falls through to Others.
 */
using Rhino;

namespace Lanlalor.Tools
{
    /// <summary>
    /// 获取Rhino语言
    /// </summary>
    public static class RhinoLanguage
    {
        public static LanguageType GetLanguage()
        {
            switch (ApplicationSettings.AppearanceSettings.LanguageIdentifier)
            {
                case 2052:
                    return LanguageType.Chinese;
            }
            return LanguageType.Others;
        }
    }
}
