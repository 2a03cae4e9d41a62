/*
 * A flat record of one article's scraped fields. Almost every field is a string, and year and
 * month are ints. It is the input to ToStandardFormat and to ToJournals_article_main. Authors,
 * organisations and emails each have three numbered slots.
 */
namespace WindowsFormsApp1.Models
{
    public class DataYuan
    {
        public string db_name { get; set; }
        public string catogry { get; set; }
        public string organization { get; set; }
        public string ref_page { get; set; }
        public string source { get; set; }
        public string ref_domain { get; set; }
        public string series_name { get; set; }
        public string special_no { get; set; }
        public string publisher { get; set; }
        /// <summary>
        /// An unset year or month is 0, not null, so IsAllNull always counts these as present.
        /// </summary>
        public int year { get; set; }
        public string publish_time { get; set; }
        public int month { get; set; }
        public string vol { get; set; }
        public string issue { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The slots are independent, so author2 may be filled while author1 is blank. Both
        /// conversions skip null and blank author slots.
        /// </summary>
        public string author1 { get; set; }
        public string author2 { get; set; }
        public string author3 { get; set; }
        public string organ1 { get; set; }
        public string organ2 { get; set; }
        public string organ3 { get; set; }
        public string email1 { get; set; }
        public string email2 { get; set; }
        public string email3 { get; set; }
        public string location { get; set; }
        public string description { get; set; }
        public string subject { get; set; }
        public string identifier { get; set; }
        public string lang { get; set; }

    }
}
