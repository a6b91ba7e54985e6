/*
 * Reads and updates scheduled tasks kept in SpusTask.xml under the common program files folder.
 * Every public method loads the file afresh through LoadTasks. ReadTask turns a task element and
 * its trigger child into a Task and works out its next run with NextRunTime. The scan methods keep
 * the enabled tasks of one section, matched either by trigger type or by whether the next run
 * falls in the current minute. CalculateRunTime and SetTriggerState change attributes and save the
 * whole document back.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace UFIDA.TelnoVo.TaskManage
{
	/// <summary>
	/// 任务管理：读写SpusTask.xml中的任务，计算任务的执行时间
	/// </summary>
	public class TaskManager
	{
		private string m_TaskFile;

		public TaskManager()
		{
			m_TaskFile=Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\UFIDASPUS\\css\\SpusTask.xml";
		}

		private XmlDocument LoadTasks()
		{
			XmlDocument doc=new XmlDocument();
			doc.Load(m_TaskFile);
			return doc;
		}

		private static string Attr(XmlElement node,string name)
		{
			// A missing trigger element gives empty strings for all its attributes, so its numbers
			// read as 0 and the trigger reads as disabled.
			return node==null?"":node.GetAttribute(name).Trim();
		}

		private static int ToInt(string value)
		{
			// Empty text reads as 0; any other text that is not a whole number makes int.Parse
			// throw, and ReadTask fails with it.
			return value.Length==0?0:int.Parse(value);
		}

		//由task节点构造任务
		private static Task ReadTask(XmlElement node)
		{
			Task task=new Task();
			if (Attr(node,"taskid")!="")
				task.TaskId=Attr(node,"taskid");
			task.TaskType=(short)ToInt(Attr(node,"tasktype"));
			task.ApplicationToRun=Attr(node,"applicationtorun");
			// Kept untrimmed, unlike the other attributes, matching the raw value that
			// SetTriggerState compares.
			task.Parameters=node.GetAttribute("parameters");
			task.Priority=Attr(node,"priority");

			XmlElement tNode=(XmlElement)node.SelectSingleNode("trigger");
			Trigger trigger=new Trigger();
			trigger.TriggerType=(short)ToInt(Attr(tNode,"type"));
			trigger.Enabled=Attr(tNode,"enabled").ToLower()=="y";
			trigger.StartHour=ToInt(Attr(tNode,"starthour"));
			trigger.StartMinute=ToInt(Attr(tNode,"startminute"));
			trigger.Interval=ToInt(Attr(tNode,"interval"));
			trigger.WeekDays=Attr(tNode,"weekdays");
			trigger.DayOfMonth=ToInt(Attr(tNode,"day"));
			if (Attr(tNode,"startdate")!="")
				trigger.StartDate=DateTime.Parse(Attr(tNode,"startdate"),CultureInfo.InvariantCulture);
			task.TaskTrigger=trigger;
			// Computed from the current time on every read; the nextruntime attribute that
			// CalculateRunTime writes is never read back.
			task.NextRunTime=NextRunTime(trigger,DateTime.Now);
			return task;
		}

		/// <summary>
		/// 触发条件在after（含）之后的第一次执行时间，精确到分钟；不按时间执行的返回DateTime.MaxValue
		/// </summary>
		private static DateTime NextRunTime(Trigger trigger,DateTime after)
		{
			// Drops seconds and below, so a run at the current minute still counts as due and
			// compares equal in ScanTasks.
			after=after.Date.AddHours(after.Hour).AddMinutes(after.Minute);
			TimeSpan time=new TimeSpan(trigger.StartHour,trigger.StartMinute,0);
			switch((TriggerTypes)trigger.TriggerType)
			{
				case TriggerTypes.RunOnce:
					// A one-time trigger whose time has already passed gets no next run.
					if (trigger.StartDate.Date+time>=after)
						return trigger.StartDate.Date+time;
					break;
				case TriggerTypes.RunDaily:
				case TriggerTypes.RunWeekly:
					// Checks today and the next seven days, which covers every weekday. Example:
					// weekly on "1,3" at 08:00, checked on a Wednesday (3) at 09:00. Day 0 is
					// Wednesday at 08:00, which has passed; day 5 is Monday (1) at 08:00 and is
					// returned.
					for(int i=0;i<=7;i++)
					{
						DateTime day=after.Date.AddDays(i)+time;
						// DayOfWeek gives 0 for Sunday through 6 for Saturday, the numbering that
						// WeekDays uses.
						string weekDay=((int)day.DayOfWeek).ToString();
						// Weekdays may be separated by commas, bars or spaces. A weekly trigger
						// with empty WeekDays never matches and ends at MaxValue.
						if (day>=after && ((TriggerTypes)trigger.TriggerType==TriggerTypes.RunDaily
							|| Array.IndexOf(trigger.WeekDays.Split(',','|',' '),weekDay)!=-1))
							return day;
					}
					break;
				case TriggerTypes.RunMonthly:
					// Tries this month and the next twelve, skipping any month shorter than
					// DayOfMonth, so day 31 checked in April moves on to May 31. A day outside 1
					// to 31 never matches.
					for(int i=0;i<=12;i++)
					{
						DateTime month=new DateTime(after.Year,after.Month,1).AddMonths(i);
						if (trigger.DayOfMonth>=1 && trigger.DayOfMonth<=DateTime.DaysInMonth(month.Year,month.Month)
							&& month.AddDays(trigger.DayOfMonth-1)+time>=after)
							return month.AddDays(trigger.DayOfMonth-1)+time;
					}
					break;
			}
			// RunRepeatly, OnSystemStart and any type not handled above end here with no timed
			// run.
			return DateTime.MaxValue;
		}

		//某一节中满足条件的任务
		private ArrayList ScanTasks(string section,TriggerTypes type,bool dueNow)
		{
			ArrayList list=new ArrayList();
			DateTime now=DateTime.Now;
			// Truncated to the minute in the same way as NextRunTime, so equality means the task
			// is due in this very minute. A scan that skips a minute finds no task due for that
			// minute.
			now=now.Date.AddHours(now.Hour).AddMinutes(now.Minute);
			// The section name is inserted into the XPath as given.
			foreach(XmlElement node in LoadTasks().SelectNodes("/spustasklist/"+section+"/task"))
			{
				Task task=ReadTask(node);
				if (!task.TaskTrigger.Enabled)
					continue;
				// With dueNow the type argument is ignored, and any enabled task due this minute
				// is returned. Otherwise only the trigger type is compared.
				if (dueNow ? task.NextRunTime==now : task.TaskTrigger.TriggerType==(short)type)
					list.Add(task);
			}
			return list;
		}

		/// <summary>
		/// 计算每个任务的下次执行时间，并返回循环执行任务的时间间隔（分钟），没有循环执行的任务时为0
		/// </summary>
		public void CalculateRunTime(ref int minutes)
		{
			minutes=0;
			XmlDocument doc=LoadTasks();
			foreach(XmlElement node in doc.SelectNodes("/spustasklist/*/task"))
			{
				Task task=ReadTask(node);
				// Tasks with no timed run get an empty nextruntime; the others are written to the
				// minute.
				node.SetAttribute("nextruntime",task.NextRunTime==DateTime.MaxValue?"":task.NextRunTime.ToString("yyyy-MM-dd HH:mm",CultureInfo.InvariantCulture));
				// The interval comes from the first enabled repeating task whose interval is not
				// 0. Later repeating tasks do not change it.
				if (minutes==0 && task.TaskTrigger.Enabled && task.TaskTrigger.TriggerType==(short)TriggerTypes.RunRepeatly)
					minutes=task.TaskTrigger.Interval;
			}
			doc.Save(m_TaskFile);
		}

		/// <summary>
		/// 现在到了执行时间的任务（每天、每周、每月、一次）
		/// </summary>
		public ArrayList ScanNextRunTimeList(string section)
		{
			// RunOnce is passed only to fill the argument; dueNow makes ScanTasks ignore it.
			return ScanTasks(section,TriggerTypes.RunOnce,true);
		}

		/// <summary>
		/// 开机时执行的任务
		/// </summary>
		public ArrayList ScanTaskListOnSystemStart(string section)
		{
			return ScanTasks(section,TriggerTypes.OnSystemStart,false);
		}

		/// <summary>
		/// 循环执行的任务
		/// </summary>
		public ArrayList ScanTaskLisOnInterval(string section)
		{
			return ScanTasks(section,TriggerTypes.RunRepeatly,false);
		}

		/// <summary>
		/// 设置任务的触发条件并保存
		/// </summary>
		/// <param name="triggerType">"3"每天：a时 b分；"4"每周：a时 b分 c星期；"5"每月：a时 b分 c日；"1"间隔：a分钟</param>
		public void SetTriggerState(string application,string parameters,string triggerType,string enabled,string a,string b,string c)
		{
			XmlDocument doc=LoadTasks();
			XmlElement trigger=null;
			foreach(XmlElement node in doc.SelectNodes("/spustasklist/*/task"))
			{
				// If several tasks match the application and parameters, the trigger of the last
				// one is changed.
				if (node.GetAttribute("applicationtorun")==application && node.GetAttribute("parameters")==parameters)
					trigger=(XmlElement)node.SelectSingleNode("trigger");
			}
			if (trigger==null)
				throw new Exception("没有找到任务："+application+" "+parameters);

			trigger.SetAttribute("type",triggerType);
			trigger.SetAttribute("enabled",enabled);
			// Type "1" sets only the interval. Other types set the hour and minute, plus weekdays
			// for "4" or the day for "5". Attributes not set here keep their old values.
			if (triggerType=="1")
			{
				trigger.SetAttribute("interval",a);
			}
			else
			{
				trigger.SetAttribute("starthour",a);
				trigger.SetAttribute("startminute",b);
				if (triggerType=="4")
					trigger.SetAttribute("weekdays",c);
				else if (triggerType=="5")
					trigger.SetAttribute("day",c);
			}
			doc.Save(m_TaskFile);
		}
	}
}
