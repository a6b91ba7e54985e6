/*
 * Builds a DataSet that holds one table, ClientInfo, with four string columns. The constructor
 * calls BuildDataTable, so each instance starts with this schema already in place and can take
 * rows at once.
 */
using System.Data;

using System.Data.SqlClient;



namespace UFIDA.TelnoVo.TelnoVoDbAccess

{
	/// <summary>

	/// 同步数据访问工具

	/// 提供用户的同步数据访问操作（many-sided follow the one-side.）

	/// 继承自System.Data.DataSet

	/// </summary>

	public class ClientInfoData:System.Data.DataSet

	{

		#region 表及字段名



		private const string SPUS_CLIENTINFO_TABLE = "ClientInfo";



		private const string client="client";

		private const string spname="spname";

		private const string setuptime="setuptime";
		private const string clienttype="clienttype";

		#endregion



		#region 构造函数

		/// <summary>

		/// 构建数据集合、用户基本数据表

		/// </summary>
		public ClientInfoData() 

		{

			BuildDataTable();

		}
		#endregion

		

		#region 创建使用的表结构

		private void BuildDataTable()

		{

			//

			//<ClientInfo>表对象

			//

			DataTable tabClientInfo = new DataTable(SPUS_CLIENTINFO_TABLE);



			DataColumnCollection columns = tabClientInfo.Columns;



			DataColumn colClient = columns.Add(client, typeof(string));

			// The DataSet rejects any row whose client value is null or DBNull, so client is the
			// only required column.
			colClient.AllowDBNull = false;

			columns.Add(spname, typeof(string));

			columns.Add(setuptime, typeof(string));

			columns.Add(clienttype, typeof(string));



			// Adding the table under the name ClientInfo lets callers reach it as
			// Tables["ClientInfo"].
			Tables.Add(tabClientInfo);



			//--------------------------end---------------------



		}



		#endregion



	}

}
