using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WindowsFormsApp1.Defines;
using WindowsFormsApp1.Models;
using Xunit;

namespace WindowsFormsApp1.Tests
{
    [CollectionDefinition("stub")]
    public class StubCollection : ICollectionFixture<Stub>, ICollectionFixture<FormHost> { }

    /// <summary>
    /// Starts the stand-in server of stubs/StubServer (journal sites as the web proxy, cataloguing
    /// service at the address App.config names), trusts its CA in Mono's store and makes the
    /// folders the program expects in the working directory.
    /// </summary>
    public class Stub : IDisposable
    {
        public static readonly string Pages = Path.GetFullPath("stub-pages");
        public static readonly string Data = Path.GetFullPath("stub-data");
        private readonly Process server;
        /// <summary>The pages the journal-site stand-in was asked for, as "HOST/PATH?QUERY".</summary>
        public static readonly List<string> Requested = new List<string>();

        public Stub()
        {
            if (Directory.Exists(Pages)) Directory.Delete(Pages, true);
            File.Delete(Path.Combine(Data, "records.jsonl"));
            if (Directory.Exists("err")) Directory.Delete("err", true);
            if (Directory.Exists(Vars.allMd5Path)) Directory.Delete(Vars.allMd5Path, true);
            Directory.CreateDirectory(Vars.allMd5Path);
            server = Start(Data, 8905);
            Process.Start(new ProcessStartInfo("cert-sync", $"--user --quiet \"{Path.Combine(Data, "ca.pem")}\"") { UseShellExecute = false }).WaitForExit();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8905");
        }

        /// <summary>Starts a stand-in server on port, with its CA and records in data.</summary>
        public static Process Start(string data, int port)
        {
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            string dll = Path.Combine(root, "stubs", "StubServer", "bin", "Debug", "net10.0", "StubServer.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" \"{Pages}\" \"{data}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
            var listening = new ManualResetEventSlim();
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                if (e.Data.StartsWith("listening")) listening.Set();
                if (e.Data.StartsWith("page ")) lock (Requested) Requested.Add(e.Data.Substring(5));
            };
            process.BeginOutputReadLine();
            Assert.True(listening.Wait(30000), "the stand-in server did not start");
            return process;
        }

        /// <summary>Makes the page the journal-site stand-in serves for url; null removes it.</summary>
        public static void Page(string url, string html)
        {
            var uri = new Uri(url.Trim());
            string rel = Uri.UnescapeDataString(uri.PathAndQuery.TrimStart('/'));
            if (rel == "" || rel.EndsWith("/")) rel += "index.html";
            string path = Path.Combine(Pages, uri.Host, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (html == null) File.Delete(path);
            else File.WriteAllText(path, html);
        }

        /// <summary>The records the cataloguing-service stand-in has stored.</summary>
        public static List<JObject> Records()
        {
            string path = Path.Combine(Data, "records.jsonl");
            return File.Exists(path) ? File.ReadAllLines(path).Select(JObject.Parse).ToList() : new List<JObject>();
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    /// <summary>Runs a rule's GetDetailData with its four events subscribed and keeps what they carry.</summary>
    internal class RuleRun
    {
        public readonly List<DataYuan> Records = new List<DataYuan>();
        public readonly List<InsertErr> Errors = new List<InsertErr>();
        public readonly List<ShowProces> Progress = new List<ShowProces>();
        public int Completed;

        public RuleRun(WebHtml rule)
        {
            rule.InsertSuccEvent += (s, e) => Records.Add(((InsertSucc)e).yuan);
            rule.InsertErrorEvent += (s, e) => Errors.Add((InsertErr)e);
            rule.ShowProcessEvent += (s, e) => Progress.Add(e as ShowProces);
            rule.CompleteEvent += (s, e) => Completed++;
            rule.GetDetailData();
        }
    }

    /// <summary>Form1 on a UI thread of its own, started the way Program.Main starts it.</summary>
    public class FormHost : IDisposable
    {
        public readonly Form1 Form;
        private readonly Thread ui;

        public FormHost()
        {
            var loaded = new ManualResetEventSlim();
            Form1 form = null;
            ui = new Thread(() =>
            {
                form = new Form1();
                form.Load += (s, e) => loaded.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(loaded.Wait(30000), "Form1 did not load");
            Form = form;
        }

        public T Field<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Form);
        }

        public object Call(string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Form, args);
        }

        public T OnUi<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        /// <summary>Closes the message boxes the program shows and returns their count.</summary>
        public static int CloseMessageBoxes()
        {
            var boxes = Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList();
            boxes.ForEach(b => b.Invoke(new Action(() => b.DialogResult = DialogResult.OK)));
            return boxes.Count;
        }

        public void Dispose()
        {
            Form.Invoke(new Action(Form.Close));
            ui.Join(10000);
        }
    }
}
