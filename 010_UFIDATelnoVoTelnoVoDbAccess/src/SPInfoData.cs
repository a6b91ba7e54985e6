/*
 * Defines an in-memory DataSet whose constructor creates one table, SPPublishInfo, describing
 * published patches. Each column name comes from a private constant, and the columns are typed as
 * string, int or DateTime. Only spid rejects nulls, and no key or uniqueness constraint is set.
 */
using System;
using System.Data;

namespace UFIDA.TelnoVo.TelnoVoDbAccess
{
	public class SPInfoData : DataSet
	{
		#region Construction

		#region Define Table SPInfo

		private const string SPUS_SPPublish_TABLE = "SPPublishInfo";
		
		//define attribute names for column SPPublishInfo
		#region
		private const string spid = "spid";					//sp ID
		private const string spname = "spname";				//sp名称
		private const string prdouct = "productLine";		//产品线
		private const string version = "version";			//版本
		private const string modules = "modules";			//影响模块
		private const string lang = "lang";					//语种
		private const string sptype = "sptype";				//补丁种类
		private const string installtype = "installtype";	//安装类型：自动安装、手动安装
		private const string installsite = "installsite";	//安装位置：数据中心、客户端
		private const string ishotfix = "ishotfix";			//HOTFIX	是、否
		private const string iscommon = "iscommon";			//COMMON	是、否
		private const string companyname = "companyname";	//公司名称
		private const string publishsite = "publishsite";	//发布点
		private const string publishtime = "publishtime";	//发布时间
		private const string publishdesc = "publishdesc";	//发布描述
		private const string publishtype = "publishtype";	//发布补丁类型
		private const string problemid = "problemid";		//问题单号
		private const string problemdesc = "problemdesc";	//问题描述
		private const string relysp = "relysp";				//依赖补丁
		#endregion

		#endregion

		#region Constructor

		public SPInfoData()
		{
			// The schema is built here, so a new instance already holds the empty table before any
			// rows are added.
			this.BuildDataTable();
		}

		private void BuildDataTable()
		{
			//SPPublishInfo table
			DataTable table = new DataTable(SPUS_SPPublish_TABLE);
			DataColumnCollection columns = table.Columns;

			DataColumn column;
			//column SPPublishInfo.spid
			column = columns.Add(spid, typeof(string));			
			// Only spid is non-nullable, but it is not a primary key, so rows with duplicate spid
			// values are still accepted.
			column.AllowDBNull = false;			
			columns.Add(spname, typeof(string));
			columns.Add(prdouct, typeof(string));
			columns.Add(version, typeof(string));
			columns.Add(modules, typeof(string));
			columns.Add(lang, typeof(string));
			// sptype, installtype and installsite are stored as integer codes, even though the
			// field comments describe them as named choices.
			columns.Add(sptype, typeof(int));
			columns.Add(installtype, typeof(int));
			columns.Add(installsite, typeof(int));
			columns.Add(ishotfix, typeof(string));
			columns.Add(iscommon, typeof(string));
			columns.Add(companyname, typeof(string));
			columns.Add(publishsite, typeof(string));
			// publishtime is the only DateTime column.
			columns.Add(publishtime, typeof(DateTime));
			columns.Add(publishdesc, typeof(string));
			// publishtype is also stored as an integer.
			columns.Add(publishtype, typeof(int));
			columns.Add(problemid, typeof(string));
			columns.Add(problemdesc, typeof(string));
			columns.Add(relysp, typeof(string));

			//add SPPublishInfo
			Tables.Add(table);
		}
		#endregion

		#endregion
	}
}
