/*
 * Appends timestamped, level-tagged lines to one log file in a fixed folder under Common Program
 * Files. The four public overloads only build the prefix, INFO or ERROR with an optional bracketed
 * program name, and pass the text to WriteLog.
 */
using System;
using System.Windows.Forms;
using System.IO;
namespace WebUpdateClient
{
	public class LogManager
{
  		public LogManager ()
		{

		}

		/// <summary>
		/// 输出日志
		/// </summary>
		/// <param name="megLog">日志记录信息</param>
		public static void WriteLogFile(string megLog)
		{
			WriteLog("|INFO|"+ megLog);
		}

		public static void WriteLogFile(string program,string megLog)
		{
			WriteLog("|INFO|["+program+"]"+ megLog);
		}

		public static void WriteLogFile(Exception ex)
		{
			WriteLog("|ERROR|Exception:" + ex.ToString());
		}

		public static void WriteLogFile(string program,Exception ex)
		{
			WriteLog("|ERROR|["+ program+"]Exception:" + ex.ToString());
		}
		private static void WriteLog(string megLog)
		{
			string sPath = Environment.GetFolderPath( Environment.SpecialFolder.CommonProgramFiles )+ "\\UFIDASPUS\\css\\SpusLog";
            if(sPath=="")return;
			// The folder check runs on every write, so the first log call also creates the folder.
			if (!Directory.Exists(sPath))
			{
				Directory.CreateDirectory(sPath);
			}

			string strFileName = "TelnoVoLog.Log";

			sPath = sPath + "\\" + strFileName ;

			// The timestamp is joined directly to the prefix with no separator, giving lines
			// shaped like "yyyy-MM-dd HH:mm:ss|INFO|message".
			string str_MegLog = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + megLog;
			if (File.Exists(sPath))
			{
				StreamWriter sw = File.AppendText(sPath);
				sw.WriteLine(str_MegLog);
				sw.Close();				
			}
			else
			{
				StreamWriter sw = File.CreateText(sPath);
				sw.WriteLine(str_MegLog);
				sw.Close();								
			}
		}
}
}
