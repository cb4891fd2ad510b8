/*
 * Translates chosen fields of a scraped result in place: Process reads which fields to translate
 * and a chain of language codes from the result's own keys, then passes each field through every
 * hop of the chain. A static lock serializes calls across all instances, and the chain is kept on
 * the instance for later calls that give none.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace 百度翻译
{
    public class plugin : SpiderInterface.IResultProcesser
    {
        public static object globalLock = new object();

        private baiduTranslate baiduTra = new baiduTranslate();

        [STAThread]
        private static void Main()
        {
            baiduTranslate translator = new baiduTranslate();
            Console.WriteLine("start");
            Console.WriteLine(translator.Translatecol("<asdf>你好 <asdf>      ", "zh", "en"));
            Console.WriteLine("over");
            Console.ReadLine();
        }

        public void Process(SpiderInterface.ResponseEntry response, Dictionary<string, string> result)
        {
            lock (globalLock)
            {
                List<string> labels = new List<string>();
                if (result.ContainsKey("翻译标签"))
                {
                    // Names absent from the result are dropped, so only the default "内容" can reach
                    // the throw below.
                    string[] names = result["翻译标签"].Split(',');
                    foreach (string name in names)
                    {
                        if (result.ContainsKey(name.Trim()))
                        {
                            labels.Add(name.Trim());
                        }
                    }
                }
                else
                {
                    labels.Add("内容");
                }

                if (result.ContainsKey("翻译方向"))
                {
                    string direction = result["翻译方向"];
                    // A '>' at index 0, as in ">en", is ignored; "zh>en>ja" gives three codes.
                    if (direction.IndexOf('>') > 0)
                    {
                        baiduTra.TranslationDirection = direction.Split('>');
                    }
                }

                if (baiduTra.TranslationDirection == null)
                {
                    baiduTra.TranslationDirection = new string[] { "zh", "en" };
                }

                foreach (string label in labels)
                {
                    for (int step = 0; step < baiduTra.TranslationDirection.Length; step++)
                    {
                        if (!result.ContainsKey(label))
                        {
                            throw new Exception("没有该标签 " + label);
                        }
                        // With "zh>en>ja", this translates zh to en, then en to ja on that output;
                        // the last code starts no step.
                        if (baiduTra.TranslationDirection.Length - step > 1)
                        {
                            result[label] = baiduTra.Translatecol(result[label], baiduTra.TranslationDirection[step], baiduTra.TranslationDirection[step + 1]);
                        }
                    }
                }

                // The pause runs inside the lock, so each finished call lasts at least three
                // seconds and holds back other callers.
                Thread.Sleep(3000);
            }
        }
    }
}
