using System;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;

namespace Spus.Tests
{
	// The install tree that test.sh laid out with install.sh, and a few ways to reset it.
	static class TestEnv
	{
		public static string Root { get { return Environment.GetEnvironmentVariable("SPUS_ROOT"); } }
		public static string Install { get { return Environment.GetEnvironmentVariable("SPUS_INSTALL"); } }
		public static string Db { get { return Install + "/css/data/sp.mdb"; } }

		public static string Run(string file, string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo(file, args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}

		// A new, empty sp.mdb, made by the install script.
		public static void FreshDatabase()
		{
			File.Delete(Db);
			Run("bash", "\"" + Root + "/install.sh\" \"" + Install + "\"");
		}

		// Puts a shipped default configuration file back in place of the one in /ufidaspus/css.
		public static string ShippedConfig(string shipped)
		{
			string target = "/ufidaspus/css/" + Path.GetFileName(shipped);
			File.Copy(Root + "/" + shipped, target, true);
			return target;
		}

		public static void Sql(string sql)
		{
			using (SqliteConnection conn = new SqliteConnection("Data Source=" + Db))
			{
				conn.Open();
				SqliteCommand cmd = conn.CreateCommand();
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}
	}
}
