using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using Mono.Data.Sqlite;

namespace Spus.Tests
{
	// The install tree that test.sh laid out with install.sh, and a few ways to reset it.
	static class TestEnv
	{
		// The programs run with the program folder as their working folder (README.md).
		static TestEnv()
		{
			Environment.CurrentDirectory = Install + "/css";
		}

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

		// Runs the action with a command of this name ahead of the stand-ins on PATH; returns the
		// arguments of each call the action made to it, a line a call.
		public static string[] CommandCalls(string name, Action action)
		{
			string dir = Path.Combine(Path.GetTempPath(), "spus-command-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			File.WriteAllText(dir + "/" + name, "#!/bin/sh\nprintf '%s\\n' \"$*\" >> \"$0.log\"\nread -r _ || true\n");
			Run("chmod", "+x \"" + dir + "/" + name + "\"");
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try
			{
				action();
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
			string log = dir + "/" + name + ".log";
			string[] calls = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
			Directory.Delete(dir, true);
			return calls;
		}

		// A new, empty sp.mdb, made by the install script; earlier restores' copies (sp.mdb.<time>.bak) go,
		// so that a restore within the same second as one in another test finds no copy of its name.
		public static void FreshDatabase()
		{
			File.Delete(Db);
			foreach (string copy in Directory.GetFiles(Path.GetDirectoryName(Db), "sp.mdb.*.bak"))
				File.Delete(copy);
			Run("bash", "\"" + Root + "/install.sh\" \"" + Install + "\"");
		}

		// Puts a shipped default configuration file back in place of the one in /ufidaspus/css.
		public static string ShippedConfig(string shipped)
		{
			string target = "/ufidaspus/css/" + Path.GetFileName(shipped);
			File.Copy(Root + "/" + shipped, target, true);
			return target;
		}

		public const string LocalUrl = "http://127.0.0.1:8090/spusinfocenter/";
		public const string UssUrl = "http://127.0.0.1:8091/spusinfocenter/";

		// A SOAP 1.1 call; returns the text of the method's result element, or the fault's text.
		public static string Soap(string url, string ns, string method, params string[] nameValues)
		{
			XmlNode response = SoapResponse(url, ns, method, nameValues);
			return response.LocalName == "Fault" ? response.InnerText : response.FirstChild == null ? "" : response.FirstChild.InnerXml;
		}

		// A SOAP 1.1 call; returns the response element (or the fault).
		public static XmlNode SoapResponse(string url, string ns, string method, params string[] nameValues)
		{
			StringBuilder body = new StringBuilder();
			for (int i = 0; i < nameValues.Length; i += 2)
				body.Append("<" + nameValues[i] + ">" + SecurityElement.Escape(nameValues[i + 1]) + "</" + nameValues[i] + ">");
			string envelope = "<?xml version='1.0' encoding='utf-8'?><soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'>"
				+ "<soap:Body><" + method + " xmlns='" + ns + "'>" + body + "</" + method + "></soap:Body></soap:Envelope>";
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.Method = "POST";
			req.ContentType = "text/xml; charset=utf-8";
			req.Headers.Add("SOAPAction", "\"" + ns.TrimEnd('/') + "/" + method + "\"");
			byte[] data = Encoding.UTF8.GetBytes(envelope);
			using (Stream s = req.GetRequestStream())
				s.Write(data, 0, data.Length);
			string text;
			try
			{
				using (WebResponse resp = req.GetResponse())
				using (StreamReader r = new StreamReader(resp.GetResponseStream()))
					text = r.ReadToEnd();
			}
			catch (WebException e)
			{
				using (StreamReader r = new StreamReader(e.Response.GetResponseStream()))
					text = r.ReadToEnd();
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text);
			return doc.DocumentElement.FirstChild.FirstChild;
		}

		public static string Warehouse { get { return Install + "/css/warehouse"; } }
		public static string BackupFolder { get { return Install + "/css/backup"; } }

		// Empties the patch store and the backup folder.
		public static void EmptyStores()
		{
			foreach (string dir in new[] { Warehouse, BackupFolder })
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
				Directory.CreateDirectory(dir);
			}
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
