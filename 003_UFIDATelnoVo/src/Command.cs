using System.Diagnostics;

namespace UFIDA.TelnoVo
{
	/// <summary>
	/// Runs an external program hidden, writes comfirm as one line to its stdin if it is not null,
	/// then closes its stdin, and returns everything written to stdout; stderr is read and dropped.
	/// </summary>
	class Command
	{

		public static string Execute(string cmd,string arg,string comfirm){
			Process process = new Process();
			process.StartInfo.FileName = cmd;
			process.StartInfo.Arguments = arg;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardInput = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.StartInfo.RedirectStandardError = true;
			process.StartInfo.CreateNoWindow = true;

			process.Start();
			process.BeginErrorReadLine();
			if(comfirm!=null)
				process.StandardInput.WriteLine(comfirm);
			process.StandardInput.Close();

			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			process.Close();
			return output;
		}
	}
}
