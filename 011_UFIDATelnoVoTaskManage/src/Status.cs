namespace UFIDA.TelnoVo.TaskManage
{
	/// <summary>
	/// 每一个任务的所有的可能状态
	/// </summary>
	public enum Status: short
	{
		/// <summary>
		/// 任务处于备运行的状态
		/// </summary>
		Ready = 1,
		/// <summary>
		/// 任务处于运行中的状态
		/// </summary>
		Running = 2,
		/// <summary>
		/// 任务被禁用了，就是说任务虽然存在，但不被执行
		/// </summary>
		Disabled= 3,
		/// <summary>
		/// 这个任务在执行完了以后被删除
		/// </summary>
		DeleteWhenDone= 4,
		/// <summary>
		/// 任务可以运行，但是只有当机器连接到了Internet的时候
		/// </summary>
		RunIfConnectedToInternet = 5,
		/// <summary>
		/// 任务可以运行，但是只有当机器连接到了本地网络的时候
		/// </summary>
		RunIfConnectedToLocalNet = 6,

        /// <summary>
        /// 任务可以运行，但是只有当机器连接到了css的时候
        /// </summary>
        RunIfConnectedCss = 7
	}
}
