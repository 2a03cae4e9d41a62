/*
 * Completion event data; the form shows content when it isn't blank.
 */
using System;

namespace WindowsFormsApp1.Models
{
    public class Complete:EventArgs
    {
        public string content { get; set; }
        public string rootUrl { get; set; }
    }
}
