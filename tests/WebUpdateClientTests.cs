/*
 * Runs the updater executable under mono from the install folder as a separate process, after
 * seeding the server's update tree through ServerFile, then checks which files it copies, which it
 * leaves alone and which processes it starts. Every server file gets the same fixed UTC write
 * time, so a test decides whether a file counts as newer by setting the time of the local copy.
 * Clean empties the AppFiles and ConfigFiles trees and deletes the files the updater may have
 * written, both before and after each test, and Dispose also kills any messager or updater still
 * running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Spus.Tests
{
	// WebUpdateClient.exe as the install lays it out, against the patch server stand-in's Update.asmx,
	// with files placed in its Updates/CSS tree.
	public class WebUpdateClientTests : IDisposable
	{
		static readonly string Updates = TestEnv.Root + "/uss/css/web/Updates/CSS";
		/// <summary>
		/// Stamped on every server file, and expected on each downloaded copy.
		/// </summary>
		static readonly DateTime ServerTime = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public WebUpdateClientTests()
		{
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			File.Copy(TestEnv.Root + "/012_WebUpdateClient/UpdateConfig.xml", TestEnv.Install + "/UpdateConfig.xml", true);
			Clean();
		}

		public void Dispose()
		{
			Clean();
			TestEnv.Run("pkill", "-f TelnoVoMessager.exe");
			TestEnv.Run("pkill", "-f WebUpdateClient.exe");
		}

		static void Clean()
		{
			foreach (string dir in new[] { Updates + "/AppFiles", Updates + "/ConfigFiles" })
			{
				if (Directory.Exists(dir))
					Directory.Delete(dir, true);
				// Recreated empty, so every test starts from an existing tree that holds only the
				// files it places there.
				Directory.CreateDirectory(dir);
			}
			foreach (string f in new[] { TestEnv.Install + "/css/updated-tool.txt", TestEnv.Install + "/css/current-tool.txt", "/ufidaspus/css/updated-config.xml" })
				File.Delete(f);
		}

		static void ServerFile(string path, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Updates + "/" + path));
			File.WriteAllText(Updates + "/" + path, text);
			// Set after the write, because writing the file changes its write time.
			File.SetLastWriteTimeUtc(Updates + "/" + path, ServerTime);
		}

		static Process Updater(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("mono", "WebUpdateClient.exe " + args);
			psi.WorkingDirectory = TestEnv.Install;
			psi.UseShellExecute = false;
			return Process.Start(psi);
		}

		[Fact]
		public void DailyCheckFindsNewerFileAndStartsMessager()
		{
			ServerFile("AppFiles/css/updated-tool.txt", "v2");
			// With no argument the updater runs the daily check, which must exit with 0 and leave
			// the messager running with the argument 10.
			Process check = Updater("");
			Assert.True(check.WaitForExit(60000));
			Assert.Equal(0, check.ExitCode);
			// Gives the started messager a moment to show up in pgrep.
			Thread.Sleep(1000);
			Assert.Contains(TestEnv.Install + "/css/TelnoVoMessager.exe 10", TestEnv.Run("pgrep", "-af TelnoVoMessager.exe"));
		}

		[Fact]
		public void MenuDownloadsNewerFilesAndSkipsItself()
		{
			ServerFile("AppFiles/css/updated-tool.txt", "v2");
			ServerFile("AppFiles/css/current-tool.txt", "server copy");
			ServerFile("AppFiles/WebUpdateClient.exe", "not a program");
			ServerFile("ConfigFiles/css/updated-config.xml", "<config/>");
			File.WriteAllText(TestEnv.Install + "/css/current-tool.txt", "local copy");
			// Given the same time as the server copy, so the assert below expects this file to
			// stay as it is.
			File.SetLastWriteTimeUtc(TestEnv.Install + "/css/current-tool.txt", ServerTime);
			// Size of the installed updater before the run, so the test can check that the
			// server's "not a program" file did not overwrite it.
			long selfSize = new FileInfo(TestEnv.Install + "/WebUpdateClient.exe").Length;

			Process menu = Updater("menu");
			// --sync waits until the window exists; the first line of the output is the first
			// matching window id.
			string window = TestEnv.Run("xdotool", "search --sync --name \"lorvifen U8 SPUS\"").Trim().Split('\n')[0];
			Thread.Sleep(1000);
			// 开始升级
			TestEnv.Run("xdotool", "mousemove --window " + window + " 280 228 click 1");
			// The config file is the last thing awaited; the extra second lets the remaining
			// writes finish before the process is killed.
			Assert.True(Ui.Wait(() => File.Exists("/ufidaspus/css/updated-config.xml"), 60));
			Thread.Sleep(1000);
			menu.Kill();

			Assert.Equal("v2", File.ReadAllText(TestEnv.Install + "/css/updated-tool.txt"));
			// The downloaded copy keeps the server's write time.
			Assert.Equal(ServerTime, File.GetLastWriteTimeUtc(TestEnv.Install + "/css/updated-tool.txt"));
			Assert.Equal("<config/>", File.ReadAllText("/ufidaspus/css/updated-config.xml"));
			Assert.Equal("local copy", File.ReadAllText(TestEnv.Install + "/css/current-tool.txt"));
			Assert.Equal(selfSize, new FileInfo(TestEnv.Install + "/WebUpdateClient.exe").Length);
		}
	}
}
