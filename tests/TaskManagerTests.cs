/*
 * Checks TaskManager's scheduling on a fresh copy of SpusTask.xml for each test. SetTriggerState
 * rewrites the trigger of the TelnoVoMessager.exe task, and the scan methods read the file to pick
 * the tasks due now, the interval tasks or the start-up tasks. SameMinute keeps the time-based
 * checks valid when the clock passes a minute boundary during a check. Two tests also run a chosen
 * task and wait for its effect: a log line, or a file it creates.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using UFIDA.TelnoVo.TaskManage;
using Xunit;

namespace Spus.Tests
{
	// TaskManager on a copy of the shipped SpusTask.xml.
	public class TaskManagerTests
	{
		const string Check = "TelnoVoMessager.exe";
		/// <summary>
		/// This is the path of the copied SpusTask.xml, which SetTriggerType and
		/// OnSystemStartTaskRunsItsProgram edit in place.
		/// </summary>
		string file;

		public TaskManagerTests() { file = TestEnv.ShippedConfig("011_UFIDATelnoVoTaskManage/SpusTask.xml"); }

		// Runs the check at a minute boundary-safe moment: again if the minute turned meanwhile.
		static T SameMinute<T>(Func<DateTime, T> f)
		{
			while (true)
			{
				DateTime now = DateTime.Now;
				T result = f(now);
				// If the minute changed while f ran, its result may mix two minutes, so f runs
				// again with a new now. For example, a run started at 10:59:59.9 repeats at 11:00.
				if (DateTime.Now.Minute == now.Minute)
					return result;
			}
		}

		[Fact]
		public void DailyTaskComesDueAtItsTimeAndNotBefore()
		{
			TaskManager m = new TaskManager();
			Assert.Equal(1, SameMinute(now => {
				// Type 3 is daily. Set to this very minute, exactly one task is due.
				m.SetTriggerState(Check, "1", "3", "y", now.Hour.ToString(), now.Minute.ToString(), "");
				return m.ScanNextRunTimeList("css").Count; }));
			Assert.Equal(0, SameMinute(now => {
				// Two minutes ahead is not yet due.
				DateTime later = now.AddMinutes(2);
				m.SetTriggerState(Check, "1", "3", "y", later.Hour.ToString(), later.Minute.ToString(), "");
				return m.ScanNextRunTimeList("css").Count; }));
			// weekly on today's code ("0" is Sunday, as the week page writes it), then on another day
			Assert.Equal(1, SameMinute(now => {
				// Type 4 is weekly, and its last argument is the DayOfWeek number.
				m.SetTriggerState(Check, "1", "4", "y", now.Hour.ToString(), now.Minute.ToString(), ((int)now.DayOfWeek).ToString());
				return m.ScanNextRunTimeList("css").Count; }));
			Assert.Equal(0, SameMinute(now => {
				m.SetTriggerState(Check, "1", "4", "y", now.Hour.ToString(), now.Minute.ToString(), ((int)now.AddDays(1).DayOfWeek).ToString());
				return m.ScanNextRunTimeList("css").Count; }));
			// monthly on today's day, then on another day
			Assert.Equal(Check, SameMinute(now => {
				// Type 5 is monthly, with the day of the month as its argument. The one due task
				// must be this one.
				m.SetTriggerState(Check, "1", "5", "y", now.Hour.ToString(), now.Minute.ToString(), now.Day.ToString());
				ArrayList due = m.ScanNextRunTimeList("css");
				return due.Count == 1 ? ((Task)due[0]).ApplicationToRun : ""; }));
			Assert.Equal(0, SameMinute(now => {
				// now.Day % 28 + 1 is always a different day from 1 to 28: day 5 gives 6, day 28
				// gives 1, and day 31 gives 4.
				m.SetTriggerState(Check, "1", "5", "y", now.Hour.ToString(), now.Minute.ToString(), (now.Day % 28 + 1).ToString());
				return m.ScanNextRunTimeList("css").Count; }));
		}

		[Fact]
		public void IntervalComesBackFromCalculateRunTime()
		{
			TaskManager m = new TaskManager();
			int minutes = -1;
			// The shipped file gives 0, replacing the -1 set before the call.
			m.CalculateRunTime(ref minutes);
			Assert.Equal(0, minutes);
			Assert.Empty(m.ScanTaskLisOnInterval("css"));

			// Type 1 with y enables a repeating trigger, and the fifth argument, 45, is the
			// interval in minutes.
			m.SetTriggerState(Check, "1", "1", "y", "45", "", "");
			m.CalculateRunTime(ref minutes);
			Assert.Equal(45, minutes);
			ArrayList repeating = m.ScanTaskLisOnInterval("css");
			Assert.Equal("1", ((Task)Assert.Single(repeating)).Parameters);

			m.SetTriggerState(Check, "1", "1", "n", "45", "", "");
			m.CalculateRunTime(ref minutes);
			Assert.Equal(0, minutes);
			// A program name that is not in the file makes SetTriggerState throw a plain
			// Exception.
			Assert.Throws<Exception>(() => m.SetTriggerState("Other.exe", "1", "3", "y", "1", "1", ""));
		}

		[Fact]
		public void DotNetDllTaskStartsTheUpdaterCheck()
		{
			// Type 6 makes ExecUpdateClient the only start-up task, so Single picks it.
			SetTriggerType("ExecUpdateClient", "6");
			Task t = (Task)Assert.Single(new TaskManager().ScanTaskListOnSystemStart("css"));
			Assert.Equal((short)TaskTypes.DotNetDll, t.TaskType);
			t.Run();
			// The log line appears some time after Run, so it is polled, and then the test waits
			// for the updater process to end.
			Assert.True(Ui.Wait(() => File.ReadAllText("/ufidaspus/css/SpusLog/TelnoVoLog.Log").Contains("启动升级工具："), 5));
			// the check runs to its end
			Assert.True(Ui.Wait(() => TestEnv.Run("pgrep", "-f WebUpdateClient.exe").Trim() == "", 60));
		}

		void SetTriggerType(string task, string type)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			((XmlElement)doc.SelectSingleNode("/spustasklist/css/task[@name='" + task + "']/trigger")).SetAttribute("type", type);
			doc.Save(file);
		}

		[Fact]
		public void OnSystemStartTaskRunsItsProgram()
		{
			string marker = Path.Combine(Path.GetTempPath(), "spus-task-" + Guid.NewGuid());
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlElement task = (XmlElement)doc.SelectSingleNode("/spustasklist/css/task[@name='CheckUpdate']");
			// Pointing the task at touch, with the marker path as its parameter, lets the test see
			// that the program ran by the file appearing.
			task.SetAttribute("applicationtorun", "/usr/bin/touch");
			task.SetAttribute("parameters", marker);
			((XmlElement)task.SelectSingleNode("trigger")).SetAttribute("type", "6");
			doc.Save(file);

			ArrayList onStart = new TaskManager().ScanTaskListOnSystemStart("css");
			Task t = (Task)Assert.Single(onStart);
			Assert.StartsWith("任务已经成功启动：/usr/bin/touch", t.Run());
			// The file may appear after Run returns, so it is polled for up to 50 × 100 ms = 5 s.
			for (int i = 0; i < 50 && !File.Exists(marker); i++)
				Thread.Sleep(100);
			Assert.True(File.Exists(marker));
			File.Delete(marker);
		}
	}
}
