/*
 * Builds a fresh StartForm for every test after putting both shipped config files in place and
 * starting Ui's message box watcher, then calls the form's private menu, load and timer handlers
 * by name through Ui. Each test then checks what those handlers leave behind: timers, menu items,
 * recorded dialogs, spawned processes and files. Ui.Wait pumps the message loop, so callbacks
 * posted with BeginInvoke and timer ticks can run while a test polls. xUnit makes a new instance
 * for each test, so the constructor and Dispose bracket every test.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using UFIDA.TelnoVo;
using UFIDA.TelnoVo.TaskManage;
using Xunit;

namespace Spus.Tests
{
	// TelnoVo.exe's tray menu, through StartForm's own handlers, under Xvfb.
	public class TrayTests : IDisposable
	{
		/// <summary>
		/// Created in the constructor and disposed in Dispose, so no test sees another test's form.
		/// </summary>
		StartForm tray;

		public TrayTests()
		{
			// Both files are set up again before each test, because the startup test below
			// rewrites both of them.
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			TestEnv.ShippedConfig("011_UFIDATelnoVoTaskManage/SpusTask.xml");
			// The watcher is started before the form exists, so a box raised from here on, even by
			// the constructor, is answered instead of blocking; the call also clears the texts
			// recorded by an earlier test.
			Ui.AnswerMessageBoxes(DialogResult.OK);
			tray = new StartForm();
		}

		public void Dispose()
		{
			tray.Dispose();
			// pkill -f matches the whole command line, so processes run under mono are found by
			// their .exe name; this stops a messager or updater started by one test from reaching
			// the next.
			TestEnv.Run("pkill", "-f TelnoVoMessager.exe");
			TestEnv.Run("pkill", "-f WebUpdateClient.exe");
		}

		static bool Shown(string text)
		{
			// Shown is also cleared and filled under this lock, by AnswerMessageBoxes and by the
			// callbacks the watcher posts.
			lock (Ui.Shown)
				return Ui.Shown.Contains(text);
		}

		[Fact]
		public void StopAndStartSwitchTimersAndMenu()
		{
			// Gives the messager trigger a known period of "30", which the start handler must turn
			// into the interval checked below.
			new TaskManager().SetTriggerState("TelnoVoMessager.exe", "1", "1", "y", "30", "", "");
			Ui.Click(tray, "menuStop_Click");
			Assert.False(Ui.Get<Timer>(tray, "timer").Enabled);
			Assert.False(StartForm.timerInterval.Enabled);
			Assert.True(Ui.Get<MenuItem>(tray, "menuStart").Enabled);
			Assert.False(Ui.Get<MenuItem>(tray, "menuStop").Enabled);
			Assert.False(Ui.Get<MenuItem>(tray, "menuUpdate").Enabled);
			// The box is answered asynchronously, so the loop is pumped for up to 10 seconds until
			// its text is recorded.
			Assert.True(Ui.Wait(() => Shown("星海U8自动更新服务已经停止！"), 10));

			Ui.Click(tray, "menuStart_Click");
			Assert.True(Ui.Get<Timer>(tray, "timer").Enabled);
			Assert.True(StartForm.timerInterval.Enabled);
			// 30 from the trigger, times 60000 ms: 1,800,000 ms.
			Assert.Equal(30 * 60000, StartForm.timerInterval.Interval);
			Assert.False(Ui.Get<MenuItem>(tray, "menuStart").Enabled);
			Assert.True(Ui.Get<MenuItem>(tray, "menuStop").Enabled);
			Assert.True(Ui.Wait(() => Shown("自动更新服务端服务已经启动！"), 10));
		}

		[Fact]
		public void UpdateNowStartsTheMessager()
		{
			string log = "/ufidaspus/css/SpusLog/SpusCscLog.Log";
			// Counts the request markers in the log: Split returns one more piece than there are
			// markers, so a log with 2 requests gives 3 and a missing log gives 0; only the
			// increase over before matters.
			Func<int> searches = () => File.Exists(log) ? File.ReadAllText(log).Split(new[] { "远程请求的XML:" }, StringSplitOptions.None).Length : 0;
			int before = searches();
			Ui.Click(tray, "menuUpdate_Click");
			// pgrep -af prints full command lines, so this also checks that the messager was
			// started with the argument 1.
			Assert.True(Ui.Wait(() => TestEnv.Run("pgrep", "-af TelnoVoMessager.exe").Contains("TelnoVoMessager.exe 1"), 10));
			// the messager runs its search against the patch server
			Assert.True(Ui.Wait(() => searches() > before, 30));
		}

		[Fact]
		public void StartupTickStoresServerListAndRunsOnStartTasks()
		{
			XmlDocument config = new XmlDocument();
			config.Load("/ufidaspus/css/SpusConfig.xml");
			((XmlElement)config.SelectSingleNode("//othersetting/usslist")).SetAttribute("value", "");
			config.Save("/ufidaspus/css/SpusConfig.xml");
			string marker = Path.Combine(Path.GetTempPath(), "spus-onstart-" + Guid.NewGuid());
			XmlDocument tasks = new XmlDocument();
			tasks.Load("/ufidaspus/css/SpusTask.xml");
			XmlElement task = (XmlElement)tasks.SelectSingleNode("/spustasklist/css/task[@name='CheckUpdate']");
			// Swapping the task's program for touch on a unique temp path turns the task's run
			// into a file that appears.
			task.SetAttribute("applicationtorun", "/usr/bin/touch");
			task.SetAttribute("parameters", marker);
			((XmlElement)task.SelectSingleNode("trigger")).SetAttribute("type", "6");
			tasks.Save("/ufidaspus/css/SpusTask.xml");

			Ui.Click(tray, "timer1_Tick");
			Assert.True(Ui.Wait(() => File.Exists(marker), 10));
			// read without keeping the tray's thread from saving the file meanwhile
			Func<string> saved = () => { using (StreamReader r = new StreamReader(new FileStream("/ufidaspus/css/SpusConfig.xml", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return r.ReadToEnd(); };
			// The marker can appear before the config is saved, so the save is awaited separately,
			// for up to 30 seconds.
			Assert.True(Ui.Wait(() => saved().Contains("<usslist value=\"LocalUss\""), 30));
			Assert.True(Ui.Get<Timer>(tray, "timer").Enabled);
			File.Delete(marker);
		}

		[Fact]
		public void UpgradeToolsWritesUpdateConfigAndStartsUpdater()
		{
			File.Copy(TestEnv.Root + "/012_WebUpdateClient/UpdateConfig.xml", TestEnv.Install + "/UpdateConfig.xml", true);
			// Sets the request type to CSC and the URL to a wrong path, so the asserts below pass
			// only if the handler rewrites both values.
			string text = File.ReadAllText(TestEnv.Install + "/UpdateConfig.xml").Replace(">CSS<", ">CSC<").Replace("8091/spusinfocenter/Update.asmx", "1/old");
			File.WriteAllText(TestEnv.Install + "/UpdateConfig.xml", text);

			Ui.Click(tray, "menuUpdateCss_Click");
			XmlDocument config = new XmlDocument();
			config.Load(TestEnv.Install + "/UpdateConfig.xml");
			Assert.Equal("CSS", config.SelectSingleNode("/configuration/requesttype").InnerText);
			Assert.Equal("http://127.0.0.1:8091/spusinfocenter/Update.asmx", config.SelectSingleNode("/configuration/requesturl").InnerText);
			// The updater must also be started with the argument menu.
			Assert.True(Ui.Wait(() => TestEnv.Run("pgrep", "-af WebUpdateClient.exe").Contains("WebUpdateClient.exe menu"), 10));
			// its window opens
			Assert.NotEqual("", TestEnv.Run("timeout", "30 xdotool search --sync --name \"lorvifen U8 SPUS\"").Trim());
		}

		// At start the tray opens its database and backup folders to the web server's accounts with
		// cacls, keeping the folders' other rights.
		[Fact]
		public void StartGivesTheWebServerChangeRightsOnly()
		{
			// Three cacls calls are expected while the load handler runs, one naming sp.mdb; /E
			// edits the folder's existing access list instead of replacing it, and :C grants
			// change rights only.
			string[] calls = TestEnv.CommandCalls("cacls", () => Ui.Click(tray, "StartForm_Load"));
			Assert.Equal(3, calls.Length);
			Assert.Contains(calls, c => c.Contains("sp.mdb"));
			Assert.All(calls, c => Assert.EndsWith(" /E /G IIS_IUSRS:C", c));
		}

		// The tray's commands: a child that fills its error stream and reads its input to the end
		// still gives its output back.
		[Fact]
		public void CommandDrainsErrorsAndEndsInput()
		{
			Type command = typeof(StartForm).Assembly.GetType("UFIDA.TelnoVo.Command");
			string output = null;
			// The child writes 200,000 bytes to stderr, then copies its stdin with cat, which ends
			// only once stdin is closed. With input "y" the expected output is "y\ndone\n", so the
			// newline after y must come from how Execute writes the input. Execute runs on its own
			// thread, so a hang fails the Join below instead of blocking the test.
			System.Threading.Thread run = new System.Threading.Thread(() => output = (string)Ui.Call(command, "Execute", "bash", "-c \"head -c 200000 /dev/zero >&2; cat; echo done\"", "y"));
			// A background thread does not keep the test host alive if Execute never returns.
			run.IsBackground = true;
			run.Start();
			Assert.True(run.Join(20000), "the command did not end");
			Assert.Equal("y\ndone\n", output);
		}

		[Fact]
		public void AboutOpensAndExitEndsTheLoop()
		{
			Ui.Click(tray, "menuAbout_Click");
			Assert.True(Shown("关于"));

			// Application.Run blocks until the form's loop ends, so the exit handler is fired from
			// a timer that ticks inside that loop after 500 ms; the timer stops itself first so
			// that it fires only once.
			Timer exit = new Timer();
			exit.Interval = 500;
			exit.Tick += (s, e) => { exit.Stop(); Ui.Click(tray, "menuExit_Click"); };
			exit.Start();
			Application.Run(tray);
			// After exit the tray icon must be hidden and the tray's timer stopped.
			Assert.False(Ui.Get<NotifyIcon>(tray, "notifyIcon").Visible);
			Assert.False(Ui.Get<Timer>(tray, "timer").Enabled);
		}
	}
}
