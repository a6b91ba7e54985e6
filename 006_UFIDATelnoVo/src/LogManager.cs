/*
 * Appends lines stamped with the date and time to a single log file under the common program files
 * folder, filtered by level switches. Every public WriteLogFile call first rereads the switches
 * and a length limit from SpusConfig.xml through SetValve, then passes the formatted line to
 * WriteLog. A string alone is logged as INFO, an exception as ERROR, and a site with a message as
 * DEBUG. The switches are static, so a failed read keeps whatever the previous read or the
 * defaults set.
 */
using System;
using System.IO;
using System.Xml;
namespace UFIDA.TelnoVo
{
    public class LogManager
    {

        #region 定义非公共变量
        /// <summary>
        /// Defaults before any config is read: only INFO lines are written, and messages are cut to
        /// 9999 characters.
        /// </summary>
        static private bool infolog = true;
        static private bool errorlog = false;
        static private bool debuglog = false;
        static private int maxlength = 9999;
        #endregion
        public LogManager()
        {

        }
        #region 非公共方法
        /// <summary>
        /// Any exception is swallowed, such as a missing file, node or attribute, or a non-numeric
        /// maxlength. Attributes are read in order, so a failure midway keeps the earlier switches
        /// updated and the later ones unchanged. Only the exact trimmed value "1" turns a switch
        /// on.
        /// </summary>
        static private void SetValve()
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusConfig.xml");
                XmlElement ss = (XmlElement)xdoc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/logvalve");
                if (ss.Attributes.GetNamedItem("infolog").Value.Trim() == "1")
                {
                    infolog = true;
                }
                else
                {
                    infolog = false;
                }
                if (ss.Attributes.GetNamedItem("errorlog").Value.Trim() == "1")
                {
                    errorlog = true;
                }
                else
                {
                    errorlog = false;
                }
                if (ss.Attributes.GetNamedItem("debuglog").Value.Trim() == "1")
                {
                    debuglog = true;
                }
                else
                {
                    debuglog = false;
                }
                maxlength = Convert.ToInt32(ss.Attributes.GetNamedItem("maxlength").Value.Trim());
            }
            catch
            { }
        }
        #endregion
        #region 静态方法
        /// <summary>
        /// BackupHelper logs all its messages through this overload, so its output depends only on
        /// the infolog switch.
        /// </summary>
        static public void WriteLogFile(string megLog)
        {
            SetValve();
            if (infolog)
            {
                WriteLog("|INFO|" + megLog);
            }
        }
        static public void WriteLogFile(Exception ex)
        {
            SetValve();
            if (errorlog)
            {
                WriteLog("|ERROR|Exception:" + ex.Message);
            }
        }

        static public void WriteLogFile(string program, Exception ex)
        {
            SetValve();
            if (errorlog)
            {
                WriteLog("|ERROR|[" + program + "]Exception:" + ex.Message);
            }
        }
        static public void WriteLogFile(string site, string Msg)
        {
            SetValve();
            if (debuglog)
            {
                WriteLog("|DEBUG|[" + site + "]" + Msg);
            }
        }
        /// <summary>
        /// The message is cut before the 19-character "yyyy-MM-dd HH:mm:ss" stamp is added, so a
        /// line holds at most maxlength + 19 characters. A negative maxlength makes Substring
        /// throw, and the line is dropped silently, like any other I/O failure.
        /// </summary>
        static void WriteLog(string megLog)
        {
            try
            {
                if (megLog.Length > maxlength)
                {
                    megLog = megLog.Substring(0, maxlength);
                }
                string fileSpacePath;
                string FileName;

                fileSpacePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusLog";
                if (fileSpacePath == "") return;
                if (!Directory.Exists(fileSpacePath))
                {
                    Directory.CreateDirectory(fileSpacePath);
                }
                FileName = "SpusCscLog.Log";

                fileSpacePath = fileSpacePath + "\\" + FileName;
                string MessageLogAll;
                // The level prefix starts with "|", so lines read as "<stamp>|INFO|text".
                MessageLogAll = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + megLog;
                if (File.Exists(fileSpacePath))
                {
                    StreamWriter sw = File.AppendText(fileSpacePath);
                    sw.WriteLine(MessageLogAll);
                    sw.Close();
                }
                else
                {
                    StreamWriter sw = File.CreateText(fileSpacePath);
                    sw.WriteLine(MessageLogAll);
                    sw.Close();
                }
            }
            catch { }
        }
        #endregion
    }

}
