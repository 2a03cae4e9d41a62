/*
 * Scrapes a proceedings listing into article records. GetDetailList reads the listing page into
 * pairs of link href and link text, and GetDetailData passes each pair to GetYuan. GetYuan parses
 * that proceedings page into records, adds fields shared by the page (taken from the page itself
 * and from the link text), and raises one InsertSuccEvent per record. The counters pageSum, nowNum
 * and NowSum are shared by these calls and reset at the start of each run. Errors are reported per
 * page through InsertErrorEvent, and the run continues.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsFormsApp1.Models.Urls
{
    public class isaet : WebHtml
    {
        public string url
        {
            get
            {
                return "http://www.isaet.org/proceeding.php?type=5";
            }
        }
        public string rootUrl
        {
            get
            {
                return "www.isaet.org";
            }
        }
        public string showStr
        {
            get
            {
                return "isaet.org";
            }
        }
        /// <summary>
        /// Running total of records raised across all pages in the current run.
        /// </summary>
        private int NowSum = 0;
        /// <summary>
        /// Number of links read from the listing page.
        /// </summary>
        private int pageSum = 0;
        /// <summary>
        /// One-based position of the link being handled; it is increased before GetYuan runs.
        /// </summary>
        private int nowNum = 0;
        public isaet() { }
        public event EventHandler InsertSuccEvent;
        public event EventHandler InsertErrorEvent;
        public event EventHandler ShowProcessEvent;
        public event EventHandler CompleteEvent;
        public void GetDetailData()
        {
            // Resetting here lets a second run on the same instance count from zero.
            NowSum = pageSum = nowNum = 0;
            var dList = GetDetailList(url);
            pageSum = dList.Count;
            dList.ForEach(x =>
            {
                nowNum++;
                GetYuan(x);
            });
            // CompleteEvent is raised with a null sender and null arguments, unlike the other
            // events.
            CompleteEvent.Invoke(null, null);
        }
        void GetYuan(Tuple<string, string> tp)
        {
            // Item2 is the listing link's text, parsed below for volume, issue and year; Item1 is
            // the page address.
            string volstr = tp.Item2;
            string href = tp.Item1;
            try
            {
                IHtmlDocument docya = new JumonyParser().Parse(Froms.GethtmlStr(href));
                // Each table in the content block is tried as one article, and only a table nested
                // inside it is read.
                IEnumerable<IHtmlElement> trlist = docya.Find("div[class='innerContent'] table");
                if (trlist != null && trlist.Count() > 0)
                {
                    List<DataYuan> dyList = new List<DataYuan>();
                    trlist.ToList().ForEach(x =>
                    {
                        DataYuan dataYuan = null;
                        IEnumerable<IHtmlElement> es = x.Find("table");
                        if (es != null && es.Count() > 0)
                        {
                            IHtmlElement e = es.First();
                            IEnumerable<IHtmlElement> atag = e.Find("td strong a");
                            if (atag != null && atag.Count() > 0)
                            {
                                // The record is created only on demand, so a table with neither a
                                // title link nor an author paragraph adds nothing.
                                if (dataYuan == null)
                                    dataYuan = new DataYuan();

                                dataYuan.title = atag.First().InnerText();
                                dataYuan.source = atag.First().Attribute("href").Value();
                            }
                            IEnumerable<IHtmlElement> authorE = es.Find("tr td p");
                            // Authors are read only when exactly one paragraph matches.
                            if (authorE != null && authorE.Count() == 1)
                            {
                                // The split stops at three parts, so 'A, B, C and D' gives 'A',
                                // 'B' and 'C and D' after trimming.
                                List<string> authors = authorE.First().InnerText().Split(new string[] { " and ", "," }, 3, StringSplitOptions.RemoveEmptyEntries).ToList();
                                int count = authors.Count;
                                if (count > 0)
                                {
                                    if (dataYuan == null)
                                        dataYuan = new DataYuan();
                                    dataYuan.author1 = authors[0].Trim();
                                }
                                if (count > 1)
                                    dataYuan.author2 = authors[1].Trim();
                                if (count > 2)
                                    dataYuan.author3 = authors[2].Trim();
                            }
                        }
                        if (dataYuan != null)
                            dyList.Add(dataYuan);
                    });
                    // Shared fields are computed only when the page yielded at least one record.
                    if (dyList.Count > 0)
                    {
                        #region 处理固定参数
                        // The series name and ISSN are set only when the page heading contains
                        // this exact title; otherwise both stay null.
                        string series_name_flag = "International Journal of Mining, Metallurgy and Mechanical Engineering";
                        string special_no_Flag = "ISSN 2320-4052; EISSN 2320-4060";

                        string db_name = "MINI";
                        string catogry = "15";
                        string ref_domain = this.rootUrl;
                        string organization = null;
                        string publisher = null;
                        string series_name = null;
                        string special_no = null;
                        string vol = null;
                        string issue = null;
                        int year = 0;

                        IEnumerable<IHtmlElement> pubE = docya.Find("div[class='footer'] .footer_left");
                        if (pubE != null && pubE.Count() > 0)
                            organization = publisher = pubE.First().InnerText();
                        IEnumerable<IHtmlElement> namehE = docya.Find(".frontmain h1");
                        if (namehE != null && namehE.Count() > 0)
                        {
                            string namestr = namehE.First().InnerText();
                            if (namestr.Contains(series_name_flag))
                            {
                                series_name = series_name_flag;
                                special_no = special_no_Flag;
                            }
                        }
                        //处理vol、issue
                        List<string> volList = volstr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        for (int i = 0; i < volList.Count; i++)
                        {
                            string s1 = volList[i].Trim().ToLower();
                            // A label as the last token gives null.
                            if (s1.IndexOf("vol") > -1)
                                vol = volList.ElementAtOrDefault(i + 1);
                            else if (s1.IndexOf("issue") > -1)
                                issue = volList.ElementAtOrDefault(i + 1);
                            else
                            {
                                // The first bracketed token ends the scan, so labels after it are
                                // ignored; if its contents are not a number, year stays 0 and the
                                // loop still stops.
                                if (s1.StartsWith("(") && s1.EndsWith(")"))
                                {
                                    if (year == 0)
                                    {
                                        int.TryParse(s1.Substring(1, s1.Length - 2), out year);
                                        break;
                                    }
                                }
                            }
                        }
                        #endregion
                        // ref_page is the proceedings page, not the listing page.
                        dyList.ForEach(dy =>
                        {
                            dy.db_name = db_name;
                            dy.catogry = catogry;
                            dy.ref_domain = ref_domain;
                            dy.ref_page = href;
                            dy.organization = organization;
                            dy.publisher = publisher;
                            dy.series_name = series_name;
                            dy.special_no = special_no;
                            dy.vol = vol;
                            dy.issue = issue;
                            dy.year = year;

                            InsertSuccEvent.Invoke(this, new InsertSucc { yuan = dy });
                            NowSum++;
                            // Progress is raised after each record, with sum as the link count and
                            // NowSum as the records raised so far.
                            ShowProcessEvent(this, new ShowProces { sum = pageSum, nowNum = nowNum, NowSum = NowSum });
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception on this page, including one thrown by an event handler, drops the
                // page's remaining records and reports the page address.
                InsertErrorEvent.Invoke(this, new InsertErr { reason = ex.Message, url = href });
            }
        }
        List<Tuple<string, string>> GetDetailList(string url)
        {
            // An empty progress report is raised before the listing is fetched.
            ShowProcessEvent.Invoke(null, new ShowProces());
            List<Tuple<string, string>> dList = new List<Tuple<string, string>>();
            try
            {
                IHtmlDocument docya = new JumonyParser().Parse(Froms.GethtmlStr(url));
                // Every anchor in the listing tables becomes one pair; a failure leaves the list
                // empty or partly filled, and the run goes on with what was collected.
                IEnumerable<IHtmlElement> trlist = docya.Find("div[class='innerContent'] table td a");
                if (trlist != null && trlist.Count() > 0)
                    trlist.ToList().ForEach(x => dList.Add(new Tuple<string, string>(x.Attribute("href").Value(), x.InnerText())));
            }
            catch (Exception ex)
            {
                InsertErrorEvent.Invoke(this, new InsertErr { reason = ex.Message, url = url });
            }
            return dList;
        }
    }
}
