/*
 * Appends timestamped lines to one log file through a single lazily created instance. The file
 * sits in the configured data folder or, failing that, the application folder. It is emptied at
 * startup when it was last written on another day of the year. After that, it is emptied whenever
 * more than an hour has passed since the last clearing, so it holds only recent entries. The
 * overloads build a prefix from an optional region and a control name, then pass it to
 * Msg(string). Msg(string) marks exception lines with '!' so that GetLog can filter on that
 * character.
 */
using System;
using MibeFen.Config;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace MibeFen.Logging
{
    public sealed class LogWriter
    {
        private const string DEFAULT_FILE_NAME = "log.txt";

        /// <summary>
        /// Static, and read by FullFileName on every call, so a change applies to all later writes.
        /// </summary>
        public static string FileName { get; set; } = DEFAULT_FILE_NAME;

        private static LogWriter m_oInstance = null;
        private static readonly object m_oPadLock = new Object();

        private string dataPath;

        public static LogWriter Instance
        {
            get
            {
                lock (m_oPadLock)
                {
                    if (m_oInstance == null)
                    {
                        m_oInstance = new LogWriter();
                        // The folder is fixed when the instance is created and does not change
                        // afterwards.
                        m_oInstance.dataPath = RegistrySettings.DataPath;
                        if (m_oInstance.dataPath == null)
                            m_oInstance.dataPath = AppDomain.CurrentDomain.BaseDirectory;
                        m_oInstance.FirstReadFile();
                    }
                    return m_oInstance;
                }
            }
        }

        public string FullFileName()
        {
            return Path.Combine(dataPath, FileName);
        }

        /// <summary>
        /// Time of the last clearing. At startup, if the file is kept, this is the file's last
        /// write time instead.
        /// </summary>
        private DateTime clearTime;

        private void FirstReadFile()
        {
            try
            {
                if (File.Exists(FullFileName()))
                {
                    DateTime lastDate = File.GetLastWriteTime(FullFileName());
                    clearTime = lastDate;
                    // Only the day of the year is compared. For example, a file last written on
                    // day 40 is cleared at a start on day 41.
                    if (DateTime.Now.DayOfYear != lastDate.DayOfYear)
                        ClearFile();
                }
                else
                    ClearFile();
            }
            catch (Exception)
            {
            }
        }

        private void ClearFile()
        {
            try
            {
                File.WriteAllText(FullFileName(), string.Empty);
                clearTime = DateTime.Now;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A negative region leaves out the prefix. For example, region 2, control name btnOk and
        /// message x give "Region 2 - btnOk: x".
        /// </summary>
        public void Msg(int region, string controlName, string msg, bool isException = false)
        {
            string s = controlName;
            if (region >= 0)
                s = $"Region {region} - {s}";
            Msg(s + ": " + msg, isException);
        }

        public void ExceptionLog(int region, string controlName, Exception e)
        {
            string s = controlName;
            if (region >= 0)
                s = $"Region {region} - {s}";
            ExceptionLog(s, e);
        }

        /// <summary>
        /// Joins the inner exception's message and replaces line breaks, so each entry stays on one
        /// line for GetLog.
        /// </summary>
        public void ExceptionLog(string controlName, Exception e)
        {
            if (e == null)
                return;
            string msg = e.Message;
            if (e.InnerException != null)
                msg = msg + " " + e.InnerException.Message;
            msg = msg.Replace(Environment.NewLine, " ");
            msg = msg.Replace("\r\n", " ");
            Msg(controlName + ": " + msg, true);
        }

        public void Msg(string msg, bool isException = false)
        {
            // Checked before writing, so the entry that triggers the clearing becomes the first
            // line of the new file.
            if (clearTime.AddHours(1) < DateTime.Now)
                ClearFile();
            try
            {
                // The 23-character timestamp is followed by '!' for exceptions or ':' otherwise,
                // then a space and the text. This puts the marker at index 23, which is where
                // GetLog looks.
                string s = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + string.Format("{1} {2}", DateTime.Now, isException ? "!" : ":", msg);
                using (StreamWriter sw = File.AppendText(FullFileName()))
                    sw.WriteLine(s);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Reads from the last line backwards, so the newest entries come first. A count of zero or
        /// less means no limit. A missing or unreadable file returns whatever lines were collected
        /// before the error, possibly none.
        /// </summary>
        public List<string> GetLog(int count, bool onlyErrors)
        {
            List<string> sList = new List<string>();
            try
            {
                var lines = File.ReadLines(FullFileName());
                int pos = lines.Count() - 1;
                while (pos >= 0)
                {
                    string s = lines.ElementAt(pos); 
                    // The length check ensures index 23 exists before it is read.
                    if (!onlyErrors || (s.Count() > 23 && s[23] == '!'))
                        sList.Add(s);
                    if (count > 0 && sList.Count >= count)
                        break;
                    pos--;
                }
            }
            catch (Exception)
            {
            }
            return sList;
        }
    }

    /// <summary>
    /// The overloads that take a WPF control. Kept out of LogWriter because Mono, which has no WPF,
    /// reads every overload's parameter types when another assembly calls a LogWriter method.
    /// </summary>
    public static class LogWriterControlExtensions
    {
        /// <summary>
        /// Passes the control's Name as the control name; the region rule is the same as in
        /// LogWriter.Msg.
        /// </summary>
        public static void Msg(this LogWriter logWriter, int region, Control control, string msg, bool isException = false)
        {
            logWriter.Msg(region, control.Name, msg, isException);
        }

        public static void ExceptionLog(this LogWriter logWriter, int region, Control control, Exception e)
        {
            logWriter.ExceptionLog(region, control.Name, e);
        }
    }
}
