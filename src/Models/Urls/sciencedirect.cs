/*
 * Scrapes journal article pages from sciencedirect and reports each result through events.
 * GetDetailData reads tab-separated relative paths from every file in a fixed desktop folder and
 * runs doDetail on each. doDetail returns null on success and the input path otherwise, and failed
 * paths are retried in later passes. doDetail builds a DataYuan from whatever fields the page
 * yields, then raises InsertSuccEvent with it and an MD5 of the full URL, or InsertErrorEvent with
 * a reason. Every event is raised directly, so each needs a subscriber before GetDetailData runs.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WindowsFormsApp1.Models.Tempory;

namespace WindowsFormsApp1.Models.Urls
{
	public class sciencedirect : WebHtml
	{
		public string url
		{
			get
			{
				return "https://www.sciencedirect.com/journal/international-journal-of-rock-mechanics-and-mining-sciences-and-geomechanics-abstracts/issues";
			}
		}

		public string rootUrl
		{
			get
			{
				return "www.sciencedirect.com";
			}
		}

		public string showStr
		{
			get
			{
				return "sciencedirect.com";
			}
		}

		public event EventHandler InsertSuccEvent;
		public event EventHandler InsertErrorEvent;
		public event EventHandler ShowProcessEvent;
		public event EventHandler CompleteEvent;

		private Dictionary<string, string> md5Dic = new Dictionary<string, string>();

		private Regex EngReg = new Regex(@"[a-zA-Z]");
		private Regex ScriptReg = new Regex(@"\{.*\}");

		/// <summary>
		/// The publication heading must equal this text exactly before series_name and the ISSN are
		/// set.
		/// </summary>
		private string series_name_biao = "International Journal of Rock Mechanics and Mining Sciences & Geomechanics Abstracts";
		
		public void GetDetailData()
		{
			string dir = @"C:\Users\Administrator\Desktop\caiji\sciencedirect";
			try
			{
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

			List<string> errorList = new List<string>();

			// Signals the start of the run with no progress data attached.
			ShowProcessEvent(null, null);
			int gr = 0;
			int zi = 0;
			var dires = Directory.GetFiles(dir).ToList();
			dires.ForEach(f =>
			{
				// gr counts files and zi counts paths across all files without being reset, so
				// NowSum is cumulative while sum is the number of files.
				gr++;
				List<string> errlist = new List<string>();
				// Each file holds paths separated by tabs; empty entries are dropped, so doubled
				// or trailing tabs add no empty path.
				var urlList = File.ReadAllText(f).Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries).ToList();

				urlList.ForEach(u =>
				{
					zi++;
					string returnUrl = doDetail(u);

					// Any non-null return marks the path for retry, including paths rejected as
					// duplicates, fetch failures and pages with no data.
					if (returnUrl != null) errlist.Add(u);

					ShowProcessEvent(this, new ShowProces { sum = dires.Count, nowNum = gr, NowSum = zi });
				});
				errorList.AddRange(errlist);
			});

			// Failed paths are saved to an err file in dir and retried, for as long as a pass
			// leaves fewer of them than the pass before.
			int lastCount = int.MaxValue;
			// With lastCount starting at int.MaxValue, the first retry pass always runs when there
			// are failures; for example 5 failures, then 3, then 3 again stops, because 3 is not
			// below 3.
			while (errorList.Count > 0 && errorList.Count < lastCount)
			{
				lastCount = errorList.Count;
				// Each pass writes a new file named with the current time to the second, and the
				// retry list is read back from that file.
				string errPath = Path.Combine(dir, "err" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
				File.WriteAllText(errPath, string.Join("\t", errorList));
				errorList.Clear();

				var errurl = File.ReadAllText(errPath).Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries).ToList();

				int xx = 0;
				errurl.ForEach(x =>
				{
					string returnUrl = doDetail(x);

					if (returnUrl != null) errorList.Add(x);
					xx++;
					// Retry progress uses the retry list size as sum and leaves nowNum unset.
					ShowProcessEvent(this, new ShowProces { sum = errurl.Count, NowSum = xx });
				});
			}


			CompleteEvent(null, null);
		}

		/// <summary>
		/// detailUrl is appended directly to the host, so it must be a site-relative path starting
		/// with a slash.
		/// </summary>
		private string doDetail(string detailUrl)
		{
			string url = "https://www.sciencedirect.com" + detailUrl;
			string md5;
			// The MD5 of the full URL is the duplicate key, and it is checked against
			// Form1.allMd5Dic before any download, so known pages are never fetched.
			md5 = Froms.GetMd5(url);

			if (Form1.allMd5Dic.Keys.Contains(md5))
			{
				//排重
				InsertErrorEvent(this, new InsertErr { reason = string.Format("经排重:{0}重复。", url), url = url });
				return detailUrl;
			}

			IHtmlDocument doc = null;
			try
			{
				// Any exception from fetching or parsing becomes an InsertErrorEvent carrying the
				// exception message.
				doc = new JumonyParser().Parse(Froms.GethtmlStr(url));
			}
			catch (Exception ex)
			{
				InsertErrorEvent(this, new InsertErr { url = url, reason = ex.Message });
				return detailUrl;
			}

			if (doc == null)
			{
				InsertErrorEvent(this, new InsertErr { url = url, reason = "源代码获取失败" });
				return detailUrl;
			}

			// yuan stays null until some field is found, and each block below creates it on
			// demand, so a page with no recognized element ends in the no-data error branch.
			DataYuan yuan = null;

			var s_N_Els = doc.Find("h2#publication-title a");
			if (s_N_Els != null && s_N_Els.Count() > 0)
			{
				var s_N = s_N_Els.First().InnerText();
				// A page from another series keeps series_name and special_no unset but can still
				// succeed on its other fields.
				if (s_N == series_name_biao)
				{
					if (yuan == null)
						yuan = new DataYuan();
					yuan.series_name = s_N;
					yuan.special_no = "ISSN 0148-9062";
				}
			}

			var y_i_v_p_Els = doc.Find("div.publication-volume span.size-m");
			if (y_i_v_p_Els != null && y_i_v_p_Els.Count() > 0)
			{
				// The lowercased volume text must split on commas into exactly four parts; for
				// example "volume 33, issue 1, january 1996, pages 1-10" gives vol "33", issue
				// "1", publish_time "january 1996" and year 1996.
				var y_i_v_p_s = y_i_v_p_Els.First().InnerText().ToLower().Split(',').ToList();
				if (y_i_v_p_s.Count == 4)
				{
					if (yuan == null)
						yuan = new DataYuan();
					yuan.vol = y_i_v_p_s[0].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[1];
					yuan.issue = y_i_v_p_s[1].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[1];
					//发表日期
					var pbt = y_i_v_p_s[2].Trim();
					yuan.publish_time = pbt;
					//月份
					int month = Froms.GetMonthFromStr(pbt);
					// A negative month result is stored as 0, the same as no month.
					yuan.month = month > 0 ? month : 0;
					//年份
					string year = y_i_v_p_s[2].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
					int year_num = 0;
					// year is set only when the second word of the date part parses as an integer;
					// otherwise it keeps its default.
					if (int.TryParse(year, out year_num))
						yuan.year = year_num;
				}
				else
				{
				}

			}

			// 标题
			var title = Froms.GetFirstIHtmlElement(doc.Find("h1.Head span.title-text"));
			if (title != null)
			{
				if (yuan == null)
					yuan = new DataYuan();

				yuan.title = title.InnerText();
			}

			// 作者
			var authors = doc.Find("div#author-group a").ToList();
			// yuan is created here only when there are author links. Only the first three authors
			// are kept.
			if (authors != null && authors.Count > 0)
			{
				if (yuan == null)
					yuan = new DataYuan();
				int aus_count = authors.Count;
				if (aus_count > 0)
					yuan.author1 = GetName(authors[0]);
				if (aus_count > 1)
					yuan.author2 = GetName(authors[1]);
				if (aus_count > 2)
					yuan.author3 = GetName(authors[2]);
			}

			//摘要
			var description = Froms.GetFirstIHtmlElement(doc.Find("div#aep-abstract-sec-id5"));
			if (description != null)
			{
				if (yuan == null)
					yuan = new DataYuan();

				yuan.description = description.InnerText();
			}

			//识别码
			var doiNode = Froms.GetFirstIHtmlElement(doc.Find("div#doi-link a"));
			if (doiNode != null)
			{
				if (yuan == null)
					yuan = new DataYuan();

				var doiStr = doiNode.InnerText();
				yuan.identifier = "DOI " + doiStr.Substring(doiStr.LastIndexOf("/") + 1);
			}




			// The fixed source fields are added only when the page yielded at least one field, and
			// the MD5 goes with the success event.
			if (yuan != null)
			{
				yuan.db_name = "MINI";
				yuan.catogry = "05";
				yuan.organization = "Elsevier B.V";
				yuan.ref_page = url;
				yuan.ref_domain = rootUrl;

				InsertSuccEvent(this, new InsertSucc { yuan = yuan, md5 = md5 });
				return null;
			}
			else
			{
				InsertErrorEvent(this, new InsertErr { url = url, reason = "没有任何数据", yuan = yuan });

				return detailUrl;
			}

		}

		//获取作者姓名
		private string GetName(IHtmlElement au)
		{
			// Given name defaults to "" and surname to null; concatenation treats null as empty
			// and Trim removes the spare space, so a lone given name "J." returns "J.".
			string givenname = "";
			var givenEl = Froms.GetFirstIHtmlElement(au.Find("span[class='text given-name']"));
			if (givenEl != null)
				givenname = givenEl.InnerText().Replace("\"", "");

			var surEl = Froms.GetFirstIHtmlElement(au.Find("span[class='text surname']"));
			string surname = null;
			if (surEl != null)
				surname = surEl.InnerText().Replace("\"", "");

			return (givenname + " " + surname).Trim();
		}

		//解析单一年份下的url
		private List<string> GetDetails(string volUrl)
		{
			// Returns null when the page gives no document or no article links; otherwise it
			// returns hrefs that are not blank.
			IHtmlDocument doc = new JumonyParser().Parse(Froms.GethtmlStr(volUrl));
			if (doc == null) return null;

			var urlsEl = doc.Find("dl[class='js-article article-content'] dt h3 a");
			if (urlsEl == null || urlsEl.Count() == 0) return null;
			List<string> detailUrls = new List<string>();
			urlsEl.ToList().ForEach(e =>
			{
				var url = e.Attribute("href").Value();
				if (!string.IsNullOrWhiteSpace(url))
				{
					detailUrls.Add(url);
				}
			});

			var pageTitle = Froms.GetFirstIHtmlElement(doc.Find("span.pagination-pages-label"));

			if (pageTitle != null)
			{
				// The pagination label must have exactly four words, for example "Page 1 of 3":
				// the second is read as the current page and the fourth as the page count.
				var pageParts = pageTitle.InnerText().Trim().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
				if (pageParts.Count == 4)
				{
					int currentPage = 0;
					int pageCount = 0;
					if (int.TryParse(pageParts[1], out currentPage))
					{
						if (int.TryParse(pageParts[3], out pageCount))
						{
							if (currentPage < pageCount)
							{
								// The query string is replaced with page-size=100 and the next
								// page number, and the method recurses until the current page
								// equals the count; a null result from a later page adds nothing.
								volUrl = volUrl.Split('?')[0];
								volUrl += "?page-size=100&page=" + (currentPage + 1);
								var res = GetDetails(volUrl);
								if (res != null && res.Count > 0)
									detailUrls.AddRange(res);
							}
						}
					}
				}
			}

			return detailUrls;
		}
		//获取所有的年份url
		private List<string> GetYearUrls()
		{
			List<string> urlList = new List<string>();

			// Covers years 1964 through 1996, because the upper bound is exclusive.
			for (int year = 1964; year < 1997; year++)
			{
				string u = "https://www.sciencedirect.com/journal/01489062/year/" + year + "/issues";
				sciencedirect_year res = null;
				try
				{
					string result = Froms.GetResult(u);
					res = JsonConvert.DeserializeObject<sciencedirect_year>(result);
				}
				catch
				{ }

				if (res != null && res.data.Count > 0)
					res.data.ForEach(x =>
					{
						if (!string.IsNullOrWhiteSpace(x.uriLookup))
							urlList.Add(x.uriLookup);
					});
			}

			return urlList;
		}

		/// <summary>
		/// Walks script.authors.content, then each author node y4 in every entry, then each child
		/// y5 of that node. It looks for the node whose surname and given-name children equal
		/// s_name and g_name. It returns the text of the textfn child recorded under the id that
		/// node's cross-ref points to, or null.
		/// </summary>
		private string GetAuId(string g_name, string s_name, given_ser_name_script script)
		{
			KeyValuePair<string, string> idkv = new KeyValuePair<string, string>();
			List<Tuple<string, string>> given_sur = new List<Tuple<string, string>>();
			if (script == null) return null;

			if (script.authors != null)
			{
				if (script.authors.content.Length > 0)
				{
					for (int i = 0; i < script.authors.content.Length; i++)
					{
						var x = script.authors.content[i];
						if (x.YYYY != null && x.YYYY.Length > 0)
						{
							for (int xi = 0; xi < x.YYYY.Length; xi++)
							{
								// Both flags reset for every author node, so a surname and a given
								// name only match together inside the same node.
								bool b_givenName = false;
								bool b_surName = false;

								var y4 = x.YYYY[xi];
								if (y4.YYYY != null && y4.YYYY.Length > 0)
								{
									for (int yiyi = 0; yiyi < y4.YYYY.Length; yiyi++)
									{
										var y5 = y4.YYYY[yiyi];
										if (y5.XXname == "surname")
										{
											if (y5.ZZ == s_name)
												b_surName = true;
										}
										else if (y5.XXname == "given-name")
										{
											if (y5.ZZ == g_name)
												b_givenName = true;
										}

										// The flags are checked when the cross-ref child is
										// reached, so names that come after it in the node do not
										// count. A later matching node overwrites idkv, so the
										// last match wins.
										if (y5.XXname == "cross-ref")
										{
											//匹配
											if (b_surName && b_givenName)
											{
												string rid = null;
												if (y5.YY != null)
													rid = y5.YY.refid;

												idkv = new KeyValuePair<string, string>(rid, y4.YY.id);
											}
										}

										if (y5.XXname == "textfn")
										{
											string y4id = y4.YY.id;
											string valuestr = y5.ZZ;
											// Only the first textfn text for each owning node id
											// is kept.
											if (given_sur.FirstOrDefault(ii => ii.Item1 == y4id) == null)
												given_sur.Add(new Tuple<string, string>(y4id, valuestr));
										}
									}
								}
							}
						}
					}
				}
			}

			// idkv.Key holds the cross-ref refid, so this finds the textfn recorded under the node
			// whose own id equals that refid.
			var tuple1 = given_sur.FirstOrDefault(x => x.Item1 == idkv.Key);

			if (tuple1 != null)
				return tuple1.Item2;
			else
				return null;
		}
	}
}
