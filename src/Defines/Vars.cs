/*
 * Static shared data: a month-name lookup and one fixed directory path, used without creating an
 * instance.
 */
using System.Collections.Generic;

namespace WindowsFormsApp1.Defines
{
    public class Vars
    {
        public Vars() { 
        }

        /// <summary>
        /// Lower-case month names, short and full, map to 1–12. "may" is listed once because a
        /// repeated key would throw while the class initializes, and lookups are case-sensitive, so
        /// "Jan" misses.
        /// </summary>
        public static Dictionary<string, int> monthDic = new Dictionary<string, int>() { 
            {"jan",1 },
            {"feb",2 },
            {"mar",3 },
            {"apr",4 },
            {"may",5 },
            {"jun",6 },
            {"jul",7 },
            {"aug",8 },
            {"sep",9 },
            {"oct",10 },
            {"nov",11 },
            {"dec",12 },
            {"january",1 },
            {"february",2 },
            {"march",3 },
            {"april",4 },
            {"june",6 },
            {"july",7 },
            {"august",8 },
            {"september",9 },
            {"october",10 },
            {"november",11 },
            {"december",12 }
        };

        public static string allMd5Path = @"C:\Users\Administrator\Desktop\caiji\MD5";
    }
}
