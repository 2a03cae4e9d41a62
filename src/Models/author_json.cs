/*
 * Holds one author string; the type has no other members or logic.
 */
namespace WindowsFormsApp1.Models
{
    public class author_json
    {
        public string author { get; set; }
    }
}
