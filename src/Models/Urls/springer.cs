/*
 * Collects article links from springer journal pages. GetDetailData starts from one hard-coded
 * volume path and fetches each page through the private overload. That overload gathers hrefs from
 * the page's no-access table-of-contents entries. Progress reports the running link count after
 * each page.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
	public class springer : WebHtml
	{
		public string url
		{
			get
			{
				return "https://link.springer.com/journal/volumesAndIssues/10230";
			}
		}

		public string rootUrl
		{
			get
			{
				return "link.springer.com";
			}
		}

		public string showStr
		{
			get
			{
				return "springer.com";
			}
		}

		public event EventHandler InsertSuccEvent;
		public event EventHandler InsertErrorEvent;
		public event EventHandler CompleteEvent;
		public event EventHandler ShowProcessEvent;

		public void GetDetailData()
		{
			List<string> volumeUrls = new List<string>();

			volumeUrls.Add("/journal/10230/1/4/page/1");

			// The first progress report uses the number of volume paths as sum, while later
			// reports use the number of links gathered so far.
			ShowProcessEvent(null, new ShowProces { sum = volumeUrls.Count });

			List<string> detailUrls = new List<string>();
			for (int i = 0; i < volumeUrls.Count; i++)
			{
				string url = "https://link.springer.com" + volumeUrls[i];
				var res = GetDetailData(url);

				if (res != null && res.Count > 0)
				{
					detailUrls.AddRange(res);
				}

				ShowProcessEvent(null, new ShowProces { sum = detailUrls.Count });
			}
		}

		private List<string> GetDetailData(string uuu)
		{
			IHtmlDocument doc = Froms.GetHtmlDocument(uuu);
			if (doc == null)
			{
				// A failed fetch shows a message box and returns null, which the caller skips.
				MessageBox.Show("网页反应错误");
				return null;
			}
			List<string> des = new List<string>();

			// The attribute selector matches only entries whose class value is exactly "toc-item
			// no-access".
			var els = doc.Find("div[class='toc-item no-access'] h3 a ");

			if (els != null)
			{
				els.ToList().ForEach((a) =>
				{
					var u = a.Attribute("href").Value();
					if (!string.IsNullOrWhiteSpace(u))
					{
						des.Add(u);
					}
				});
			}
			return des;
		}

		private List<string> GetUrlByVolumn()
		{
			List<string> urls = new List<string>();

			// Visits volumes 1 through 37 inclusive and keeps every non-blank anchor href on each
			// page without filtering; pages that fail to load are skipped.
			for (int id = 1; id <= 37; id++)
			{
				string uurl = "https://link.springer.com/journal/10230/volume/" + id + "/toc";
				IHtmlDocument doc = Froms.GetHtmlDocument(uurl);
				if (doc != null)
				{
					var als = doc.Find("a");
					if (als != null)
					{
						als.ToList().ForEach(x =>
						{
							var ss = x.Attribute("href").Value();
							if (!string.IsNullOrWhiteSpace(ss))
								urls.Add(ss);
						});
					}
				}
			}
			return urls;
		}
	}
}
