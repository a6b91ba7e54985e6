using System;

namespace UFIDA.TelnoVo.TaskManage
{
	#region 触发条件
	/// <summary>
	/// 任务的触发条件，对应SpusTask.xml中task的trigger节点
	/// </summary>
	public class Trigger
	{
		//触发类型（TriggerTypes）
		public short TriggerType;
		//是否启用
		public bool Enabled;
		//开始执行的小时
		public int StartHour;
		//开始执行的分钟
		public int StartMinute;
		//重复执行的时间间隔，单位为分钟（RunRepeatly）
		public int Interval;
		//每周的哪些天执行，"0"为周日，"1"-"6"为周一至周六（RunWeekly）
		public string WeekDays="";
		//每月的哪一天执行（RunMonthly）
		public int DayOfMonth;
		//只执行一次的日期（RunOnce）
		public DateTime StartDate;
	}
	#endregion
}
