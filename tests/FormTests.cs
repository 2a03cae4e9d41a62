using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApp1.Defines;
using WindowsFormsApp1.Models;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    /// <summary>Sends getgui to the stand-in on port 8906 and every other request straight to its address.</summary>
    internal class GetguiElsewhere : IWebProxy
    {
        public ICredentials Credentials { get; set; }
        public Uri GetProxy(Uri destination) { return new Uri("http://127.0.0.1:8906"); }
        /// <summary>
        /// Bypassed means sent straight to the address, so only a path ending in /getgui goes to
        /// port 8906. A request to /storm/getgui returns false here and is proxied, while
        /// /data/submit is bypassed.
        /// </summary>
        public bool IsBypassed(Uri host) { return !host.AbsolutePath.EndsWith("/getgui"); }
    }

    [Collection("stub")]
    public class FormTests
    {
        private readonly FormHost host;

        public FormTests(Stub stub, FormHost host)
        {
            this.host = host;
        }

        /// <summary>Chooses a rule, presses 执行 and waits for the run to end; returns the message boxes shown.</summary>
        private int Execute(string showStr)
        {
            var combo = host.Field<ComboBox>("comboBox1");
            var btnDo = host.Field<Button>("btnDo");
            host.OnUi(() => { combo.SelectedItem = showStr; btnDo.PerformClick(); return 0; });
            int boxes = 0;
            var clock = Stopwatch.StartNew();
            // An enabled button alone does not end the wait. The loop also needs at least one
            // closed message box, so a button that is still enabled while the run works cannot end
            // the wait early.
            while (!(boxes > 0 && host.OnUi(() => btnDo.Enabled)))
            {
                // Fails the test instead of hanging when no box appears or the button stays
                // disabled for a minute.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), "the run did not end");
                Thread.Sleep(100);
                // A shown MessageBox blocks the code that showed it until it is closed, so boxes
                // are dismissed on every 100 ms poll and counted.
                boxes += FormHost.CloseMessageBoxes();
            }
            return boxes;
        }

        [Fact]
        public void StartListsEveryRuleAndSelectsTheLast()
        {
            var combo = host.Field<ComboBox>("comboBox1");
            var shown = host.OnUi(() => combo.Items.Cast<string>().ToList());
            // Creates each WebHtml type in the Urls namespace with its parameterless constructor,
            // to get the showStr the form should list for it.
            var rules = typeof(Form1).Assembly.GetTypes()
                .Where(t => t.Namespace == "WindowsFormsApp1.Models.Urls" && typeof(WebHtml).IsAssignableFrom(t))
                .Select(t => ((WebHtml)Activator.CreateInstance(t)).showStr);
            Assert.Equal(12, shown.Count);
            // Both lists are sorted before comparing, so the order in which the form adds rules
            // does not matter, only that each one appears once.
            Assert.Equal(rules.OrderBy(x => x), shown.OrderBy(x => x));
            // The last item is the one selected at start, index 11 of 12.
            Assert.Equal(shown.Count - 1, host.OnUi(() => combo.SelectedIndex));
        }

        [Fact]
        public void ExecuteStoresRecordsLogsFailuresAndShowsProgress()
        {
            RuleTests.IsaetPages();
            // The err file is removed first so that the later Contains check sees only this run's
            // failure for p2.
            File.Delete(Path.Combine("err", "www.isaet.org.txt"));
            int before = Stub.Records().Count;

            // The run ends with exactly one message box.
            Assert.Equal(1, Execute("isaet.org"));

            var stored = Stub.Records().Skip(before).ToList();
            Assert.Single(stored);
            Assert.Equal("Paper One", (string)stored[0]["title"]);
            // The three names split from "A. Smith, B. Jones and C. Lee" are stored joined with ";
            // ".
            Assert.Equal("A. Smith; B. Jones; C. Lee", (string)stored[0]["authors"]);
            Assert.Contains("http://www.isaet.org/p2.php", File.ReadAllText(Path.Combine("err", "www.isaet.org.txt")));
            // The progress text the run leaves in label1 for two issue links, one record and one
            // missing page.
            Assert.Equal("2-1-1", host.OnUi(() => host.Field<Label>("label1").Text));
        }

        [Fact]
        public void ExecuteTwiceSubmitsEachRecordOnceARun()
        {
            // Restores the issue page that RuleTests may have removed, so the rule builds its one
            // record.
            Stub.Page("https://www.worldscientific.com/loi/mre", RuleTests.GroupInfoPage);
            int before = Stub.Records().Count;
            for (int run = 1; run <= 2; run++)
            {
                Assert.Equal(1, Execute("worldscientific.com"));
                // Each run adds exactly one record: none is duplicated within a run, and the
                // second run is not kept from submitting by the first.
                Assert.Equal(before + run, Stub.Records().Count);
            }
        }

        private void Insert(DataYuan yuan, string md5)
        {
            // The handler is called by name with a null sender, as the form's insert event would
            // call it.
            host.Call("Html_InsertEvent", null, new InsertSucc { yuan = yuan, md5 = md5 });
        }

        [Fact]
        public void SavejournalPostsARecordOnceAndSkipsItsMd5Afterwards()
        {
            // Reloads the md5 dictionary from the md5 folder so that md5s added in memory by other
            // tests do not decide whether this record is new.
            Form1.allMd5Dic = Froms.GetMd5Dic(Vars.allMd5Path);
            var yuan = new DataYuan { title = "Saved once", ref_page = "http://www.save.org/a/1", ref_domain = "www.save.org" };
            string md5 = Froms.GetMd5(yuan.ref_page);
            File.Delete(Path.Combine("err", "www.save.org.txt"));
            int before = Stub.Records().Count;

            Insert(yuan, md5);
            // The second insert has the md5 that the first one recorded, so it posts nothing.
            Insert(yuan, md5);

            var stored = Stub.Records().Skip(before).ToList();
            Assert.Single(stored);
            Assert.Equal("Saved once", (string)stored[0]["title"]);
            // description was never set on the DataYuan, yet the stored record holds an empty
            // string.
            Assert.Equal("", (string)stored[0]["description"]);
            // The md5 is appended to the domain's DOMAIN_md5.txt file, and reading the folder
            // again finds it among the known keys.
            Assert.Contains(md5, File.ReadAllText(Path.Combine(Vars.allMd5Path, "www.save.org_md5.txt")));
            Assert.Contains(md5, Froms.GetMd5Dic(Vars.allMd5Path).Keys);
            Assert.Contains("经排重，已上传", File.ReadAllText(Path.Combine("err", "www.save.org.txt")));
        }

        [Fact]
        public void SavejournalLogsARefusedRecordToErr()
        {
            Form1.allMd5Dic = Froms.GetMd5Dic(Vars.allMd5Path);
            // The service refuses a gui it never issued: getgui is answered by a second stand-in.
            File.Delete(Path.Combine("err", "www.refused.org.txt"));
            int before = Stub.Records().Count;
            var proxy = WebRequest.DefaultWebProxy;
            var other = Stub.Start(Path.GetFullPath("stub-data-other"), 8906);
            try
            {
                WebRequest.DefaultWebProxy = new GetguiElsewhere();
                Insert(new DataYuan { title = "Refused", ref_page = "http://www.refused.org/a", ref_domain = "www.refused.org" }, "refused-md5");
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                other.Kill();
            }

            Assert.Equal(before, Stub.Records().Count);
            Assert.Contains("unknown gui", File.ReadAllText(Path.Combine("err", "www.refused.org.txt")));
            // A refused record's md5 is not added, so the record would be tried again later.
            Assert.DoesNotContain("refused-md5", Form1.allMd5Dic.Keys);
        }
    }
}
