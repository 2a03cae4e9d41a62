/*
 * Collects journal issue URLs. GetDetailData reads year-page URLs from a tab-separated file under
 * the startup folder and visits each page through GetDetails, which gathers the href of the first
 * anchor in every h2 heading. GetYearHrefs reads links from a document already loaded in a
 * WebBrowser control, and CompleteEvent is raised after all listed pages are visited.
 */
using Ivony.Html;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
    public class pubs : WebHtml, IWebWebbrower
    {
        /// <summary>
        /// 获取年份的 缓存URL地址
        /// </summary>
        public string hrefsYearPath
        {
            get
            {
                // Cached year-page URLs, read by GetDetailData with a tab as the separator.
                return Path.Combine(Application.StartupPath, "urls", "pubs.txt");
            }

        }
        /// <summary>
        /// 获取月份的 缓存URL地址
        /// </summary>
        public string hrefsMonthPath
        {
            get
            {
                return Path.Combine(Application.StartupPath, "urls", "pubsMonth.txt");
            }
        }
        public string url
        {
            get { return "https://pubs.acs.org/loi/ancham"; }
        }

        public string rootUrl
        {
            get
            {
                return "pubs.acs.org";
            }
        }

        public string showStr
        {
            get
            {
                return "pubs.acs";
            }
        }
        public event EventHandler InsertSuccEvent;
        public event EventHandler InsertErrorEvent;
        public event EventHandler CompleteEvent;
        public event EventHandler ShowProcessEvent;

        /// <summary>
        /// 获取详细数据
        /// </summary>
        public void GetDetailData()
        {
            List<string> urls = Froms.GetUrlsFromTxt(hrefsYearPath, "\t");
            // If the file yields no list, no pages are visited, but completion is still raised.
            if (urls != null)
            {
                for (int i = 0; i < urls.Count; i++)
                {
                    GetDetails(urls[i]);
                }
            }

            CompleteEvent(null, null);

        }

        /// <summary>
        /// 年份具体页面（等待）
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private List<string> GetDetails(string v)
        {
            var doc = Froms.GetHtmlDocument(v);
            // Returns null when the page cannot be loaded; otherwise the list may be empty.
            if (doc == null) return null;
            List<string> urls = new List<string>();
            var mm = doc.Find("h2");
            if (mm != null)
            {
                mm.ToList().ForEach(x =>
                {
                    // Headings without an anchor give null through ?. and are skipped, as are
                    // empty hrefs.
                    string url = x.Find("a").GetFirstIHtmlElement()?.Attribute("href").Value();
                    if (!string.IsNullOrWhiteSpace(url)) urls.Add(url);
                });
            }
            return urls;
        }


        public List<string> GetYearHrefs(WebBrowser web)
        {
            List<string> urls = new List<string>();
            // Expects elements with ids "volume1" to "volume90", each with at least two children,
            // in the loaded document; if one is missing, the loop throws before any URLs are
            // returned.
            for (int i = 1; i <= 90; i++)
            {
                HtmlElement he = web.Document.GetElementById("volume" + i);
                HtmlElement myhe = he.Children[1];

                HtmlElementCollection hc = myhe.GetElementsByTagName("div");
                if (hc != null)
                {
                    for (int j = 0; j < hc.Count; j++)
                    {

                        // Takes the first anchor of every div under the second child, so each div
                        // must contain an anchor.
                        string href = hc[j].GetElementsByTagName("a")[0].GetAttribute("href");
                        urls.Add(href);
                    }
                }

            }
            return urls;
        }

        public List<string> GetMonthHrefs(WebBrowser web)
        {

            return null;
        }
    }
}
