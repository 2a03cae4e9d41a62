/*
 * Finds rule classes in one namespace by reflection, lists them in the combo box, and runs the
 * selected rule's GetDetailData on a background thread. The rule reports back through four events.
 * Success records are checked against an MD5 dictionary, posted as JSON to a configured submit
 * URL, and then added to that dictionary and a per-domain file. Failures are appended to text
 * files under an err folder. Separately, the docked WebBrowser collects year links and then month
 * links for the selected rule and writes them to the rule's text paths, so the year button must
 * run before the month button. Worker-thread UI access goes through the Invoke helpers.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using WindowsFormsApp1.Defines;
using WindowsFormsApp1.Models;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using Ivony.Html.Parser;

namespace WindowsFormsApp1
{
    public partial class Form1 : Form
    {
        #region model
        /// <summary>
        /// Filled once in Form1_Load. Combo box items are mapped back to rules by showStr with
        /// FirstOrDefault, so if two rules share a showStr, the first one wins.
        /// </summary>
        private static List<WebHtml> WebHtmlList = new List<WebHtml>();
        /// <summary>
        /// Holds separate instances from those in WebHtmlList, because each type is constructed
        /// twice.
        /// </summary>
        private static List<IWebWebbrower> IWebWebbrowerList = new List<IWebWebbrower>();
        /// <summary>
        /// Collects month links from WebBrowser1_DocumentCompleted1. It is cleared at the start of
        /// each month load and written out once the wait loop ends.
        /// </summary>
        private static List<string> webBrowserUrls = new List<string>();
        public Form1()
        {
            InitializeComponent();
        }
        #endregion
        #region 初始化
        /// <summary>
        /// With script errors not suppressed, page script errors can raise dialogs in the embedded
        /// browser.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            webBrowser1.ScriptErrorsSuppressed = false;
            textBox1.Visible = false;
            // Only types whose namespace matches exactly and that derive from or implement WebHtml
            // are taken. Each must have a public parameterless constructor for
            // Activator.CreateInstance to succeed.
            GetClassUndernameSpace("WindowsFormsApp1.Models.Urls", x => typeof(WebHtml).IsAssignableFrom(x)).ForEach(x =>
            {
                WebHtml rule = Activator.CreateInstance(x) as WebHtml;    //返回一个URL或者一个IWebWebbrower类实例
                IWebWebbrower webWebbrower = Activator.CreateInstance(x) as IWebWebbrower;
                if (rule != null)
                    WebHtmlList.Add(rule);    //加入规则集合
                if (webWebbrower != null)
                    IWebWebbrowerList.Add(webWebbrower);
            });
            if (WebHtmlList == null)
                return;
            WebHtmlList.ForEach(x => comboBox1.Items.Add(x.showStr));  //显示showStr
            // With no rules nothing is selected, so GetControlValue returns null and the run
            // button does nothing.
            if (comboBox1.Items.Count > 0)
                comboBox1.SelectedIndex = comboBox1.Items.Count - 1; //选择最后一个
            // The text box is hidden, but it still carries the table name.
            textBox1.Text = string.IsNullOrWhiteSpace(table) ? "" : table;//加载保存数据库表名或者储存当前对象名

        }
        /// <summary>
        /// Keys are MD5 strings of records already uploaded; the int value is only a placeholder 0.
        /// It stays null until the first run loads it.
        /// </summary>
        public static Dictionary<string, int> allMd5Dic = null;
        public static string allMd5DirectoryPath = @"C:\Users\Administrator\Desktop\MD5";
        /// <summary>
        /// Appended to the stormAddUrl setting when SaveStorm builds its post URL.
        /// </summary>
        internal static string table = "rec_cb_wwz_1800";
        #endregion

        /// <summary>
        /// The try only covers creating and starting the thread; exceptions thrown inside the
        /// thread body are not caught here.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                Thread thread = new Thread(() =>
                {
                    // Reloaded on every run, which replaces the dictionary that Savejournal reads
                    // and adds to.
                    allMd5Dic = Froms.GetMd5Dic(Vars.allMd5Path);
                    // GetDetailData runs synchronously on this worker thread, so the button is
                    // re-enabled only after it returns.
                    SetControlInvoke(btnDo, false);
                    string url = GetControlInvoke(comboBox1)?.ToString();
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        // The selected display text is matched back to its rule instance.
                        WebHtml rule = WebHtmlList.FirstOrDefault(x => x.showStr == url);
                        if (rule != null)
                        {
                            // These subscriptions go onto the shared rule instance. Each handler
                            // is removed before it is added, so every click leaves one set.
                            rule.InsertSuccEvent -= Html_InsertEvent;
                            rule.InsertErrorEvent -= Html_InsertErrorEvent;
                            rule.ShowProcessEvent -= Html_ShowProcessEvent;
                            rule.CompleteEvent -= Html_CompleteEvent;
                            rule.InsertSuccEvent += Html_InsertEvent;    //事件
                            rule.InsertErrorEvent += Html_InsertErrorEvent;
                            rule.ShowProcessEvent += Html_ShowProcessEvent;
                            rule.CompleteEvent += Html_CompleteEvent;
                            rule.GetDetailData();
                        }
                    }
                    SetControlInvoke(btnDo, true);
                });
                thread.IsBackground = true;
                // MTA is enough here because this thread touches no WebBrowser; UI work is
                // marshalled through Invoke.
                thread.SetApartmentState(ApartmentState.MTA);
                thread.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// This may run on the worker thread. Each MessageBox blocks that thread until it is
        /// dismissed, and the optional content message comes first.
        /// </summary>
        private void Html_CompleteEvent(object sender, EventArgs e)
        {
            Complete complete = e as Complete;
            if (complete != null)
            {
                if (!string.IsNullOrWhiteSpace(complete.content))
                    MessageBox.Show(complete.content);
            }

            MessageBox.Show("结束！");
        }

        /// <summary>
        /// The delegate is reassigned on every call. Control.Invoke runs GetControlValue on the UI
        /// thread and blocks until it returns.
        /// </summary>
        Func<Control, object> GetControlInvokeDel;
        private object GetControlInvoke(Control ct)
        {
            GetControlInvokeDel = GetControlValue;
            if (ct.InvokeRequired)
            {
                return ct.Invoke(GetControlInvokeDel, ct);
            }
            else
                return GetControlValue(ct);
        }
        /// <summary>
        /// Only ComboBox is handled; it yields the selected item's text or null, and any other
        /// control yields null.
        /// </summary>
        private object GetControlValue(Control ct)
        {
            if (ct is ComboBox cb)
            {
                return cb.SelectedItem?.ToString();
            }
            return null;
        }
        Action<Control, object> SetControlValueDel;
        private void SetControlInvoke(Control control,object obj)
        {
            SetControlValueDel = SetControlValue;
            if (control.InvokeRequired)
                control.Invoke(SetControlValueDel, control,obj);
            else
                SetControlValue(control,obj);
        }
        /// <summary>
        /// Dispatches on the value's type. A bool sets Enabled, a string sets Text, and a
        /// ShowProces sets progress text. For example, sum 100, nowNum 5 and NowSum 3 give
        /// "100-5-3", while sum 100 with NowSum 0 gives "100-0". Any other type is ignored.
        /// </summary>
        private void SetControlValue(Control control,object obj)
        {
            if (obj is bool o)
                control.Enabled = o;
            else if (obj is string s)
                control.Text = s;
            else if (obj is ShowProces showProces)
            {
                if(showProces.NowSum!=0)
                control.Text = string.Format("{0}-{1}-{2}", showProces.sum, showProces.nowNum, showProces.NowSum);
                else
                    control.Text = string.Format("{0}-{1}",  showProces.sum, showProces.NowSum);
            }
            return;
        }
        /// <summary>
        /// Progress counts go to label1 and the text message goes to lbmsg. EventArgs of any other
        /// type show a failure text instead.
        /// </summary>
        private void Html_ShowProcessEvent(object sender, EventArgs e)
        {
            ShowProces showProces = e as ShowProces;
            if (showProces != null)
            {
                SetControlInvoke(label1, showProces);
                SetControlInvoke(lbmsg, showProces.msg);
            }
            else
                SetControlInvoke(label1, "传值失败！");
        }

        private void Html_InsertErrorEvent(object sender, EventArgs e)
        {
            InsertErr insertErr = e as InsertErr;
            if (insertErr == null)
                return;
            string[] strings = insertErr.url.Split(new string[]{ "/" }, StringSplitOptions.RemoveEmptyEntries);
            string filename = null;
            if (strings.Length == 0)
                filename = DateTime.Now.ToString("yyyyMMdd HHmmss") + ".txt";
            else if (strings.Length == 1)
                filename = insertErr.url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[0 ] + ".txt";
            else
                filename = insertErr.url.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries)[1] + ".txt";
            filename = Path.Combine("err", filename);
            // Each entry begins with a line break, followed by url, reason and time separated by
            // tabs.
            string warning = string.Format("\r\n{0}\t{1}\t{2}", insertErr.url, insertErr.reason, DateTime.Now.ToString("yyyyMMdd HHmmss"));
            if (!Directory.Exists(Path.GetDirectoryName(filename)))
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
            // Write failures are swallowed, so a lost log line never stops the scraping thread.
            try
            {
                if (!string.IsNullOrWhiteSpace(warning))
                    File.AppendAllText(filename, warning);//方法一
            }
            catch { }
        }

        /// <summary>
        /// Success events are handled by Savejournal.
        /// </summary>
        private void Html_InsertEvent(object arg1, EventArgs arg2)
        {
            Savejournal(arg1, arg2);
        }
        /// <summary>
        /// Converts the record to the standard format and posts it to the stormAddUrl setting plus
        /// table and force=true. Nothing is sent when the conversion yields null, and the response
        /// is ignored.
        /// </summary>
        private void SaveStorm(object arg1, EventArgs arg2)
        {
            InsertSucc succ = arg2 as InsertSucc;
            if (succ == null || succ.yuan == null)
                return;

            string url = ConfigurationManager.AppSettings["stormAddUrl"]+table+"?force=true";
            StandardFormat standardFormat = Froms.ToStandardFormat(succ.yuan);
            if (standardFormat == null)
                return;
            string data = JsonConvert.SerializeObject(Froms.ToSaveData(standardFormat));
            Froms.PostResult(data, url);
        }
        /// <summary>
        /// Produces indented JSON with null properties left out.
        /// </summary>
        public static string js<T>(T o)
        {
            return JsonConvert.SerializeObject(o, Newtonsoft.Json.Formatting.Indented,
              new JsonSerializerSettings
              {
                  NullValueHandling = NullValueHandling.Ignore
              });
        }

        /// <summary>
        /// 保存journal实体
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void Savejournal(object arg1, EventArgs arg2)
        {
            InsertSucc succ = arg2 as InsertSucc;
            if (succ == null || succ.yuan == null)
            {
                // The failure is logged through the error handler. When succ is null the url is
                // empty, so the log file gets a timestamp name.
                Html_InsertErrorEvent(arg1, new InsertErr { url = succ?.yuan?.ref_page ?? "", yuan = succ?.yuan,reason= "类型转化失败！" });
                return ;
            }
          
            // The duplicate check runs only when an md5 is present; records without one are always
            // submitted.
            if (!string.IsNullOrWhiteSpace(succ.md5))
            {
                if (allMd5Dic.Keys.Contains(succ.md5))
                {
                    Html_InsertErrorEvent(arg1, new InsertErr { url = succ.yuan.ref_page, yuan = succ.yuan , reason = "经排重，已上传：" +succ.yuan.source });
                    return ;
                }
            }
            string url = ConfigurationManager.AppSettings["submitUrl"];
            journals_article_main journals_Article_ = Froms.ToJournals_article_main(succ.yuan);
            // Blank fields are normalized to empty strings, so the posted JSON carries "" instead
            // of null.
            if (string.IsNullOrWhiteSpace(journals_Article_.description))
                journals_Article_.description = "";
            if (string.IsNullOrWhiteSpace(journals_Article_.reference))
                journals_Article_.reference = "";
            string data = JsonConvert.SerializeObject(journals_Article_);
            string postResult = Froms.PostResult(data, url);
            // If the save fails, the raw response text is recorded as the error reason.
            bool saved = CheckSaveResult(postResult);
            if (!saved)
                Html_InsertErrorEvent(arg1, new InsertErr { reason = postResult, url = succ.yuan.ref_page ,yuan = succ.yuan});
            else//往列表里面添加
            {
                // The md5 is added to the in-memory dictionary so later records in the same run
                // are treated as duplicates. It is also appended, prefixed with "; ", to
                // <ref_domain>_md5.txt under Vars.allMd5Path. The earlier Contains check keeps Add
                // from seeing a duplicate key.
                if (!string.IsNullOrWhiteSpace(succ.md5))
                {
                    allMd5Dic.Add(succ.md5,0);
                    string path = Path.Combine(Vars.allMd5Path, succ.yuan.ref_domain+"_md5.txt");
                    File.AppendAllText(path,"; "+ succ.md5);//方法二
                }
            }
        }

        private bool CheckSaveResult(string result)
        {
            bool flag = false;
            journals_aticle_main_postResult postResult = null;
            try
            {
                postResult = JsonConvert.DeserializeObject<journals_aticle_main_postResult>(result);
                if (postResult.flag && postResult.@object.ToLower() == "ok")
                    flag = true;
            }
            catch
            {

            }

            return flag;
        }

        /// <summary>
        /// Opens the application's startup folder; a single click on label2 does the same.
        /// </summary>
        private void label2_DoubleClick(object sender, EventArgs e)
        {
            Process.Start(Application.StartupPath);
        }

        #region 测试代码
        /// <summary>
        /// Scans only the assembly that contains Form1. Types in nested namespaces do not match,
        /// because the comparison is exact equality.
        /// </summary>
        private List<Type> GetClassUndernameSpace(string nameSpace, Func<Type, bool> condition)
        {
            List<Type> types = new List<Type>();
            Assembly.GetAssembly(this.GetType()).GetTypes().ToList().ForEach(x =>
            {
                if (x.Namespace == nameSpace)
                {
                    if (condition(x))
                        types.Add(x);
                }
            });
            return types;
        }
        /// <summary>
        /// 加载month类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click_1(object sender, EventArgs e)
        {
            // Month loader. It reads the tab-separated year links that the year button wrote to
            // hrefsYearPath.
            IWebWebbrower iWebbrower = GetWebbrower(comboBox1);
            if (iWebbrower == null)
                return;
           List<string> urls= Froms.GetUrlsFromTxt(iWebbrower.hrefsYearPath,"\t");
            if (urls == null)
                return;
            webBrowserUrls.Clear();
            // Both handlers are detached before one is attached, so only the month handler is
            // left, exactly once.
            webBrowser1.DocumentCompleted -= WebBrowser1_DocumentCompleted;
            webBrowser1.DocumentCompleted -= WebBrowser1_DocumentCompleted1;
            webBrowser1.DocumentCompleted += WebBrowser1_DocumentCompleted1;
            // The loop body runs a single time, so only urls[0] is loaded.
            for(int i=0;i<1; i++)
            {
                loading = true;
                webBrowser1.Navigate(urls[0]);
                // DoEvents pumps messages on this UI thread so the navigation and its
                // DocumentCompleted handler can run. The loop ends when that handler clears
                // loading.
                while (loading)
                {
                    Application.DoEvents();
                }
            }
            // All collected month links are joined with tabs, the same separator the year file
            // uses.
            Froms.WriteTxt(iWebbrower.hrefsMonthPath, string.Join("\t",webBrowserUrls));
            MessageBox.Show("(month)OK!");
        }

        //获得month页面urls
        private void WebBrowser1_DocumentCompleted1(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The URL comparison skips DocumentCompleted events raised for frames. The rule is
            // found by rootUrl substring (sub true), because month page URLs differ from rule.url.
            var web = sender as WebBrowser;
            if (e.Url == web.Document.Url)
            {
                IWebWebbrower iWebbrower = GetIWebbrower(e.Url.ToString(), true);
                if (iWebbrower != null)
                {
                    List<string> hrefs = iWebbrower.GetMonthHrefs(web);
                    if (hrefs != null && hrefs.Count > 0)
                        webBrowserUrls.AddRange(hrefs);

                }
                else
                    MessageBox.Show("没有继承IWebWebbrower接口");
                // The flag is cleared when the top document completes, not a frame, which ends the
                // wait loop.
                loading = false;
            }
        }
        #endregion

        private void label2_Click(object sender, EventArgs e)
        {
            Process.Start(Application.StartupPath);
        }
        /// <summary>
        /// This flag is shared by the month loader's wait loop and WebBrowser1_DocumentCompleted1,
        /// and it is set to true before each navigation.
        /// </summary>
        private static bool loading = true;
        /// <summary>
        /// 加载yead页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button2_Click(object sender, EventArgs e)
        {
            // Year loader. It returns right after Navigate; the results are written later by
            // WebBrowser1_DocumentCompleted.
            string url = GetControlInvoke(comboBox1)?.ToString();
            if (!string.IsNullOrWhiteSpace(url))
            {
                WebHtml rule = WebHtmlList.FirstOrDefault(x => x.showStr == url);
                if (rule != null)
                {
                    // A fresh instance of the rule's type is made only to check whether that type
                    // implements IWebWebbrower.
                    object obj = Activator.CreateInstance(rule.GetType());
                    IWebWebbrower webbrower = obj as IWebWebbrower;
                    if (webbrower != null)
                    {
                        webBrowser1.DocumentCompleted -= WebBrowser1_DocumentCompleted1;
                        webBrowser1.DocumentCompleted -= WebBrowser1_DocumentCompleted;
                        webBrowser1.DocumentCompleted += WebBrowser1_DocumentCompleted;
                        webBrowser1.Navigate(rule.url);
                    }
                    else
                    {
                        MessageBox.Show("没有继承IWebWebbrower接口");
                    }
                }
            }
        }

        private void WebBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            var web = sender as WebBrowser;
            if (e.Url == web.Document.Url)
            {
                // The rule is looked up by exact url equality. If the loaded URL differs from
                // rule.url, for example after a redirect, no rule matches and the message is
                // shown.
                IWebWebbrower iWebbrower = GetIWebbrower(e.Url.ToString());
                if (iWebbrower != null)
                {
                    List<string> hrefs = iWebbrower.GetYearHrefs(web);
                    if (hrefs != null)
                        Froms.WriteTxt(iWebbrower.hrefsYearPath, string.Join("\t", hrefs));
                }
                else
                    MessageBox.Show("没有继承IWebWebbrower接口");
            }
        }

        /// <summary>
        /// Returns a new instance of the selected rule's type, or null when nothing is selected or
        /// the type does not implement IWebWebbrower.
        /// </summary>
        private IWebWebbrower GetWebbrower(ComboBox comboBox)
        {
            string url = GetControlInvoke(comboBox)?.ToString();
            if (!string.IsNullOrWhiteSpace(url))
            {
                WebHtml rule = WebHtmlList.FirstOrDefault(x => x.showStr == url);
                if (rule != null)
                {
                    object obj = Activator.CreateInstance(rule.GetType());
                    return obj as IWebWebbrower;   
                }
            }

            return null;
        }
        /// <summary>
        /// With sub false the url must equal rule.url exactly. With sub true the first rule whose
        /// rootUrl occurs anywhere in the url is taken, so list order decides between overlapping
        /// rootUrls.
        /// </summary>
        private IWebWebbrower GetIWebbrower(string url, bool sub = false)
        {
            WebHtml rule = null;
            if (!sub)
                rule = WebHtmlList.FirstOrDefault(x => x.url == url);
            else
                rule = WebHtmlList.FirstOrDefault(x => url.Contains(x.rootUrl));  //该url包含x.rootUrl
            if (rule != null)
            {
                object obj = Activator.CreateInstance(rule.GetType());
                IWebWebbrower webbrower = obj as IWebWebbrower;
                if (webbrower != null)
                    return webbrower;
            }

            return null;
        }
    }
}
