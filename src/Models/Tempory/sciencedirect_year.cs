/*
 * Plain data classes: a year-level wrapper around a list of volume records, a title paired with
 * author names, and a year, issue, volume and month record with an optional publish time. Only
 * year_issue_vol has constructors, and none of them validates input.
 */
using System.Collections.Generic;

namespace WindowsFormsApp1.Models.Tempory
{
    public class sciencedirect_year
    {
        public List<sciencedirect_volumn> data { get; set; }
    }
    /// <summary>
    /// Every field is a string, so volumeFirst and issueFirst compare as text: ordinal comparison
    /// places "10" before "9".
    /// </summary>
    public class sciencedirect_volumn
    {
        public string volumeFirst { get; set; }
        public string coverDateStart { get; set; }
        public string uriLookup { get; set; }
        public string srctitle { get; set; }
        public string hubStage { get; set; }
        public string sortField { get; set; }
        public string pii { get; set; }
        public string issn { get; set; }
        public string volIssueSupplementText { get; set; }
        public string contentType { get; set; }
        public string issueFirst { get; set; }
        public string coverDateText { get; set; }
        public string contentFamily { get; set; }
        public string cid { get; set; }
    }

    public class TitleAuthors
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 姓名列表
        /// </summary>
        public List<string> authorList { get; set; }
    }
    public class year_issue_vol
    {
        public int year { get; set; }
        public string issue { get; set; }
        public string vol { get; set; }
        /// <summary>
        /// No constructor sets month, so it stays 0 until assigned. For example, new
        /// year_issue_vol(y, "3", "12") gives month 0 and publish_time null.
        /// </summary>
        public int month { get; set; }
        public string publish_time { get; set; }

        public year_issue_vol() { }
        public year_issue_vol(int y, string iss,string vol) {
            this.year = y;
            this.issue = iss;
            this.vol = vol;
        }

        public year_issue_vol(int y, string iss, string vol,string pt)
        {
            this.year = y;
            this.issue = iss;
            this.vol = vol;
            this.publish_time = pt;
        }
    }
}
