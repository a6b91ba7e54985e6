using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace UFIDA.TelnoVo.TaskManage
{
	#region 任务执行的方式

	/// <summary>
	/// 任务执行的方式
	/// </summary>
	public enum TaskTypes : short
	{
		/// <summary>
		/// Executable file
		/// </summary>
		EXE = 1,

		/// <summary>
		/// Dll file
		/// </summary>
		DotNetDll = 2,
        /// <summary>
        /// DOM file
        /// </summary>
        DOM = 3

	}

	#endregion

	#region 触发类型
	/// <summary>
	/// 触发类型
	/// </summary>
	public enum TriggerTypes:short
	{
		/// <summary>
		/// 在指定的时间间隔重复执行
		/// </summary>
		RunRepeatly  = 1,
		/// <summary>
		/// 在某个时间点只执行一次
		/// </summary>
		RunOnce = 2,
		/// <summary>
		/// 每天在指定的时间执行指定的次数
		/// </summary>
		RunDaily  = 3,
		/// <summary>
		/// 每个星期的哪些天执行
		/// </summary>
		RunWeekly = 4,
		/// <summary>
		/// 每个月的哪一天执行
		/// </summary>
		RunMonthly  = 5,
		/// <summary>
		/// 在机器启动的时候执行
		/// </summary>
		OnSystemStart = 6,
		/// <summary>
		/// 在有用户访问机器的时候执行
		/// </summary>
		OnLogon  = 7

	}
	#endregion

	#region 月份

	/// <summary>
	/// 月份
	/// </summary>
	[Flags]
	public enum MonthOfTheYear:short
	{
		/// <summary>
		/// Marked [Flags] but numbered 1 to 12, so combined months cannot be told apart: March (3)
		/// equals January | February.
		/// </summary>
		January  = 1,
		February = 2,
		March = 3,
		April = 4,
		May  = 5,
		June  = 6,
		July  = 7,
		August  = 8,
		September  = 9,
		October = 10,
		November  = 11,
		December  = 12

	}
	#endregion	

	#region 周几在执行

	/// <summary>
	/// 周几在执行
	/// </summary>
	[Flags]
	public enum DayOfTheWeek:short
	{
		/// <summary>
		/// Also numbered 1 to 7 rather than powers of two, so OR-ing days gives another single day,
		/// e.g. Monday | Tuesday equals Wednesday.
		/// </summary>
		Monday  = 1,
		Tuesday = 2,
		Wednesday = 3,
		Thursday = 4,
		Friday  = 5,
		Saturday  = 6,
		Sunday  = 7
	}
	#endregion

	#region 第几周

	/// <summary>
	/// 毎月的第几周
	/// </summary>
	public enum WhichWeek:short
	{
		FirstWeek  = 1,
		SecondWeek = 2,
		ThirdWeek = 3,
		FourthWeek = 4,
		LastWeek  = 5

	}
	#endregion

	#region 每一个任务的类型
    /// <summary>
	/// 每一个任务的类型
	/// </summary>
	public class Task
	{
		//任务的惟一Id
		private string m_TaskId;
		//任务执行的方式
		private short m_TaskType;
		//任务的当前状态
		private short m_TaskStatus;
		//是否有多重的触发条件
		private bool m_IsMutiTriggers ;
		//触发类型，单一的触发条件
		private Trigger m_TaskTrigger ;
		//触发类型，集合触发条件
		private Trigger[] m_TaskTriggerList;
		//要执行的程序，可以是一个EXE文件或者Dll文件
		private string m_ApplicationToRun ;
		//要执行的附带的参数，如果是Dll Class，参数用|做分割
		private string m_Parameters;
		//标识哪个模块创建了这个任务
		private string m_CreateApplication;
		//标识是哪个人创建了这个任务
		private string m_CreateUser;
		//执行错误以后，重复执行几次，0表示不重复执行，1表示重复执行一次
		private short m_ErrorRetryCount ;
		//如果执行错误，设定重试的时间间隔，单位为分钟,范围为1-120
		private short m_ErrorRetryInterval;
		//下一次执行的时间
		private DateTime m_NextRunTime   ;
		//优先级
		private string m_Priority;
		//执行的结果
		private string strResult;
		//可执行文件的进程对象
		private Process myProc = null;


		//*************************************************
		public Task()
		{
			try
			{
				// Each new task gets a fresh GUID string; the TaskId setter can replace it, so
				// uniqueness holds only if callers never assign duplicates.
				m_TaskId= System.Guid.NewGuid().ToString() ;
			}
			catch(Exception error)
			{
				throw new Exception("在创建新任务的过程中出现错误："+error.Message);
			}
									
		}

		/// <summary>
		/// 任务的标识，全身只有一个值
		/// </summary>
		public string TaskId  { 
			get { return m_TaskId ;} 
			set { m_TaskId = value;} 
		}

		/// <summary>
		/// 任务执行的方式（EXE文件方式/DotNetDll方式/DOM方式）
		/// </summary>
		public short  TaskType  { 
			get { return m_TaskType ;} 
			set { m_TaskType = value;} 
		}
	
		/// <summary>
		/// 任务状态
		/// </summary>
		public short  TaskStatus  { 
			get { return m_TaskStatus ;} 
			set { m_TaskStatus = value;} 
		}

		/// <summary>
		/// 是否有多重触发条件
		/// </summary>
		public bool IsMutiTriggers  { 
			get { return m_IsMutiTriggers ;} 
			set { m_IsMutiTriggers = value;} 
		}

		/// <summary>
		/// 多重触发条件集合
		/// </summary>
		public Trigger[]  TaskTriggerList  { 
			get { return m_TaskTriggerList ;} 
			set { m_TaskTriggerList = value;} 
		}

		/// <summary>
		/// 触发条件
		/// </summary>
		public Trigger  TaskTrigger  { 
			get { return m_TaskTrigger ;} 
			set { m_TaskTrigger = value;} 
		}

		/// <summary>
		/// 任务要执行的可执行程序
		/// </summary>
		public string  ApplicationToRun  { 
			get { return m_ApplicationToRun ;} 
			set { m_ApplicationToRun = value;} 
		}

		/// <summary>
		/// 执行的附加的参数（如果是DotNet的文件方式，参数之间用|做分割）
		/// </summary>
		public string  Parameters  { 
			get { return m_Parameters ;} 
			set { m_Parameters = value;} 
		}

		/// <summary>
		/// 创建的系统
		/// </summary>
		public string  CreateApplication  { 
			get { return m_CreateApplication ;} 
			set { m_CreateApplication = value;} 
		}

		/// <summary>
		/// 创建的人
		/// </summary>
		public string  CreateUser  { 
			get { return m_CreateUser ;} 
			set { m_CreateUser = value;} 
		}

	
		/// <summary>
		/// 如果执行错误后得重试次数
		/// </summary>
		public short  ErrorRetryCount  { 
			get { return m_ErrorRetryCount ;} 
			set { m_ErrorRetryCount = value;} 
		}

		/// <summary>
		/// 错误重试的时间间隔
		/// </summary>
		public short  ErrorRetryInterval  { 
			get { return m_ErrorRetryInterval ;} 
			set { m_ErrorRetryInterval = value;} 
		}

		/// <summary>
		/// 下次执行的时间
		/// </summary>
		public DateTime  NextRunTime  { 
			get { return m_NextRunTime ;} 
			set { m_NextRunTime = value;} 
		}

		/// <summary>
		/// 优先级（CLASS1-5/NORALL/DEBUG）
		/// </summary>
		public string  Priority  { 
			get { return m_Priority ;} 
			set { m_Priority = value;} 
		}

		//*************************************************
		/// <summary>
		/// 获取after之后下一次执行的时间，目前总是返回当前时间
		/// </summary>
		/// <param name="after"></param>
		/// <returns></returns>
		public DateTime NextRunTimeAfter(DateTime after)
		{
			return DateTime.Now;
		}

		/// <summary>
		/// 执行
		/// </summary>
		public string Run()
		{
            try
			{
					strResult="";
					// TaskType is stored as a short, so any value outside 1 to 3 falls to default
					// and throws.
					switch( (TaskTypes)m_TaskType)
					{
						case TaskTypes.EXE:
							RunExe() ;
							break;
						case TaskTypes.DotNetDll:
							RunDotNetDll() ;
							break;
						case TaskTypes.DOM:
							RunDom() ;
							break;
						default :
							throw new Exception("没有这种人物类型！") ;
					}
				// RunExe and RunDotNetDll fill the result; the DOM path returns an empty string.
				return strResult;
			}
			catch(Exception e)
			{
				// Only the message is carried over, so the inner exception and its stack trace are
				// lost here.
				throw new Exception("执行任务过程中出现异常->"+e.Message)  ;
			}
		}

		/// <summary>
		/// 执行一个应用程序
		/// </summary>
		private void RunExe()
		{
			try
			{
				myProc = new Process();
					
				ProcessStartInfo TempStartInfo ;

				// An empty or null parameter string starts the program with no arguments.
				if(m_Parameters==null || m_Parameters=="")
				{
					TempStartInfo= new ProcessStartInfo(m_ApplicationToRun);
				}
				else
				{
					TempStartInfo= new ProcessStartInfo(m_ApplicationToRun,m_Parameters);
				}

				// With UseShellExecute false, ApplicationToRun must name an executable file;
				// documents or URLs cannot be opened by association.
				TempStartInfo.UseShellExecute = false ;
				TempStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				myProc.EnableRaisingEvents = true;
				myProc.StartInfo = TempStartInfo ;				
				
				// Success means only that the process started; the method does not wait for it,
				// and its exit code is never checked.
				if(myProc.Start()==true)
				{
					strResult="任务已经成功启动："+m_ApplicationToRun+" "+m_Parameters;
				}
				else
				{
					throw new Exception("执行应用程序"+m_ApplicationToRun+"时出现错误！");
				}
			}
			catch(Exception e)
			{
				throw new Exception(e.Message);
			}
		}

		/// <summary>
		/// 执行一个Class 的Method
		/// </summary>
		private void RunDotNetDll()
		{
			try
			{
				// The assembly path is resolved against the folder of the entry assembly, so
				// ApplicationToRun is a file name relative to the host program.
				Assembly assembly = Assembly.LoadFrom(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + m_ApplicationToRun);

				string allParam = this.m_Parameters;
				// Parameters must be "ClassFullName|MethodName", e.g. "Ns.Job|Run"; fewer than two
				// parts makes param[1] throw, and a null Parameters throws on Split.
				string[] param = allParam.Split('|');
				object newObject ;
				// CreateInstance returns null when the type is not found, which then fails on
				// GetType with a null reference.
				newObject = assembly.CreateInstance(param[0]);
				// The method is called with no arguments, and its result must be a string or null,
				// otherwise the cast throws.
				strResult = (String)newObject.GetType().InvokeMember (param[1],BindingFlags.InvokeMethod,null,newObject,null);
			
			}
			catch(Exception e)
			{
				throw new Exception("在执行"+m_Parameters+"的过程中遇到错误->"+e.Message);
			}
		}
        private void RunDom()
        { 
    
        }


		/// <summary>
		/// 关闭任务，释放所占用的资源
		/// </summary>
		public void Close()
		{
			if(myProc!=null)
			{
				myProc.Close();
			}
		}
	}
	#endregion
}
