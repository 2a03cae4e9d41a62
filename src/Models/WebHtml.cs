/*
 * Contract for a source with read-only url, rootUrl and showStr, a GetDetailData action, and four
 * events reporting inserts, completion and progress.
 */
using System;

namespace WindowsFormsApp1.Models
{
    public interface WebHtml
    {
        string url
        {
            get;
        }
        string rootUrl
        {
            get;
        }
        string showStr
        {
            get;
        }
        void GetDetailData();

        event EventHandler InsertSuccEvent;  // 注册插入成功事件
        event EventHandler InsertErrorEvent; // 注册插入失败事件
        event EventHandler CompleteEvent;    // 完成事件
        event EventHandler ShowProcessEvent; // 显示进度事件
    }


}
