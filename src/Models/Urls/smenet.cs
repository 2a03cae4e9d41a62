/*
 * Walks article IDs from 7711 through 10000 on the me.smenet.org abstract page. Each ID's page
 * becomes a DataYuan, and every non-null result is raised through InsertSuccEvent. An exception
 * for one ID becomes InsertErrorEvent and the loop moves on. Progress after every ID reports sum
 * 10000, the ID as NowSum and the success count as nowNum. GetYuan sets the fixed journal fields
 * first, then fills the date, volume, issue, title, authors and abstract from the page.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Linq;

namespace WindowsFormsApp1.Models.Urls
{
	public class smenet : WebHtml
	{
		public string url
		{
			get
			{
				return "http://me.smenet.org/abstract.cfm?articleID=（*） 1<=*<=10000";
			}
		}

		public string rootUrl
		{
			get
			{
				return "sme.smenet.org";
			}
		}

		public string showStr
		{
			get
			{
				return "smenet.org";
			}
		}

		public event EventHandler InsertSuccEvent;
		public event EventHandler InsertErrorEvent;
		public event EventHandler CompleteEvent;
		public event EventHandler ShowProcessEvent;

		public void GetDetailData()
		{
			int qitacount = 0;

			// Starting at 7711 means NowSum begins at 7711 against a sum of 10000, not at zero.
			for (int id = 7711; id <= 10000; id++)
			{
				string uurl = "http://me.smenet.org/abstract.cfm?articleID=" + id;
				DataYuan yuan = null;
				try
				{
					yuan = GetYuan(uurl);
					if (yuan != null)
					{
						qitacount++;
						InsertSuccEvent(this, new InsertSucc { yuan = yuan });
					}
				}
				catch (Exception ex)
				{
					InsertErrorEvent(this, new InsertErr { reason = ex.Message, url = uurl });
				}
				ShowProcessEvent(null, new ShowProces { sum = 10000, NowSum = id, nowNum = qitacount, msg = uurl });
			}

			CompleteEvent(null, null);
		}

		private DataYuan GetYuan(string uurl)
		{
			IHtmlDocument doc = Froms.GetHtmlDocument(uurl);
			if (doc == null) return null;
			// yuan is created whenever a document is returned, so a fetched page counts as a
			// success even when none of the selectors below match.
			DataYuan yuan = new DataYuan
			{
				db_name = "MINI",
				catogry = "05",
				organization = "The Society for Mining, Metallurgy, and Exploration (SME)",
				ref_page = uurl,
				ref_domain = rootUrl,
				series_name = "Mining Engineering",
				special_no = "ISSN 0026-5187",
				publisher= "The Society for Mining, Metallurgy, and Exploration (SME)",
			};

			var year_month_place = Froms.GetFirstIHtmlElement(doc.Find("div.internal_block center"));
			if (year_month_place != null)
			{
				yuan.publish_time = Froms.GetFirstIHtmlElement(year_month_place.Find("div"))?.InnerText()?.Trim();
				if (!string.IsNullOrWhiteSpace(yuan.publish_time))
				{
					yuan.month = Froms.GetMonthFromStr(yuan.publish_time);
					yuan.year = Froms.GetYearFromStr(yuan.publish_time);
				}
				
				var vi = Froms.GetFirstIHtmlElement(year_month_place.Find("span"))?.InnerText();
				// Volume and issue are set only when a span exists and GetVol_IssueFromStr returns
				// a pair.
				var vi_res = vi == null ? null : Froms.GetVol_IssueFromStr(vi);

				if(vi_res != null)
				{
					yuan.vol = vi_res.Item1;
					yuan.issue = vi_res.Item2;
				}
			}

			//标题
			yuan.title = Froms.GetFirstIHtmlElement(doc.Find("div.internal_block h1"))?.InnerText();

			//作者
			var aan_res = Froms.GetFirstIHtmlElement(doc.Find("div.internal_block h2"))?.InnerText()?.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)?.ToList();
			// The heading text must split on CRLF into exactly two lines; the second holds the
			// authors separated by semicolons, and only the first three are kept.
			if (aan_res != null && aan_res.Count == 2)
			{
				var ss = Froms.GetAuthorsFromStr(aan_res[1], ";");
				int as_n = ss.Count;
				yuan.author1 = as_n > 0 ? ss[0] : null;
				yuan.author2 = as_n > 1 ? ss[1] : null;
				yuan.author3 = as_n > 2 ? ss[2] : null;
			}

			//摘要
			var dest = Froms.GetFirstIHtmlElement(doc.Find("div.main_block div.internal_block div:nth-child(3)"))?.InnerText();
			string keyWord ="ABSTRACT";
			if (!string.IsNullOrWhiteSpace(dest) && dest.Contains(keyWord))
				yuan.description = dest.Substring(Math.Min(dest.IndexOf(keyWord)+keyWord.Length+1, dest.Length)).Trim();

			return yuan;
		}
	}
}
