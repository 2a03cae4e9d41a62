/*
 * SqlHelper runs one scalar MySQL query per call on a new connection and turns any error into
 * null; Froms.CheckSourceExist uses it this way. Heater and Alarm form an event pair. BoilWater
 * raises boiled through OnBoiled with a BoilEventArgs, and Alarm.MakeAlert matches
 * BoilEventHandler, so it can be subscribed to that event.
 */
using Ivony.Html;
using Ivony.Html.Parser;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using WindowsFormsApp1.Defines;
using WindowsFormsApp1.Models;


namespace WindowsFormsApp1.Models
{
    /// <summary>
    /// SqlHelper
    /// </summary>
    public class SqlHelper
    {
        #region
        /// <summary>
        /// Each ExecuteScalar call builds its connection from this string. Allow User
        /// Variables=True lets the SQL text use @ user variables as well as bound parameters.
        /// </summary>
        private readonly string conStr = "server=192.168.1.142;database=storm;uid=storm;password=YOUR_PASSWORD;Allow User Variables=True";
        #endregion

        

        #region 执行命令返回
        /// <summary>
        /// 增删改
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public object ExecuteScalar(string sqlStr, CommandType commandType, params MySqlParameter[] pms)
        {
            try
            {

                using (MySqlConnection con = new MySqlConnection( conStr))
                {
                    using (MySqlCommand cmd = new MySqlCommand(sqlStr, con))
                    {
                        cmd.CommandType = commandType;
                        // Parameters are attached only when at least one is passed.
                        if (pms.Length != 0)
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddRange(pms);
                        }
                        con.Open();
                        // Returns the first column of the first row: null when no row comes back,
                        // or DBNull.Value when that cell is SQL NULL.
                        return cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception)
            {
                // Connection, SQL and parameter errors all become null, the same value an empty
                // result gives.
                return null;
            }
        }
        #endregion
    }


    public class Heater
    {
        #region 属性
        public string type = "001";
        private int temperature;
        public string area = "China";
        #endregion

        #region 指定一个事件
        public event BoilEventHandler boiled;
        #endregion


        #region 定义BoilEventArgs
        public class BoilEventArgs : EventArgs
        {
            /// <summary>
            /// Set once, in the constructor, to the temperature at which the event was raised.
            /// </summary>
            public readonly int temperate;
            public BoilEventArgs(int temperature)
            {
                this.temperate = temperature;
            }
        }
        #endregion

        #region 定义委托
        public delegate void BoilEventHandler(object sender, BoilEventArgs e);

        #endregion


        #region 被观察者
        protected virtual void OnBoiled(BoilEventArgs e)
        {
            // With no subscribers the event field is null, and nothing is raised.
            if (boiled != null)
                boiled(this, e);
        }

        public void BoilWater()
        {
            // temperature takes the values 0 through 99. Only 96, 97, 98 and 99 pass the > 95
            // test, so each call raises boiled four times, each time carrying that value.
            for (int i = 0; i < 100; i++)
            {
                temperature = i;
                if (temperature > 95)
                {
                    BoilEventArgs e = new BoilEventArgs(i);
                    OnBoiled(e);
                }
            }

        }
        #endregion

    }
    /// <summary>
    /// 观察者
    /// </summary>
    public class Alarm
    {

        public void MakeAlert(object sender, Heater.BoilEventArgs e)
        {
            
            // A sender that is not a Heater makes this cast throw InvalidCastException.
            Heater heater = (Heater)sender;   //sender就是heater

        }
    }
}
