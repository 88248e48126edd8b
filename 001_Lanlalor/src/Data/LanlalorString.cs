using System;
using System.Linq;
using Grasshopper.Kernel.Types;
using Microsoft.CSharp.RuntimeBinder;
using Rhino.DocObjects.Tables;
using Microsoft.VisualBasic.CompilerServices;
using System.Text.RegularExpressions;

namespace Lanlalor.Data
{
    /// <summary>
    /// Extension methods over string; each Is* check compares the total length of the matched text
    /// with the length of the text searched, so it tests character counts, not positions.
    /// </summary>
    public static class LanlalorString
    {
        #region regular expression

        /// <summary>
        /// 删除字符串中的空格。
        /// </summary>
        public static readonly Regex DeleteNullCharRegex;

        /// <summary>
        /// 提取出数字的正则表达式对象。
        /// </summary>
        public static readonly Regex PickNumberRegex;

        /// <summary>
        /// 提取英文字符的正则表达式对象。
        /// </summary>
        public static readonly Regex PickEnglishRegex;

        /// <summary>
        /// 提取汉字的正则表达式对象。
        /// </summary>
        public static readonly Regex PickChineseRegex;

        static LanlalorString()
        {
            // All four patterns are built once here. The two-argument Pick methods reuse only
            // their pattern text, not these instances or their options.
            DeleteNullCharRegex = new Regex(@"\s", RegexOptions.Compiled);
            PickNumberRegex = new Regex(@"-?\d+(\.\d+)?", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            PickEnglishRegex = new Regex(@"[a-zA-Z]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            PickChineseRegex = new Regex(@"[\u4e00-\u9fa5]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }



        /// <summary>
        /// 删除字符串中的空格。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <returns> 返回被删除过空格的字符串。</returns>
        public static string DeleteNullChar(this string str)
        {
            // A null str throws ArgumentNullException from Regex.Replace rather than returning
            // null.
            return DeleteNullCharRegex.Replace(str, "");
        }



        /// <summary>
        /// 提取字符串字符串中的所有汉字。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回一个字符串中所有汉字的集成类对象。 </returns>
        public static MatchCollection PickChinese(this string str, bool deleteNull)
        {
            string temp;
            // Interpolating a Regex yields its pattern text. The match below runs through the
            // static Regex.Matches with IgnoreCase only, not RegexOptions.Compiled.
            string pattern = $@"{PickChineseRegex}";
            
            if (deleteNull)
                temp = str.DeleteNullChar();
            else
                temp = str;

            // Matching runs on the stripped text when deleteNull is true, so the match indexes
            // refer to that text, not to str.
            return Regex.Matches(temp, pattern, RegexOptions.IgnoreCase);
        }
            
        /// <summary>
        /// 提取字符串字符串中的所有汉字。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <returns> 返回一个字符串中所有汉字的集成类对象。 </returns>
        public static MatchCollection PickChinese(this string str)
        {
            // Unlike the overload above, this never strips spaces and uses the compiled instance
            // as is.
            return PickChineseRegex.Matches(str);
        }



        /// <summary>
        /// 判断一个字符串是否全部由汉字构成。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsChinese(this string str, bool deleteNull)
        {
            var temp1 = "";
            var temp = str;
            if (deleteNull)
                temp = str.DeleteNullChar();
            // temp has already been stripped when deleteNull is true, and PickChinese strips it
            // again, so the matches and temp below come from the same text.
            var temp3 = temp.PickChinese(deleteNull);
            foreach (Match item in temp3)
            {
                // Only the lengths of the joined matches matter; the order of the pieces is
                // irrelevant.
                temp1 = temp1 + item.ToString();
            }
            var temp2 = temp1.Count();

            // An empty input gives 0 == 0 and returns true. Count() is LINQ over chars, equal to
            // Length.
            if (temp2 == temp.Count())
                return true;
            else
                return false;
        }

        /// <summary>
        /// 提取字符串字符串中的所有英文字符。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回一个字符串中所有英文字符的集成类对象。 </returns>
        public static MatchCollection PickEnglish(this string str, bool deleteNull)
        {
            string temp;
            // Matches a digit-dot-digit group or a single Latin letter. For "a1.5" the matches are
            // "a" and "1.5", four characters in all, so IsEnglish("a1.5", false) returns true.
            string pattern = @"\d\.\d|[a-zA-Z]";
            if (deleteNull)
                temp = str.DeleteNullChar();
            else
                temp = str;

            // Uses this literal pattern, not PickEnglishRegex; the one-argument overload below
            // uses PickEnglishRegex.
            return Regex.Matches(temp, pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 提取字符串字符串中的所有英文字符。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <returns> 返回一个字符串中所有英文字符的集成类对象。 </returns>
        public static MatchCollection PickEnglish(this string str)
        {
            return PickEnglishRegex.Matches(str);
        }



        /// <summary>
        /// 判断一个字符串是否全部由英文字符构成。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsEnglish(this string str, bool deleteNull)
        {
            var temp1 = "";
            var temp = str;
            if (deleteNull)
                temp = str.DeleteNullChar();
            // temp and the matched text go through the same stripping, so their lengths can be
            // compared.
            foreach (Match item in temp.PickEnglish(deleteNull))
            {
                temp1 = temp1 + item.ToString();
            }
            // Lengths are compared, not positions. Every character must fall inside a match for
            // them to be equal, and an empty input returns true.
            if (temp1.Count() == temp.Count())
                return true;
            else
                return false;
        }



        /// <summary>
        /// 提取字符串字符串中的所有数字。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回一个字符串中所有数字的集成类对象。 </returns>
        public static MatchCollection PickNumber(this string str, bool deleteNull)
        {
            string temp;
            if (!deleteNull)
                temp = str;
            else
                temp = str.DeleteNullChar();
            string pattern = $@"{PickNumberRegex}";
            // Takes the pattern text of PickNumberRegex without its IgnoreCase option.
            return Regex.Matches(temp, pattern);
        }

        /// <summary>
        /// 提取字符串字符串中的所有数字。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <returns> 返回一个字符串中所有数字的集成类对象。 </returns>
        public static MatchCollection PickNumber(this string str)
        {
            return PickNumberRegex.Matches(str);
        }



        /// <summary>
        /// 判断字符串是否可以转换为数字。传入的为false时，字符串内不能有空格。
        /// </summary>
        /// <param name="str"> 对应字符串。</param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回一个布尔类型的值。 </returns>
        public static bool IsNumber(this string str, bool deleteNull)
        {
            string temp;
            if (!deleteNull)
                temp = str;
            else
                temp = str.DeleteNullChar();

            // The null or empty guard comes first so IsNumeric is never asked about an empty
            // string. With deleteNull true, a string of only spaces also lands here and returns
            // false.
            if (string.IsNullOrEmpty(temp))
                return false;
            else
                return Microsoft.VisualBasic.CompilerServices.Versioned.IsNumeric(temp);
        }

        /// <summary>
        /// 判断一个字符串是否由数字和英文字符构成。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsNumberAndEnglish(this string str, bool deleteNull)
        {
            var temp1 = "";
            var temp = str;
            if (deleteNull)
                temp = str.DeleteNullChar();
            // The two match sets are taken independently over the same text. A character matched
            // by both patterns is counted twice in the sum below.
            var temp3 = temp.PickNumber(deleteNull);
            var temp2 = temp.PickEnglish(deleteNull);
            foreach (Match item1 in temp3)
            {
                temp1 = temp1 + item1.ToString();
            }
            foreach (Match item in temp2)
            {
                temp1 = temp1 + item.ToString();
            }
            // True only when the summed match lengths equal the text length. For example, 3 number
            // characters plus 2 letter characters give a total of 5 for a 5-character string.
            if (temp1.Count() == temp.Count())
                return true;
            return false;
        }

        /// <summary>
        /// 判断一个字符串是否由数字和汉字构成。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsNumberAndChinese(this string str, bool deleteNull)
        {
            var temp1 = "";
            var temp = str;
            if (deleteNull)
                temp = str.DeleteNullChar();
            // The number and Chinese matches are summed the same way as in IsNumberAndEnglish.
            var temp2 = temp.PickNumber(deleteNull);
            var temp3 = temp.PickChinese(deleteNull);
            foreach (Match item in temp2)
            {
                temp1 = temp1 + item.ToString();
            }
            foreach (Match item1 in temp3)
            {
                temp1 = temp1 + item1.ToString();
            }
            if (temp1.Count() == temp.Count())
                return true;
            return false;
        }

        /// <summary>
        /// 判断一个字符串是否由英文字符与汉字构成。
        /// </summary>
        /// <param name="str"> 对应字符串。 </param>
        /// <param name="deleteNull"> 判断是否需要剔除空格再进行处理，true为剔除。</param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsEnglishAndChinese(this string str, bool deleteNull)
        {
            var temp1 = "";
            var temp = str;
            if (deleteNull)
                temp = str.DeleteNullChar();
            // The English set includes digit-dot-digit groups, so "1.5" adds 3 characters to the
            // total.
            var temp2 = temp.PickEnglish(deleteNull);
            var temp3 = temp.PickChinese(deleteNull);
            foreach (Match item in temp2)
            {
                temp1 = temp1 + item.ToString();
            }
            foreach (Match item1 in temp3)
            {
                temp1 = temp1 + item1.ToString();
            }
            if (temp1.Count() == temp.Count())
                return true;
            return false;
        }



        /// <summary>
        /// 判断图层名称是否已存在。
        /// </summary>
        /// <param name="layerName"> 图层名。 </param>
        /// <returns> 返回布尔类型的值。 </returns>
        public static bool IsLayer(this string layerName)
        {
            // FindByFullPath returns the given not-found value (RhinoMath.UnsetIntIndex) when no
            // layer has this full path, so any other result is an existing layer index.
            // RhinoDoc.ActiveDoc must not be null when this is called.
            if (Rhino.RhinoDoc.ActiveDoc.Layers.FindByFullPath(layerName, Rhino.RhinoMath.UnsetIntIndex) != Rhino.RhinoMath.UnsetIntIndex)
                return true;
            return false;
        }
        #endregion
    }
}
