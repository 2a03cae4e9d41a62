/*
 * Groups article data into named parts: database entries, source, series, authors and publishing
 * data, plus title and description. ToStandardFormat fills these from a DataYuan, setting an
 * all-empty part to null, and ToSaveData serialises each part separately.
 */
using System.Collections.Generic;

namespace WindowsFormsApp1.Models
{
    public class StandardFormat
    {
        /// <summary>
        /// This is a list, but ToStandardFormat always puts exactly one entry in it.
        /// </summary>
        public List<db_json> db_Json { get; set; }
        public source_json source_Json { get; set; }
        public series_json series_Json { get; set; }
        public List<author_json> author_Json { get; set; }
        public publish_json publish_Json { get; set; }
        public string title { get; set; }
        public string description { get; set; }
    }
    public class db_json
    {
        public string db_name { get; set; }
        public string category { get; set; }
    }
    public class source_json
    {
        public string organization { get; set; }
        public string ref_page { get; set; }
        public string source { get; set; }
        public string ref_domain { get; set; }
    }
    public class series_json
    {
        public string series_name { get; set; }
        public string special_no { get; set; }
        public string vol { get; set; }
        public string issue { get; set; }
    }
    public class publish_json
    {
        public string publisher { get; set; }
        /// <summary>
        /// year and month are ints and are never null, so IsAllNull never reports a publish_json as
        /// empty.
        /// </summary>
        public int year { get; set; }
        public string publish_time { get; set; }
        public int month { get; set; }
    }
}
