/*
 * Event-argument types for reporting an inserted record with its md5, a failed insert with url and
 * reason, and progress counts with a message. A further class holds a posted result that has an
 * object field and a flag.
 */
using Ivony.Html;
using System;

namespace WindowsFormsApp1.Models
{
    class InsertSucc : EventArgs
    {
        public DataYuan yuan { get; set; }
        public string md5 { get; set; }
    }


    public class InsertErr : EventArgs
    {
        public string url { get; set; }
        public DataYuan yuan { get; set; }
        public string reason { get; set; }
    }

    class ShowProces : EventArgs
    {
        public int sum { get; set; }
        public int nowNum { get; set; }
        public int NowSum { get; set; }
        public string msg { get; set; }
    }

    public class journals_aticle_main_postResult
    {
        /// <summary>
        /// The @ prefix lets the keyword object serve as the property name, so a JSON key named
        /// object can map onto it.
        /// </summary>
        public string @object { get; set; }
        public bool flag { get; set; }
    }
}
