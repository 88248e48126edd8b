/*
 * Fetches a page body as text through a web request, then extracts strings from any text by
 * regular expression: the first match as a version, every match as a download link list. The
 * methods share no state; callers pass fetched text and a pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace BriviMex
{
    public class LanlalorCheckUpdate
    {
        public static string GetHtmlData(string urlString)
        {
            try
            {
                Func<string, string> action = url =>
                {
                    WebRequest request;
                    WebResponse response;
                    Stream stream;

                    request = WebRequest.Create(url);
                    response = request.GetResponse();
                    stream = response.GetResponseStream();
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        Task<String> task = sr.ReadToEndAsync();
                        return task.Result;
                    }
                };

                // BeginInvoke runs the lambda on another thread, but EndInvoke blocks until it
                // returns, so the caller still waits.
                IAsyncResult ar = action.BeginInvoke(urlString, null, null);

                return action.EndInvoke(ar);
            }
            catch (Exception e)
            {
                // Any failure reaches the caller as a plain Exception carrying only the original
                // message.
                throw new Exception(e.Message);
            }
        }

        public static string GetVersion(string str, string pattern)
        {
            Match match = Regex.Match(str, pattern);
            // With no match, Value is an empty string rather than null.
            return match.Value;
        }

        public static List<string> GetDownloadLink(string str, string pattern)
        {
            List<string> list = new List<string>();
            MatchCollection m;
            m = Regex.Matches(str, pattern);

            foreach (Match item in m)
            {
                list.Add(item.ToString());
            }

            return list;
        }
    }
}
