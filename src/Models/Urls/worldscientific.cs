/*
 * Reads the journal's issue list page at url and turns its group info block into one DataYuan with
 * year, volume, issue and publication time. It raises InsertSuccEvent with that record and then
 * CompleteEvent. A failed fetch raises InsertErrorEvent inside GetYuan and returns null, so only
 * CompleteEvent follows.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Linq;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
	public class worldscientific : WebHtml
	{
		public string url
		{
			get
			{
				return "https://www.worldscientific.com/loi/mre";
			}
		}

		public string rootUrl
		{
			get
			{
				return "www.worldscientific.com";
			}
		}

		public string showStr
		{
			get
			{
				return "worldscientific.com";
			}
		}

		public event EventHandler InsertSuccEvent;
		public event EventHandler InsertErrorEvent;
		public event EventHandler CompleteEvent;
		public event EventHandler ShowProcessEvent;

		public void GetDetailData()
		{
			DataYuan yuan = GetYuan(url);
			if (yuan != null)
				InsertSuccEvent(this, new InsertSucc { yuan = yuan });
			CompleteEvent(null, null);
		}

		private DataYuan GetYuan(string uurl)
		{
			IHtmlDocument doc = Froms.GetHtmlDocument(uurl);
			DataYuan yuan = null;
			if (doc != null)
			{
				// yuan is created whenever the page loads, so success is raised even when GetYIVP
				// finds nothing and the date fields keep their defaults.
				yuan = new DataYuan();
				var y_i_v_d = GetYIVP(doc);
				if (y_i_v_d != null)
				{
					yuan.year = y_i_v_d.year;
					yuan.issue = y_i_v_d.issue;
					yuan.vol = y_i_v_d.vol;
					yuan.publish_time = y_i_v_d.publish_time;
				}

			}
			else
			{
				InsertErrorEvent(this, new InsertErr { url = uurl, reason = "源代码获取失败" });
			}

			return yuan;
		}

		private year_issue_vol GetYIVP(IHtmlDocument doc)
		{
			var cu_node = Froms.GetFirstIHtmlElement(doc.Find("div.groupInfo"));
			if (cu_node != null)
			{
				year_issue_vol res = null;
				string yvi = cu_node.InnerText();
				var res1 = yvi.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
				// The group text must split into exactly three comma parts, and the third,
				// trimmed, becomes publish_time. Without a volume and issue both stay null.
				if (res1.Count == 3)
				{
					res = new year_issue_vol();
					// Volume, issue, year and month are parsed from the whole group text, not from
					// the individual comma parts.
					var r2 = Froms.GetVol_IssueFromStr(yvi);

					//卷
					res.vol = r2?.Item1;
					//期
					res.issue = r2?.Item2;
					//年份
					res.year = Froms.GetYearFromStr(yvi);
					//月份
					res.month = Froms.GetMonthFromStr(yvi);
					//发表时间
					res.publish_time = res1[2].Trim();
				}

				return res;
			}
			else
				return null;
		}

	}
}
