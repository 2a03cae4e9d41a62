/*
 * Contract for reading year and month link lists out of a WebBrowser control, with a save path for
 * each list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsFormsApp1.Models
{
    public  interface IWebWebbrower
    {
        // 获取年度链接的保存路径
        string hrefsYearPath
        {
            get;
        }
        List<string> GetYearHrefs(WebBrowser web);

        // 获取该年度月链接保存路径
        string hrefsMonthPath
        {
            get;
        }
        List<string> GetMonthHrefs(WebBrowser web);
    }
}
