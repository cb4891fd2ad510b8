using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace 百度翻译
{
    internal class baiduTranslate
    {
        private string[] translationDirection = null;

        public string[] TranslationDirection
        {
            get { return translationDirection; }
            set { translationDirection = value; }
        }

        /// <summary>
        /// Text with two or more tags is split on the tags and only the text between them is
        /// translated. Exactly one tag is handled by splitting on that tag's literal text, and each
        /// tag stays where it stood. With no tag the whole string is sent in one request.
        /// </summary>
        public string Translatecol(string SourceContent, string sourceLanguage, string targetLanguage)
        {
            MatchCollection tags = Regex.Matches(SourceContent, "<[^>]*?>", RegexOptions.IgnoreCase);
            if (tags.Count > 1)
            {
                string translated = "";
                string[] parts = Regex.Split(SourceContent, "<[^>]*?>", RegexOptions.IgnoreCase);
                for (int segment = 0; segment < parts.Length; segment++)
                {
                    string part = parts[segment];
                    if (string.IsNullOrEmpty(part))
                    {
                        continue;
                    }

                    bool blank = true;
                    for (int index = 0; index < part.Length; index++)
                    {
                        // Segments made only of whitespace are skipped so no request is spent on
                        // them.
                        if (part[index] != ' ' && part[index] != '\r' && part[index] != '\n' && !Regex.Match(part[index].ToString(), "\\s").Success)
                        {
                            blank = false;
                            break;
                        }
                    }
                    if (blank)
                    {
                        continue;
                    }

                    translated = GetTranslateContent(part, sourceLanguage, targetLanguage);
                    // Each result line ends with a line break ("\r\n" or "\n", as AppendLine
                    // writes it), so one is removed when the source segment had none.
                    if (!part.EndsWith("\n") && translated.EndsWith("\n"))
                    {
                        translated = translated.TrimEnd('\r', '\n');
                    }
                    // Only this segment is swapped; the content is joined again from the segments
                    // and the tags that stood between them, so tags and other text stay untouched.
                    parts[segment] = translated;
                }
                SourceContent = parts[0];
                for (int segment = 0; segment < tags.Count; segment++)
                {
                    SourceContent += tags[segment].Value + parts[segment + 1];
                }
            }
            else if (tags.Count == 1)
            {
                string tag = tags[0].Groups[0].Value;
                // The segments are joined again by the tag, so "a<b>c" gives "A<b>C" and "<br>x"
                // gives "<br>X"; empty segments are not sent.
                string[] segments = SourceContent.Split(new string[] { tag }, StringSplitOptions.None);
                for (int index = 0; index < segments.Length; index++)
                {
                    if (segments[index].Length > 0)
                        segments[index] = GetTranslateContent(segments[index], sourceLanguage, targetLanguage);
                }
                SourceContent = string.Join(tag, segments);
            }
            else
            {
                SourceContent = GetTranslateContent(SourceContent, sourceLanguage, targetLanguage);
            }
            return SourceContent;
        }

        private string GetTranslateContent(string SourceContent, string sourceLanguage, string targetLanguage)
        {
            Cylatra.Http.HttpProc http = new Cylatra.Http.HttpProc();
            http.Address = "http://fanyi.baidu.com/v2transapi";
            http.RequestHeaders.Add("X-Requested-With: XMLHttpRequest");
            http.Encoding = Encoding.UTF8;
            http.Referer = "http://fanyi.baidu.com/translate";
            http.WebProxy = WebRequest.DefaultWebProxy;
            http.StrPostdata = string.Format("from={0}&to={1}&query={2}&transtype=trans", sourceLanguage, targetLanguage, HttpUtility.UrlEncode(SourceContent, Encoding.UTF8));

            // Retries last at most 30 seconds and 500 attempts, with 1 second between them. If no
            // good reply comes by then, the text is returned untranslated.
            DateTime deadline = DateTime.Now.AddMilliseconds(30000d);
            for (int attempt = 0; attempt < 500; attempt++)
            {
                if (DateTime.Now.Ticks >= deadline.Ticks)
                {
                    break;
                }
                http.Proc();
                // A reply counts as good when it is at least 50 characters long, has no "error"
                // key and contains trans_result.
                if (http.ResHtml.Length >= 50 && !http.ResHtml.Contains("\"error\":") && http.ResHtml.Contains("trans_result"))
                {
                    return GetTranslateResult(http.ResHtml);
                }
                Thread.Sleep(1000);
            }
            return SourceContent;
        }

        private string GetTranslateResult(string html)
        {
            html = Cylatra.Text.DecodeJSString(html);
            StringBuilder builder = new StringBuilder();
            // Each non-empty dst value becomes its own line. Escaped quotes are restored after JS
            // decoding.
            MatchCollection matches = Regex.Matches(html, "\"dst\":\"(?<result>[\\s\\S]*?)\",\"src\":\"", RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                string value = match.Groups["result"].Value;
                if (!string.IsNullOrEmpty(value))
                {
                    builder.AppendLine(value);
                }
            }
            return builder.ToString().Replace("\\\"", "\"");
        }
    }
}
