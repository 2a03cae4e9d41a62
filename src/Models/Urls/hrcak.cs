/*
 * Crawls one journal's listing on a site and reports each article as a DataYuan through events.
 * GetDetailData gets year-page hrefs from GetYearUrls and the row links on each year page from
 * GetDetails, then builds each record with GetYuan. Around each record it raises ShowProcessEvent,
 * then InsertSuccEvent or InsertErrorEvent, and CompleteEvent at the end. The list methods return
 * relative hrefs, which GetDetailData joins to rootUrl. Journal-level fields such as series name,
 * ISSN text and publisher are fixed values set in GetYuan, not read from the page.
 */
using Ivony.Html;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WindowsFormsApp1.Models.Urls
{
    public class hrcak : WebHtml
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string url => " https://hrcak.srce.hr/rgn-zbornik";

        /// <summary>
        /// 域名
        /// </summary>
        public string rootUrl => "hrcak.srce.hr";

        /// <summary>
        /// 网站在进度框提示字符
        /// </summary>
        public string showStr => "hrcak.srce";

        /// <summary>
        /// 插入成功事件
        /// </summary>
        public event EventHandler InsertSuccEvent;

        /// <summary>
        /// 插入失败事件
        /// </summary>
        public event EventHandler InsertErrorEvent;

        /// <summary>
        /// 完成事件
        /// </summary>
        public event EventHandler CompleteEvent;

        /// <summary>
        /// 进度框显示事件
        /// </summary>
        public event EventHandler ShowProcessEvent;

        /// <summary>
        /// 开始抓取数据(同步发单条数据事件)
        /// </summary>
        public void GetDetailData()
        {
            //显示当前步骤内容
            ShowProcessEvent(null, new ShowProces()
            {
                msg = url
            });

            //获取当前网站年份urls
            List<string> YearUrls = GetYearUrls(url);

            //显示年份列表
            ShowProcessEvent(null, new ShowProces()
            {
                sum = YearUrls.Count
            });


            //获取每年下的每一本期刊论文
            int NowSum = 0;
            // The i + 1 < 24 test skips indices 0 to 22, so only year links from the 24th onward
            // are fetched. With 30 year links, indices 23 to 29 (seven years) are processed, while
            // the progress sum still counts all 30.
            for (int i = 0; i < YearUrls.Count; i++)
            {
                if (i + 1 < 24)
                    continue;
                //生成Url
                string url = $" https://{rootUrl}{YearUrls[i]}";

                //获取该年每一期刊的url
                List<string> details = GetDetails(url);
                // GetDetails always returns a list, so a year page that fails to load or has no
                // rows simply gives zero iterations.
                if (details != null)
                {
                    //获取每一期刊中每一篇论文的url                  
                    for (int d = 0; d < details.Count; d++)
                    {
                        string url2 = $"https://{rootUrl}{details[d]}";
                        //显示当前步骤
                        ShowProcessEvent(null, new ShowProces()
                        {                            
                                sum = YearUrls.Count,
                                NowSum = NowSum,
                                nowNum = i + 1,
                                msg = $"{url2}--{details.Count}-{d + 1}"
                        });
                        //获取论文or专利详细信息
                        DataYuan yuan = GetYuan(url2);
                        // GetYuan returns null only when the page could not be loaded as a
                        // document. That case is reported as InsertErrorEvent with a fixed reason
                        // text.
                        if (yuan != null)
                        {
                            //将论文数据插入指定位置
                            InsertSuccEvent(this, new InsertSucc()
                            {
                                yuan = yuan
                            });
                        }
                        else
                        {
                            InsertErrorEvent(this, new InsertErr { url = url2, reason = "有毛病" });
                        }
                        // NowSum counts articles attempted across all years, successes and
                        // failures alike. nowNum is the 1-based year index, so the two progress
                        // values use different units.
                        NowSum++;
                    }
                }
                                
            }

            // Unlike the other events, CompleteEvent is raised with a null sender and null event
            // args.
            CompleteEvent(null, null);
        }

        /// <summary>
        /// 抓取详情页数据
        /// </summary>
        /// <param name="uurl"></param>
        /// <returns></returns>
        private DataYuan GetYuan(string uurl)
        {
            // yuan stays null when Froms.GetHtmlDocument returns null, and the caller treats null
            // as a failure.
            DataYuan yuan = null;
            var htmlDocument = Froms.GetHtmlDocument(uurl);
            if (htmlDocument != null)
            {
                // Every record gets the same organization, series name, ISSN text and publisher,
                // whatever the page shows.
                yuan = new DataYuan()
                {
                    db_name = "MINI",
                    catogry = "05",
                    organization = "Srce",
                    ref_page = uurl,
                    ref_domain = rootUrl,
                    series_name = "Mining-geological-petroleum engineering bulletin",
                    special_no = "ISSN 0353-4529; EISSN 1849-0409",
                    publisher = "Faculty of Mining, Geology and Petroleum Engineering University of Zagreb"

                };

                // source comes from the first link in the downloads table, joined to rootUrl. With
                // no link, source is left unset.
                string souUrl = Froms.GetFirstIHtmlElement(htmlDocument.Find("table#downloads a"))?.Attribute("href").Value();
                if (!string.IsNullOrWhiteSpace(souUrl))
                    yuan.source = $"https://{rootUrl}{souUrl}";

                // The volume text is the last link inside the h1 headings of td#sadrzaj.
                // Froms.GetVol_IssueFromStr splits it on "." and space, and vol and issue stay
                // unset when that call returns null.
                IHtmlElement phs = htmlDocument.Find("td#sadrzaj h1 a").LastOrDefault();
                string volStr = phs?.InnerText();
                if (!string.IsNullOrWhiteSpace(volStr))
                { //取值，年卷期
                    var vol_issue = Froms.GetVol_IssueFromStr( volStr, new string[] { ".", " " });
                    if (vol_issue != null)
                    {
                        yuan.vol = vol_issue.Item1;
                        yuan.issue = vol_issue.Item2;
                    }
                
                    //年月
                   var arr = volStr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // publish_time is the last two space-separated tokens of the heading text: for
                    // tokens A B C D it is "C D". Year and month are then derived from that pair
                    // by Froms helpers. With fewer than two tokens, all three stay unset.
                    if (arr.Count >= 2)
                    {
                        yuan.publish_time = arr[arr.Count - 2] + " " + arr[arr.Count-1];
                        yuan.year = Froms.GetYearFromStr(yuan.publish_time); //年
                        yuan.month = Froms.GetMonthFromStr(yuan.publish_time);//月
                    }
                }

                //内容信息
                List<IHtmlElement> eles = htmlDocument.Find("td#sadrzaj p").ToList();
                // Paragraph positions are fixed: the second paragraph is the title and the third
                // holds the authors as strong elements. With three or fewer paragraphs, title,
                // authors, description and subject are all left unset.
                if (eles != null && eles.Count > 2)
                {                    
                    yuan.title = eles[1].InnerText();
                    List<IHtmlElement> aus = eles[2].Find("strong")?.ToList();
                    if (aus != null)
                    {
                        // Up to three authors are taken in order. Any further strong elements are
                        // ignored.
                        int n = aus.Count;
                        if(n>0)
                          yuan.author1 = aus[0].InnerText();
                        if (n > 1)
                            yuan.author2 = aus[1].InnerText();
                        if (n > 2)
                            yuan.author3 = aus[2].InnerText();
                    }

                    //获取description subject
                    for (int i = 2; i < eles.Count; i++)
                    {
                        // Once description or subject is non-empty, no later paragraph is
                        // examined, so only the first matching paragraph is used.
                        if(string.IsNullOrEmpty(yuan.description)&& string.IsNullOrEmpty(yuan.subject))
                        {
                            IHtmlElement pi = eles[i];

                            // Only a paragraph whose class attribute is exactly "al-j" is treated
                            // as the abstract.
                            if (pi.Attribute("class").Value() == "al-j")
                            {
                                //摘要
                                string desc = pi.InnerText();                             
                                // The text before the first CRLF, taken as the label line, is
                                // dropped; Trim removes the LF left by the +1. If no CRLF is
                                // present, IndexOf returns -1 and the whole text is kept.
                                yuan.description = desc.Substring(desc.IndexOf("\r\n") + 1).Trim();

                                //主题词
                                // The subject is the next paragraph; with the abstract last it stays null.
                                string sub =eles.ElementAtOrDefault(i + 1)?.InnerText();
                                yuan.subject = sub?.Substring(sub.IndexOf("\r\n") + 1).Trim();
                            }
                        }
                    }
                }                
            }

            return yuan;
        }

        /// <summary>
        /// 获取该年下每一期刊的链接Url
        /// </summary>
        /// <param name="uurl"></param>
        private List<string> GetDetails(string uurl)
        {
            List<string> details = new List<string>();
            var htmlDocument = Froms.GetHtmlDocument(uurl);
            if (htmlDocument != null)
            {
                // The comma makes the selector match tr.bg-odd rows and also any element with
                // class bg-even. The first link in each match is taken, and its href is returned
                // unchanged as a relative path.
                IEnumerable<IHtmlElement> eles = htmlDocument.Find("tr.bg-odd,.bg-even");
                if (eles != null)
                {
                    eles.ToList().ForEach(x =>
                    {
                        IHtmlElement a = Froms.GetFirstIHtmlElement(x.Find("a"));
                        if (a != null)
                            details.Add(a.Attribute("href").Value());
                    });
                }
            }
            return details;
        }

        /// <summary>
        /// 获取年份网址
        /// </summary>
        /// <returns></returns>
        private List<string> GetYearUrls(string url)
        {
            List<string> li = new List<string>();
            var htmlDocument = Froms.GetHtmlDocument(url);
            if (htmlDocument != null)
            {
                // Takes every link in the last table.spaced that is a direct child of td#sadrzaj,
                // in document order. If that table is missing, the list comes back empty, and
                // links with a blank href are skipped.
                IEnumerable<IHtmlElement> e = htmlDocument.Find("td#sadrzaj>table.spaced")?.LastOrDefault()?.Find("a");
                if (e != null)
                {
                    e.ToList().ForEach(a =>
                    {
                        string href = a.Attribute("href").Value();
                        if (!string.IsNullOrWhiteSpace(href))
                            li.Add(href);
                    });
                }
            }

            return li;
        }
    }
}
