/*
 * Scrapes one journal archive into article records. GetDetailUrls reads the archive page and
 * collects the href of every anchor in its nav row. GetDetailData then visits each link in turn
 * through GetDatayuanFromDetaillink, which parses an issue page into one DataYuan per listed
 * article and stamps the fields shared by the whole issue on each one. Progress, records, per-link
 * failures and the end of the run are reported only through the four events. Each event is invoked
 * without a null check, so a caller subscribes to all of them before calling GetDetailData.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsFormsApp1.Models.Urls
{
    public class interesjournals : WebHtml
    {
        public string url
        {
            get
            {
                return "https://www.interesjournals.org/geology-mining/archive.html";
            }
        }
        public string rootUrl
        {
            get
            {
                return "www.interesjournals.org";
            }
        }
        public string showStr
        {
            get
            {
                return "interesjournals.org";
            }
        }
        public  event EventHandler InsertSuccEvent;
        public  event EventHandler InsertErrorEvent;
        public  event EventHandler ShowProcessEvent;
        public  event EventHandler CompleteEvent;
        /// <summary>
        /// Holds the progress object most recently sent through ShowProcessEvent; it is replaced,
        /// not updated, at every report.
        /// </summary>
        ShowProces sp = null;
        public interesjournals() { }

        /// <summary>
        /// 获取期刊数据
        /// </summary>
        public void GetDetailData()
        {
            // A 0-of-0 progress report is raised before the archive page is read.
            sp = new ShowProces { sum = 0, NowSum = 0 };
            ShowProcessEvent.Invoke(this, sp);
            List<string> detailList = GetDetailUrls();
            // When the archive yields no links the method returns here without raising
            // CompleteEvent, and the last progress report stays at 0 of 0.
            if (detailList == null || detailList.Count == 0)
                return;
            // From here sum is the number of issue links, and NowSum counts the links finished,
            // whether they succeeded or not.
            sp = new ShowProces { sum = detailList.Count, NowSum = 0 };
            ShowProcessEvent.Invoke(this, sp);
            int i = 0;
            detailList.ForEach(link =>
            {
                List<DataYuan> yuans = null;
                // A failure to read or parse one link is reported with the archive url and the
                // loop goes on; yuans then stays null, so the finally block only advances the
                // count.
                try
                {
                    yuans = GetDatayuanFromDetaillink(link);
                }
                catch (Exception ex)
                {
                    InsertErrorEvent.Invoke(this, new InsertErr { url = url, reason = ex.Message });
                }
                finally
                {
                    if (yuans != null && yuans.Count > 0)
                    {
                        // Each record is raised on its own, and an exception from an
                        // InsertSuccEvent handler becomes an InsertErrorEvent carrying that
                        // record, so the remaining records are still raised.
                        yuans.ForEach(x =>
                        {
                            try
                            {
                                InsertSuccEvent.Invoke(this, new InsertSucc {yuan=x });
                            }
                            catch (Exception ex2)
                            {
                                InsertErrorEvent.Invoke(this, new InsertErr { url = url, reason = ex2.Message,yuan=x });
                            }
                        });
                    }
                    // Counting inside finally keeps progress moving for failed links too: with 4
                    // links, the third link to finish reports NowSum 3 of sum 4.
                    i++;
                    sp = new ShowProces { sum = detailList.Count, NowSum = i };
                    ShowProcessEvent.Invoke(this, sp);
                }
            });
            // Raised once, after every link has been handled.
            CompleteEvent.Invoke(this, new Complete());
        }
        /// <summary>
        /// 详细页面获取数据
        /// </summary>
        /// <param name="detailink"></param>
        /// <returns></returns>
        public List<DataYuan> GetDatayuanFromDetaillink(string detailink)
        {
            List<DataYuan> yuanList;
            DataYuan yuan;
            // Empty page text or a failed parse returns null, which GetDetailData treats the same
            // as a page with no articles.
            string htmlstr = Froms.GethtmlStr(detailink);
            if (string.IsNullOrWhiteSpace(htmlstr))
                return null;
            IHtmlDocument doc = new JumonyParser().Parse(htmlstr);
            if (doc == null)
                return null;
            yuanList = new List<DataYuan>();
            // Each matched list item becomes one record, even when none of its title, author or
            // link elements are found.
            IEnumerable<IHtmlElement> rowList = doc.Find("li[class='list-group-item px-0']");
            if (rowList != null && rowList.Count() > 0)
            {
                rowList.ToList().ForEach(x =>
                {
                    DataYuan dy = new DataYuan();
                    IEnumerable<IHtmlElement> titleE = x.Find("h6[class='fweight-400 mb-2'] a");
                    // The title is set only when exactly one heading link matches; zero or several
                    // leave it null.
                    if (titleE != null && titleE.Count() == 1)
                        dy.title = titleE.First().InnerText();
                    IEnumerable<IHtmlElement> authorE = x.Find("p[class='mb-2 font-size-14']");
                    if (authorE != null && authorE.Count() > 0)
                    {
                        // All separators are applied at once, so 'A, B and C' gives 'A', ' B',
                        // 'C'; the parts are not trimmed, and authors past the third are dropped.
                        List<string> authorList = authorE.First().InnerText().Split(new string[] { " and ", "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (authorList.Count > 0)
                            dy.author1 = authorList[0];
                        if (authorList.Count > 1)
                            dy.author2 = authorList[1];
                        if (authorList.Count > 2)
                            dy.author3 = authorList[2];
                    }

                    //处理source、description
                    List<IHtmlElement> slist = x.Find("p[class='mb-0'] a").ToList();
                    // Links are read only when a row has at least two of them; a row with a single
                    // link gets neither source nor description.
                    if (slist != null && slist.Count > 1)
                    {
                        slist.ForEach(s =>
                        {
                            string ss = s.InnerText().ToLower();
                            // The first link whose text contains 'full article' gives the source;
                            // later matches are ignored because source is already set.
                            if (string.IsNullOrWhiteSpace(dy.source))
                            {
                                if (ss.Contains("full article"))
                                    dy.source = s.Attribute("href").Value();
                            }
                            //描述
                            if (string.IsNullOrEmpty(dy.description))
                            {
                                // An 'abstract' link triggers a further request for that page, and
                                // the text of every paragraph in its main column is appended with
                                // CRLF after each, so two paragraphs give 'P1\r\nP2\r\n'.
                                if (ss.Contains("abstract"))
                                {
                                    //如果没有描述，从详细页获取摘要
                                    var abslink = s.Attribute("href").Value();
                                    IHtmlDocument absdoc = new JumonyParser().Parse(Froms.GethtmlStr(abslink));
                                    IEnumerable<IHtmlElement> absE = absdoc.Find("div[class='col-12 col-sm-9 text-justify']>p");
                                    if (absE != null)
                                    {
                                        absE.ToList().ForEach(de =>
                                        {
                                            dy.description += de.InnerText() + "\r\n";
                                        });
                                    }
                                }
                            }
                        });
                    }

                    yuanList.Add(dy);
                });
            }
            // A template record for the issue-wide fields; it is never added to the list, only
            // copied from at the end.
            yuan = new DataYuan { db_name = "MINI", catogry = "05", ref_domain = rootUrl, ref_page = url };
            yuan.series_name = "International Research Journal of Geology and Mining";
            yuan.special_no = "ISSN 2276-6618";

            //处理publisher
            IEnumerable<IHtmlElement> pubE = doc.Find("div[class='col-12 col-sm-6'] p");
            if (pubE != null && pubE.Count() > 0)
            {
                // Takes the text after the last period of the first paragraph, so "Published by X.
                // Y Press" gives "Y Press"; a paragraph of periods alone gives null.
                yuan.publisher = pubE.First().InnerText().Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()?.Trim();
            }
            IEnumerable<IHtmlElement> volE = doc.Find("div[class='col-12 col-sm-9 text-justify'] h2");
            if (volE != null && volE.Count() > 0)
            {
                // Splits the heading on commas, brackets and spaces, so "Volume 3, Issue 2 (2014)"
                // gives Volume, 3, Issue, 2, 2014; the token after a "vol" or "iss" word is taken
                // as its value, and null when that word is the last token.
                List<string> volarrs = volE.First().InnerText().Split(new string[] { ",", "(", ")", " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                for (int i = 0; i < volarrs.Count; i++)
                {
                    string volstr = volarrs[i].ToLower();
                    if (volstr.Contains("vol"))
                        yuan.vol = volarrs.ElementAtOrDefault(i + 1);
                    else if (volstr.Contains("iss"))
                        yuan.issue = volarrs.ElementAtOrDefault(i + 1);
                }
                // The year comes from the last token only when it parses as an integer: 'Volume 3,
                // Issue 2 (2014)' gives 2014, otherwise year stays 0.
                int year = 0;
                if (int.TryParse(volarrs.LastOrDefault(), out year))
                    yuan.year = year;
            }
            // The shared fields are copied only after all rows are parsed, so every article of the
            // page carries the same journal, publisher, year, volume and issue.
            yuanList.ForEach(x =>
            {
                x.db_name = yuan.db_name;
                x.catogry = yuan.catogry;
                x.ref_page = yuan.ref_page;
                x.ref_domain = yuan.ref_domain;
                x.series_name = yuan.series_name;
                x.special_no = yuan.special_no;
                x.publisher = yuan.publisher;
                x.year = yuan.year;
                x.vol = yuan.vol;
                x.issue = yuan.issue;
            });
            return yuanList;
        }

        #region 获取详细页的链接
        public List<string> GetDetailUrls()
        {
            List<string> detailList = null;
            if (string.IsNullOrWhiteSpace(url))
                return null;
            // The page text goes straight to the parser, with no empty check as in
            // GetDatayuanFromDetaillink.
            string htmlstr = Froms.GethtmlStr(url);
            IHtmlDocument doc = new JumonyParser().Parse(htmlstr);
            if (doc == null)
                return null;
            detailList = new List<string>();
            // The callback passed with the selector adds the href of each anchor inside the nav
            // element it receives to detailList, which is the list returned.
            IEnumerable<IHtmlElement> rowlist = doc.Find("nav[class='nav row']", nav =>
              {
                  nav.Find("a").ToList().ForEach(a => detailList.Add(a.Attribute("href").Value()));
              });
            // Hrefs are returned as found, duplicates included, and GetDatayuanFromDetaillink
            // fetches each exactly as given.
            return detailList;
        }
        #endregion
    }
}
