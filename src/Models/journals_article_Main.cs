/*
 * The flat article record that ToJournals_article_main builds from a DataYuan, with camelCase
 * property names. Numbered author and organisation slots are merged into single "; "-joined
 * strings, and gui comes from a GET request to a configured URL. batchNo, publisherId, reference
 * and seriesId are not set by that conversion.
 */
namespace WindowsFormsApp1.Models
{
    public class journals_article_main
    {
        /// <summary>
        /// Holds at most three names, joined with "; ". It is null when no author slot held text.
        /// </summary>
        public string authors { get; set; }
        public string batchNo { get; set; }
        public string category { get; set; }
        public string dbName { get; set; }
        public string description { get; set; }
        public string gui { get; set; }
        public string identifier { get; set; }
        public string issue { get; set; }
        public string lang { get; set; }
        public int month { get; set; }
        public string organization { get; set; }
        public string organs { get; set; }
        public string publishTime { get; set; }
        public string publisherId { get; set; }
        public string publisherName { get; set; }
        public string refDomain { get; set; }
        public string refPage { get; set; }
        public string reference { get; set; }
        public string seriesId { get; set; }
        public string seriesName { get; set; }
        public string source { get; set; }
        public string specialNo { get; set; }
        public string subject { get; set; }
        public string title { get; set; }
        public string vol { get; set; }
        public int year { get; set; }
    }
}
