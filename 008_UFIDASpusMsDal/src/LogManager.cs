/*
 * Appends timestamped INFO or ERROR lines to a text log. Each public overload adds a level tag and
 * an optional bracketed program name, then passes the text to WriteLog. WriteLog shortens the
 * message, puts the local time in front and appends the line to the configured file, or to a
 * fallback file under the common program files folder when that file does not exist.
 */
namespace UFIDA.SpusMsDal
{
    using System;
    using UFIDA.SpusMsDal;
    using System.IO;

    /// <summary>
    /// LogManager
    /// </summary>
    public class LogManager{
        private string m_LogFile;

        /// <summary>
        /// With this constructor m_LogFile stays null, File.Exists then returns false, and every
        /// write goes to the fallback path.
        /// </summary>
        public LogManager() {
        }
        public LogManager(string logFilePath)
        {
            this.m_LogFile=logFilePath;
        }

        public void WriteLogFile(string megLog) {
            WriteLog("|INFO|" + megLog);
        }

        public void WriteLogFile(string program, string megLog) {
            WriteLog("|INFO|[" + program + "]" + megLog);
        }

	    public void WriteLogFile(System.Exception ex) {
	        WriteLog("|ERROR|Exception:"+ ex.ToString()); 
	    }

        public void WriteLogFile(string program, System.Exception ex) {
	        WriteLog("|ERROR|["+program + "]Exception:" + ex.ToString());
	    }

        private void WriteLog(string megLog) {
	        //WARNNING：Log的长度不能超过200
	        int Len = megLog.Length;
	        // The cap is applied before the 19-character timestamp is added, so a 250-character
	        // message gives a 219-character line.
	        if (Len > 200)
		        megLog = megLog.Substring(0, 200);

            string filepath = this.m_LogFile;
            string stroutput = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +megLog;
            if(!File.Exists(filepath))
            {
                //防止Log文件不存在
                filepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\UFIDASPUS\\css\\SpusLog\\SpusDebug.log";
                System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                using (StreamWriter sr = new StreamWriter(fs))
                {
                    sr.WriteLine(stroutput);
                    sr.Flush();
                }
            }else{
                StreamWriter sr = File.AppendText(filepath);
    	        sr.WriteLine(stroutput);
                sr.Close();
            }
        } // WriteLog
    }
}
