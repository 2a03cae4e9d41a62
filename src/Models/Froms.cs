/*
 * Static helpers for a scraper: they download pages and parse them with Jumony, pick elements and
 * hrefs, and pull year, month, authors and vol/issue out of text. DataYuan takes two paths.
 * ToStandardFormat builds nested parts that ToSaveData turns into JSON strings, and
 * ToJournals_article_main builds a flat record whose gui comes from an HTTP GET. The file and HTTP
 * helpers mostly report failure as null, an empty string or a message string, not as exceptions.
 * CheckSourceExist asks MySQL through SqlHelper whether a source value is already stored.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using WindowsFormsApp1.Defines;
using WindowsFormsApp1.Models;

namespace WindowsFormsApp1.Models
{
    public static class Froms
    {
        /// <summary>
        /// 从url获取html字符串
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GethtmlStr(string url)
        {
            // Returns the page text, or null on failure. The outer catch writes the message to the
            // console, and it also catches a failed retry.
            try
            {
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        return client.DownloadString(url);
                    }
                    catch (Exception ex)
                    {
                        // Only an exception whose message contains "500" gets a single retry.
                        // Before it, the static ServicePointManager setting switches to TLS 1.2,
                        // which affects every later connection in the process. Any other failure
                        // waits 100 ms and yields null.
                        if (ex.Message.Contains("500"))//服务器协议冲突问题
                        {
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                            return client.DownloadString(url);
                        }
                        Thread.Sleep(100);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// 返回第一个IHTMLElement
        /// </summary>
        /// <param name="ihes"></param>
        /// <returns></returns>
        public static IHtmlElement GetFirstIHtmlElement(this IEnumerable<IHtmlElement> ihes)
        {
            // Null or empty input yields null rather than the exception First() would throw.
            if (ihes == null || ihes.Count() == 0) return null;
            else return ihes.First();
        }

        /// <summary>
        /// 从HTML标签集合中找出第nth个的标签
        /// </summary>
        /// <param name="ihes"></param>
        /// <returns></returns>
        public static IHtmlElement GetDiJi(this IEnumerable<IHtmlElement> ihes, int index)
        {
            // index is zero-based. With three elements, index 2 returns the last one and index 3
            // or more returns null; null or empty input also returns null.
            if (ihes == null || ihes.Count() == 0) return null;
            int count = ihes.Count();
            if (index >= count) return null;
            List<IHtmlElement> lis = ihes.ToList();
            return lis[index];
           
        }

        /// <summary>
        /// 从url获取html文档
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static IHtmlDocument GetHtmlDocument(this string url)
        {
            // Stays null if the download fails, returns blank text, or the parser throws, because
            // the catch swallows every exception.
            IHtmlDocument result = null;
            try
            {
                string html = GethtmlStr(url);
                if (!String.IsNullOrWhiteSpace(html))
                    result = new JumonyParser().Parse(html);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// 写 字符串到文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="context"></param>
        /// <returns>报错文字描述</returns>
        public static string WriteTxt(string path, string context)
        {
            // Returns null on success. When context is null or blank it returns a non-null message
            // and writes nothing. An existing file is overwritten, and IO exceptions are not
            // caught.
            if (!String.IsNullOrWhiteSpace(context))
            {
                // A missing directory is created first. A bare file name has an empty directory
                // part, so it is written relative to the current directory.
                if (!String.IsNullOrEmpty(Path.GetDirectoryName(path)) && !Directory.Exists(Path.GetDirectoryName(path))) Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, context);
                    return null;
            }
            else return "啥也没有";
        }

        /// <summary>
        /// 从文件读取 url集合
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sepes">分割符</param>
        /// <returns>url集合</returns>
        public static List<string> GetUrlsFromTxt(string path, params string[] sepes)
        {
            // A missing file gives null, not an empty list. Empty pieces are dropped, and when no
            // separators are passed, String.Split breaks on whitespace.
            if (File.Exists(path))
            {
                string[] strs = File.ReadAllText(path).Split(sepes, StringSplitOptions.RemoveEmptyEntries);
                return strs.ToList();
            }
            else return null;
        }

        /// <summary>
        /// 从string中分离出月份。如果months 字典中没有，那么返回0
        /// </summary>
        /// <param name="monthStr"></param>
        /// <returns></returns>
        public static int GetMonthFromStr(this string monthStr)
        {
            // Matching runs on the trimmed, lowercased text, so a dictionary key containing
            // uppercase letters can never match.
            monthStr = monthStr.Trim().ToLower();
            if (String.IsNullOrWhiteSpace(monthStr)) return 0;
            int result = 0;
            
            // Walks Vars.monthDic in its enumeration order and keeps the value of the first key
            // found inside the text. Once result is positive, the remaining entries are skipped.
            // If no key matches, the result is 0.
            Vars.monthDic.ToList().ForEach(x => 
            { 
                if (result > 0) return;
                if(monthStr.Contains(x.Key))
                {
                    result = x.Value;
                }
             });
            return result;
        }

        /// <summary>
        /// 从字符串中获得Year
        /// </summary>
        /// <param name="yearStr"></param>
        /// <returns> 返回失败默认 0 </returns>
        public static int GetYearFromStr(this string yearStr,params string[] sepeStr)
        {
            int result = 0;
            // Takes the first run of four digits anywhere: "Vol 3, 2019" gives 2019 and "12345"
            // gives 1234. With no such run the match is empty, TryParse fails and the result is 0.
            string yearStr_sub = Regex.Match(yearStr, @"\d{4}").Value;
            int.TryParse(yearStr_sub, out result);
            return result;
        }

        /// <summary>
        /// 获取包含作者名字
        /// </summary>
        /// <param name="namesStr"></param>
        /// <param name="sepeStr"></param>
        /// <returns></returns>
        public static List<string> GetAuthorsFromStr(this string namesStr, params string[] sepeStr)
        {
            // Never returns null, and blank input gives an empty list. Otherwise each piece
            // between separators is trimmed: "a; b " split on ";" gives "a" and "b".
            List<string> names = new List<string>();
            if (!String.IsNullOrWhiteSpace(namesStr))
            {
                var li = namesStr.Split(sepeStr, StringSplitOptions.RemoveEmptyEntries)?.ToList();
                if (li != null) li.ForEach(x => names.Add(x.Trim()));
            }

            return names;
        }

        /// <summary>
        /// 从包含Vol Issue 的字符串中获取Vol Issue
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="sepe"></param>
        /// <returns> Tuple.Item1 vol  Tuple.Item2 issue </returns>
        public static Tuple<string, string> GetVol_IssueFromStr(this string Str, params string[] sepes)
        {
            // Blank input returns null. So does any input where a vol label and an issue label,
            // each followed by a value token, are not both found.
            if (String.IsNullOrWhiteSpace(Str)) return null;

            List<string> strArr = Str.Split(sepes, StringSplitOptions.RemoveEmptyEntries)?.ToList();

            string vol = null;
            string issue = null;
            // Trace for "Vol 12 No 3" split on " ": index 0 sets vol to "12", index 1 is skipped,
            // index 2 sets issue to "3", and index 3 sees both set and returns ("12", "3"). The
            // check at the top of each pass still catches every success. A label needs a following
            // token, so both values can only be complete by the second-to-last index.
            for (int i = 0; i < strArr.Count; i++)
            {
                if (!String.IsNullOrWhiteSpace(vol) && !String.IsNullOrWhiteSpace(issue))
                {
                    return new Tuple<string, string>(vol, issue);
                }
                else
                {
                    string tem = strArr[i].Trim().ToLower();
                    // The value is the next token; a label as the last token gives null. Only the
                    // word "no" (as in "No." or "No:"), not words such as "November", labels an issue.
                    if (tem.Contains("vol")) vol = strArr.ElementAtOrDefault(i + 1)?.Trim();
                    else if (tem.Contains("iss") || Regex.IsMatch(tem, @"^no\b")) issue = strArr.ElementAtOrDefault(i + 1)?.Trim();
                    else continue;
                }
            }
            return null;
        }

        public static string GetStringValue(string str)
        {
            // Turns empty or whitespace-only text into null. The conversions below then treat such
            // fields as absent for IsAllNull and leave them null in the JSON.
            return String.IsNullOrWhiteSpace(str) ? null : str;
        }

        /// <summary>
        /// 对象所有属性是否都为null
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsAllNull(this object obj)
        {
            // Reads each public property by reflection and ignores fields. A value-type property
            // such as an int is boxed to a non-null object, so any object with one always returns
            // false.
            if (obj == null) return true;
            Type t = obj.GetType();
            System.Reflection.PropertyInfo[] pis = t.GetProperties();
            foreach (var p in pis)
            {
                object js = p.GetValue(obj);
                if (js != null) return false;
            }
            return true;
        }

        /// <summary>
        /// 数据源转换为标准格式
        /// </summary>
        /// <param name="yuan"></param>
        /// <returns></returns>
        public static StandardFormat ToStandardFormat(this DataYuan yuan)
        {
            StandardFormat result = null;
            if (yuan == null) return null;
            else
            {
                result = new StandardFormat();
                // db_Json always gets exactly one entry, even when both db_name and catogry are
                // blank.
                db_json db = new db_json { db_name = GetStringValue(yuan.db_name), category = GetStringValue(yuan.catogry) };
                result.db_Json = new List<db_json> { db };
                source_json sj = new source_json { organization = GetStringValue(yuan.organization), source = GetStringValue(yuan.source), ref_page = GetStringValue(yuan.ref_page), ref_domain = GetStringValue(yuan.ref_domain) };
                // A nested part becomes null when all of its fields normalised to null, so
                // ToSaveData writes null rather than an object full of nulls.
                result.source_Json = sj.IsAllNull() ? null : sj;
                series_json srj = new series_json { issue = GetStringValue(yuan.issue), vol = GetStringValue(yuan.vol), series_name = GetStringValue(yuan.series_name), special_no = GetStringValue(yuan.special_no) };
                result.series_Json = srj.IsAllNull() ? null : srj; 
                // Blank authors are dropped and order is kept: author1 "a", author2 " " and
                // author3 "c" give two entries. With no authors the list is empty, not null.
                result.author_Json = new List<author_json> { 
                    new author_json{ author = GetStringValue(yuan.author1) },
                    new author_json{ author = GetStringValue(yuan.author2) },
                    new author_json{ author = GetStringValue(yuan.author3) }
                }.Where(aj => !aj.IsAllNull()).ToList();
                // month and year are ints, so puj is never all-null. publish_Json is therefore
                // always set, holding 0 for any number left unset.
                publish_json puj = new publish_json { month = yuan.month, year = yuan.year, publisher = GetStringValue(yuan.publisher), publish_time = GetStringValue(yuan.publish_time) };
                result.publish_Json = puj.IsAllNull() ? null : puj; 
                result.title = GetStringValue(yuan.title);
                result.description = GetStringValue(yuan.description);

                return result;

            }
        }

        /// <summary>
        /// 得到一个目录中所有
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static Dictionary<string,int> GetMd5Dic(string directory)
        {
            // Keys are the pieces of every file directly in the folder, split on "; ". Each value
            // counts repeats beyond the first, so "a; b; a" gives a = 1 and b = 0.
            Dictionary<string, int> dic = new Dictionary<string, int>();
            Directory.GetFiles(directory).ToList().ForEach(f =>
            {
                File.ReadAllText(f).Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries).ToList().ForEach(md5 =>
                {
                    if (!dic.Keys.Contains(md5))
                        dic.Add(md5, 0);
                    else
                        dic[md5]++;
                });
            });

            return dic;
        }

        /// <summary>
        /// 标准格式转换为保存到数据库的格式
        /// </summary>
        /// <param name="sf"></param>
        /// <returns></returns>
        public static SaveData ToSaveData(this StandardFormat sf)
        {
            // Each part is serialised with Json.NET on its own, and null parts stay null. title
            // and description are strings, so they become quoted JSON strings: abc is stored as
            // "abc", quotes included.
            SaveData result = new SaveData
            {
                author_json = GetSerializeObject(sf.author_Json),
                db_json = GetSerializeObject(sf.db_Json),
                description = GetSerializeObject(sf.description),
                title = GetSerializeObject(sf.title),
                publish_json = GetSerializeObject(sf.publish_Json),
                series_json = GetSerializeObject(sf.series_Json),
                source_json = GetSerializeObject(sf.source_Json)
            };
            return result;
        }

        private static string GetSerializeObject<T>(T t)
        {
            // Null maps to a null string, not to the JSON literal null.
            return t == null ? null : JsonConvert.SerializeObject(t);
        }

        /// <summary>
        /// 取出字符串中的英文部分
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetEng(string str)
        {
            // A greedy match runs from the first ASCII letter to the last and keeps everything
            // between, so "12 Ab, cd 34" gives "Ab, cd". It needs two letters on one line, because
            // . stops at a line break; otherwise str comes back unchanged.
            Regex reg = new Regex("[a-zA-Z].*[a-zA-Z]");
            if (reg.IsMatch(str))
            {
                return reg.Match(str).Value;
            }
            else return str;
        }

        /// <summary>
        /// 判断来源是否已经存在于表中
        /// </summary>
        /// <param name="source"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static bool CheckSourceExist(string source, string table)
        {
            bool exist = false;
            // The table name is formatted into the SQL text, while source is bound as @s. The JSON
            // path reads the source key inside the source_json column.
            string sql = string.Format("select id from {0} where source_json->'$.source'=@s", table);
            SqlHelper sh = new SqlHelper();
            List<MySqlParameter> pms = new List<MySqlParameter> { new MySqlParameter("t", table), new MySqlParameter("s", source) };
            // ExecuteScalar yields null both when no row matches and when the query fails, so
            // either case reports false. Otherwise true needs the first row's id to parse as an
            // int.
            object obj = sh.ExecuteScalar(sql, CommandType.Text, pms.ToArray());
            int id = -1;
            if (obj != null)
            {
                exist = int.TryParse(obj.ToString(), out id);
            }
            return exist;
        }

        /// <summary>
        /// 从a标签集合中取出href
        /// </summary>
        /// <param name="hes"></param>
        /// <returns></returns>
        public static List<string> GetHrefFromAByIHtmlElementList(this IEnumerable<IHtmlElement> hes)
        {
            // Anchors without an href attribute, or with a blank one, are skipped.
            List<string> li = new List<string>();
            if (hes != null)
            {
                hes.ToList().ForEach(a =>
                {
                    IHtmlAttribute attr = a.Attribute("href");
                    if (attr != null)
                    {
                        string href = attr.Value();
                        if (!String.IsNullOrWhiteSpace(href)) li.Add(href);
                    }
                });
            }
            return li;
        }

        /// <summary>
        /// 从a标签集合中取出文字和href
        /// </summary>
        /// <param name="hes"></param>
        /// <returns> Tuple.Item1 文字  Tuple.Item2 href </returns>
        public static List<Tuple<string, string>> GetTextHrefFromAByIHtmlElementList(this IEnumerable<IHtmlElement> hes)
        {
            // Uses the same filter as GetHrefFromAByIHtmlElementList and pairs each kept href with
            // the anchor's inner text. An anchor with blank text is still kept.
            List<Tuple<string, string>> li = new List<Tuple<string, string>>();
            if (hes != null)
            {
                hes.ToList().ForEach(a =>
                {
                    IHtmlAttribute attr = a.Attribute("href");
                    if (attr != null)
                    {
                        string href = attr.Value();
                        if (!String.IsNullOrWhiteSpace(href)) li.Add(new Tuple<string, string>(a.InnerText(), href));
                    }
                });
            }
            return li;
        }

        /// <summary>
        /// post json 数据
        /// </summary>
        /// <param name="postdata"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string PostResult(string postdata, string url)
        {
            // If sending or reading fails, the exception message is returned in place of the body,
            // so callers receive the error as ordinary text. An HTTP error status also arrives
            // this way, because GetResponse throws WebException for it.
            string result = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // Lifts the per-host connection cap on this request's service point, so many parallel
            // calls to one host are not queued.
            request.ServicePoint.ConnectionLimit = int.MaxValue;
            request.ContentType = "application/json";
            // The body is encoded as UTF-8, and ContentLength must be its byte count, not its
            // character count.
            byte[] data = Encoding.UTF8.GetBytes(postdata);
            request.ContentLength = data.Length;
            try
            {
                using (Stream reqStream = request.GetRequestStream())
                {
                    reqStream.Write(data, 0, data.Length);
                    reqStream.Close();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            try
            {
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// get 请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetResult(string url)
        {
            // Returns the body, or the empty string when the request fails or times out after 12
            // seconds; no error text is passed back.
            string result = string.Empty;
            Uri uri = new Uri(url);
            HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
            request.Timeout = 12000;
            request.ServicePoint.ConnectionLimit = int.MaxValue;
            request.Method = "get";
            try
            {
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                result = reader.ReadToEnd();
                request.Abort();
                response.Close();
                stream.Dispose();
                reader.Dispose();
                stream.Close();
                reader.Close();
            }
            catch
            {
                if (request != null) request.Abort();
            }
            return result;
        }

        /// <summary>
        /// 数据源转换为期刊文章
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public static journals_article_main ToJournals_article_main(this DataYuan dy)
        {
            // Returns null for null input, or when no gui can be fetched from the URL in the
            // getguiUrl app setting. Each call makes one GET request.
            if (dy == null) return null;
            journals_article_main result = new journals_article_main();
            result.gui = GetResult(ConfigurationManager.AppSettings["getguiUrl"]);
            if (String.IsNullOrWhiteSpace(result.gui)) return null;
            List<string> authors = new List<string>();
            // Up to three non-blank authors are joined with "; ": "a", blank and "c" give "a; c".
            // With none, authors stays null; organs below works the same way.
            InsertT(dy.author1, ref authors);
            InsertT(dy.author2, ref authors);
            InsertT(dy.author3, ref authors);
            if (authors.Count > 0) result.authors = string.Join("; ", authors);
            // The remaining fields are copied as they are, blank strings included. This differs
            // from ToStandardFormat, which turns blank strings into null.
            result.category = dy.catogry;
            result.dbName = dy.db_name;
            result.description = dy.description;
            result.identifier = dy.identifier;
            result.issue = dy.issue;
            result.month = dy.month;
            List<string> organs = new List<string>();
            InsertT(dy.organ1, ref organs);
            InsertT(dy.organ2, ref organs);
            InsertT(dy.organ3, ref organs);
            if (organs.Count > 0) result.organs = string.Join("; ", organs);
            result.organization = dy.organization;
            result.publisherName = dy.publisher;
            result.publishTime = dy.publish_time;
            result.refDomain = dy.ref_domain;
            result.refPage = dy.ref_page;
            result.seriesName = dy.series_name;
            result.source = dy.source;
            result.specialNo = dy.special_no;
            result.subject = dy.subject;
            result.title = dy.title;
            result.vol = dy.vol;
            result.year = dy.year;
            return result;
        }

        private static void InsertT<T>(T t, ref List<T> listT)
        {
            // t is added only when it is a string that is not blank. Null values, other types and
            // a null list are ignored.
            if (listT == null || t == null) return;
            if (t.GetType() == typeof(string))
            {
                string str = t.ToString();
                if (!String.IsNullOrWhiteSpace(str)) listT.Add(t);
            }
        }

        /// <summary>
        /// 计算字符串的md5
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMd5(string str)
        {
            // The 16-byte digest is written as 32 lowercase hex characters. The input bytes come
            // from Encoding.Default, so hashes of non-ASCII text depend on that encoding on the
            // running platform.
            MD5 md5 = MD5.Create();
            byte[] bytes = Encoding.Default.GetBytes(str);
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
