/*
 * Crawls one journal's archive on a site and turns each article page into a DataYuan record that
 * is reported through events. GetDetailData runs Do and then raises CompleteEvent. Do gets the
 * links in the archive table rows from GetYearList, then the article links on each of those pages
 * from GetDetailList. It then fetches and parses every article in list order, raising
 * InsertSuccEvent or InsertErrorEvent for each one and ShowProcessEvent for progress. Both list
 * methods turn relative hrefs into absolute http links by prefixing rootUrl.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsFormsApp1.Models.Urls
{
    public class IASJ : WebHtml
    {
        /// <summary>
        /// The archive page that GetDetailData hands to Do as the starting point of the crawl.
        /// </summary>
        public string url => "https://www.iasj.net/iasj?func=issues&jId=225&uiLanguage=en";

        public string showStr => "iasj.net";
        public string rootUrl => "www.iasj.net"; //域名

        #region 重要事件
        /// <summary>
        /// 插入成功事件
        /// </summary>
        public event EventHandler InsertSuccEvent;

        /// <summary>
        /// 插入失败事件
        /// </summary>
        public event EventHandler InsertErrorEvent;

        /// <summary>
        /// 显示进度事件
        /// </summary>
        public event EventHandler ShowProcessEvent;

        /// <summary>
        /// 同步完成事件
        /// </summary>
        public event EventHandler CompleteEvent;

        #endregion

        /// <summary>
        /// 开始抓取数据
        /// </summary>
        public void GetDetailData()
        {
            Do(url);
            // Raised once Do returns. Per-article failures inside Do are reported as events rather
            // than thrown, so they do not stop this call.
            CompleteEvent(null, new Complete() { });
        }

        public void Do(string url)
        {
            // The first progress event sets both counters to zero before any page is fetched.
            ShowProcessEvent(this, new ShowProces() { NowSum = 0, sum = 0 });
            //获取网年份网址集合            
            List<string> yearlist = GetYearList(url); 


            List<string> DetailList = new List<string>();

            // Here sum is the number of archive links. After each archive page it is replaced by
            // the running count of article links collected so far, so the progress total grows
            // while the pages are read.
            ShowProcessEvent(this, new ShowProces() { sum = yearlist.Count, NowSum = 0 });
            //获取每年中的issue集合
            if (yearlist.Count > 0)
            {
                // Archive pages are read one at a time in list order. A page that yields no links
                // adds nothing but still raises a progress event.
                yearlist.ForEach(year =>
                {
                    List<string> details = GetDetailList(year);
                    if (details.Count > 0)
                        DetailList.AddRange(details);
                    //显示进度展示内容
                    ShowProcessEvent(this, new ShowProces() { sum = DetailList.Count, NowSum = 0 });
                });
            }

            // From here on, sum is fixed at the total article count, and NowSum climbs from 0 to
            // sum.
            int sum = DetailList.Count;
            ShowProcessEvent(this, new ShowProces() { sum = sum, NowSum = 0 });
            int pnum = 0;
            if (sum > 0)
            {
                DetailList.ForEach(dt =>
                {
                    //进入明细网址获取数据
                    InsertErr insertErr = new InsertErr() { url = dt };//插入失败时的数据                    
                    // yuan is created before the try, so a failure report carries whatever fields
                    // were filled in before the exception.
                    DataYuan yuan = new DataYuan();
                    try
                    {
                        //获取网页的字符串
                        string html = Froms.GethtmlStr(dt);
                        // A blank response skips parsing and raises InsertErrorEvent with a fixed
                        // reason text and an empty record.
                        if (!string.IsNullOrWhiteSpace(html))
                        {
                            InsertSucc insertSucc = new InsertSucc();

                            ///-插入数据-///
                            yuan.db_name = "MINI";
                            yuan.catogry = "01";
                            // db_name and catogry are the same fixed codes for every record this
                            // class produces.
                            yuan.ref_domain = rootUrl;
                            //获取网页的HTML

                            IHtmlDocument htmlDocument = new JumonyParser().Parse(html);
                            //机构
                            IEnumerable<IHtmlElement> djg = htmlDocument.Find("#footerLeft a");
                            // The organization is the text of the first link in #footerLeft. A
                            // page without that footer leaves it null.
                            if (djg.Count() > 0)
                                yuan.organization = djg.First().InnerText();

                            yuan.ref_page = dt;

                            //业务Url
                            IEnumerable<IHtmlElement> yewu = htmlDocument.Find("h3 a");
                            // source is set only when the page has exactly one h3 link. Zero
                            // links, or several, leave it unset.
                            if (yewu.Count() == 1)
                                yuan.source = $"http://{rootUrl}{yewu.First().Attribute("href").Value()}";

                            //抬头 
                            string tit = "div[style='float:left; width:80%']";
                            // tit matches the header div by its exact inline style text. The
                            // series name is taken from the first link that is a direct child of
                            // that div and passed through Froms.GetEng.
                            IEnumerable<IHtmlElement> series_name = htmlDocument.Find($"{tit}>a");
                            if (series_name.Count() > 0)
                                yuan.series_name = Froms.GetEng(series_name.First().InnerText());

                            List<IHtmlElement> enums = htmlDocument.Find($"{tit} strong").ToList();
                            if (enums.Count > 0)
                            {
                                // Each strong label in the header div is paired with the node
                                // right after it as its value, with ASCII and full-width colons
                                // removed, and labels are compared in lower case. For example,
                                // label "ISSN" with value ": 1234-5678" gives "issn" and
                                // "1234-5678", and because the label ends in "sn", special_no
                                // becomes "ISSN1234-5678". A later label that also ends in "sn"
                                // overwrites it.
                                enums.ForEach(st =>
                                {
                                    string name = st.InnerText().Trim().ToLower();
                                    string val = st.NextNode().InnerText().Trim();
                                    val = val.Replace(":", "").Replace("：", "");
                                    if (name.EndsWith("sn"))
                                    {
                                        yuan.special_no = $"{name.ToUpper()}{ val}";
                                    }
                                    else if (name == "year")
                                    {
                                        // If the value does not parse as an integer, yuan.year
                                        // keeps its previous value.
                                        int year = -1;
                                        if (int.TryParse(val, out year))
                                            yuan.year = year;
                                    }
                                    else if (name.StartsWith("vol"))
                                    {
                                        yuan.vol = val;
                                    }
                                    else if (name == "issue")
                                    {
                                        yuan.issue = val;
                                    }
                                    else if (name.StartsWith("publisher"))
                                    {
                                        yuan.publisher = Froms.GetEng(val);
                                    }
                                });
                            }

                            //标题
                            IEnumerable<IHtmlElement> pnts = htmlDocument.Find("h2");
                            // The title is the text of the first h2, passed through GetEng, or
                            // null when the page has no h2.
                            yuan.title = pnts.Count() > 0 ? Froms.GetEng(pnts.First().InnerText()) : null;


                            //作者
                            List<IHtmlElement> a = htmlDocument.Find($"{tit} p a").ToList();
                            // Up to three authors are taken in page order from the links in the
                            // header div's paragraphs. Any further links are ignored.
                            int n = a.Count;
                            if (n > 0)
                                yuan.author1 = Froms.GetEng(a[0].InnerText());
                            if (n > 1)
                                yuan.author2 = Froms.GetEng(a[1].InnerText());
                            if (n > 2)
                                yuan.author3 = Froms.GetEng(a[2].InnerText());

                            //摘要
                            List<IHtmlElement> aabstracts = htmlDocument.Find("h3").ToList();
                            if (aabstracts.Count > 0)
                            {
                                // The abstract heading is the first h3 whose trimmed, lower-cased
                                // text equals "abstract". The text of the node after it becomes
                                // description, and a blank text leaves description unset.
                                var abs = aabstracts.FirstOrDefault(h3 => h3.InnerText()?.Trim()?.ToLower() == "abstract");
                                if (abs != null)
                                {
                                    string abstracts = abs.NextNode()?.InnerText();
                                    if (!string.IsNullOrWhiteSpace(abstracts))
                                        yuan.description = abstracts;
                                }
                            }

                            insertSucc.yuan = yuan;
                            //响应插入成功事件
                            InsertSuccEvent(this, insertSucc);
                        }
                        else
                        {
                            insertErr.reason = "网址响应为空";
                            insertErr.yuan = yuan;
                            //响应插入失败事件                           
                            InsertErrorEvent(this, insertErr);
                        }
                    }
                    catch (Exception e)
                    {
                        //响应插入失败事件
                        insertErr.reason = e.Message;
                        // An exception from parsing, or from an InsertSuccEvent handler, ends up
                        // here. The article is then reported as a failure, with the exception
                        // message as the reason.
                        insertErr.yuan = yuan;
                        InsertErrorEvent(this, insertErr);
                    }
                    finally
                    {
                        // The counter advances for a success, a blank page and an exception alike,
                        // so NowSum reaches sum after the last article.
                        pnum++;
                        ShowProcessEvent(this, new ShowProces() { sum = sum, NowSum = pnum });
                    }


                });
            }
        }

        /// <summary>
        /// Fetches one archive page and collects the href of every link inside a b element within
        /// .data under #result, made absolute with rootUrl. A blank page returns an empty list.
        /// There is no catch here, so exceptions reach Do.
        /// </summary>
        private List<string> GetDetailList(string yearUrl)
        {
            List<string> detailList = new List<string>();
            //进入明细网址获取数据
            string html = Froms.GethtmlStr(yearUrl);
            if (!string.IsNullOrWhiteSpace(html))
            {

                //获取网页的HTML
                IHtmlDocument htmlDocument = new JumonyParser().Parse(html);
                List<IHtmlElement> eles = htmlDocument.Find("#result .data b a").ToList();
                if (eles.Count > 0)
                {
                    eles.ForEach(h =>
                    {
                        string cc = h.Attribute("href").Value();
                        detailList.Add($"http://{rootUrl}{cc}");
                    });
                }
            }
            return detailList;
        }

        /// <summary>
        /// 获取年-http://rootUrl+/iasj?func=issues&jId=225&uiLanguage=en
        /// </summary>
        public List<string> GetYearList(string url)
        {
            List<string> yearList = new List<string>();
            // Any failure, including a null page or a parse error, raises InsertErrorEvent for the
            // archive url, and whatever was collected so far is returned, possibly an empty list.
            try
            {
                string html = Froms.GethtmlStr(url);
                //获取网页的HTML
                IHtmlDocument htmlDocument = new JumonyParser().Parse(html);
                IEnumerable<IHtmlElement> links = htmlDocument.Find("#issues table tr");
                if (links != null)
                {
                    //每一年y
                    links.ToList().ForEach(x =>
                    {
                        // Only the first link of each row is used. Rows without a link, or whose
                        // href is blank, are skipped.
                        IEnumerable<IHtmlElement> eys = x.Find("a");
                        if (eys.Count() > 0)
                        {
                            string href = eys.First()?.Attribute("href")?.Value();
                            if (!string.IsNullOrWhiteSpace(href))
                                yearList.Add($"http://{rootUrl}{href}");
                        }
                    });
                }


                // The hrefs have already been copied into strings, so clearing the parsed nodes
                // does not affect the returned list.
                htmlDocument.ClearNodes();
            }
            catch (Exception e)
            {
                InsertErrorEvent(this, new InsertErr { url = url, reason = e.Message });
            }
            return yearList;
        }
    }
}
