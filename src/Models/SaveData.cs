/*
 * Holds a StandardFormat in its stored form: each field is the JSON text ToSaveData produced, or
 * null where that part was null.
 */
namespace WindowsFormsApp1.Models
{
    public class SaveData
    {
        public string title { get; set; }
        public string description { get; set; }
        public string author_json { get; set; }
        public string db_json { get; set; }
        public string publish_json { get; set; }
        public string series_json { get; set; }
        public string source_json { get; set; }
    }
}
