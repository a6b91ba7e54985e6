/*
 * Reads and writes a local Access database through the Jet OLE DB provider. The database holds
 * published patches (SPPublishInfo), the patches installed on each client (ClientInfo), server
 * entries and key/value settings. It also resolves the install, storage and backup folders from
 * the registry and from an XML config file under Common Program Files. The constructor builds the
 * connection string from the registry install path, so no instance exists unless that key is
 * present. Each database method except IsExistRelySp opens its own connection and returns
 * '|'-joined strings, lists or DataSets. OleDb binds parameters by position, not by name, so
 * commands add parameters in the same order their placeholders appear in the SQL.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

using System.Data;
using System.Data.OleDb;

namespace UFIDA.TelnoVo.TelnoVoDbAccess
{
	/// <summary>
	/// 数据库访问类.
	/// </summary>
	public class SPHandle
	{	
		/// <summary>
		/// Holds only the provider settings here; the constructor appends the Data Source, so the
		/// string is incomplete until construction finishes.
		/// </summary>
		private string ConnStr="Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False";
		
		/// <summary>
		/// Resolves the database file through GetSpDbPath, which reads the install path from the
		/// registry; if the key is missing GetInstallPath throws and construction fails.
		/// </summary>
		public SPHandle()
		{
			
			string spPath=this.GetSpDbPath();

			
			// Example: an install path of C:\X gives a Data Source of C:\X\css\data\sp.mdb.
			ConnStr=ConnStr+";Data Source="+spPath;			
		
		}
		

		/// <summary>	
		/// 获取已发布的补丁列表（不包括补丁仓库中的）
		/// </summary>
		/// <returns></returns>
		public string GetExitSP()
		{
			// Every spname in SPPublishInfo is returned with no filter, joined by '|': rows A, B,
			// C give "A|B|C", and no rows leave an empty string.
			string spList="";//传出的补丁列表

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			// Exceptions from opening or reading go back to the caller; the finally disposes the
			// connection on both paths.
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select spname from SPPublishInfo";
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					string spName=thisReader.GetString(0);
					if (spList.Equals(""))
						spList=spName;
					else
						spList+="|"+spName;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return spList;
		}

		//获得补丁仓库中需要端口检验的补丁
		public string GetNeedVerifySP(out string installSite)
		{
			// installSite is an out list kept parallel to the return value: the n-th '|' item of
			// each comes from the same row, e.g. "P1|P2" with "123|13".
			string spList="";//传出的补丁列表
			installSite="";

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select spname,installsite from SPPublishInfo where installsite=123 or installsite=13 or installsite=12 or installsite=23";
				// Only rows whose numeric installsite equals one of the four listed codes are
				// returned.
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader();
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					string spName=thisReader.GetString(0);
					// Convert.ToString turns the numeric installsite into its decimal text for the
					// out list.
					string insSite=Convert.ToString(thisReader.GetValue(1));
					if (spList.Equals(""))
						spList=spName;
					else
						spList+="|"+spName;
					if (installSite.Equals(""))
						installSite=insSite;
					else
						installSite+="|"+insSite;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return spList;
		}

		/// <summary>
		/// 某个补丁已安装客户端（SP或KB）		
		/// </summary>
		/// <param name="spName"></param>
		/// <param name="flag"> "A"所有的，"SP"只是SP ,"KB"只是KB</param>
		/// <returns></returns>
		public string GetClientWithSp(string spName,string flag)
		{
			string clientList="";//传出的客户端列表

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select client from clientInfo where spname=@spname and clienttype like @flag";
				// OleDb ignores parameter names and binds by order, so @spname must be added
				// before @flag to line up with the SQL.
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				thisCommand.Parameters.AddWithValue("@spname",spName ?? "");
				// The flag is wrapped in % wildcards, making the match a substring test on
				// clienttype: "KB" matches any type containing KB, and an empty flag matches every
				// non-null type. A null spName is sent as "" and so matches only empty spnames.
				thisCommand.Parameters.AddWithValue("@flag","%"+flag+"%");
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					string client=thisReader.GetString(0);
					if (clientList.Equals(""))
						clientList=client;
					else
						clientList+="|"+client;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return clientList;
		}


		/// <summary>
		/// 获取客户端已安装补丁的集合
		/// </summary>
		/// <param name="flag"> "A"所有的，"SP"只是SP ,"KB"只是KB</param>
		/// <returns>已安装客户端</returns>
		public string GetAllClientByType(string flag)
		{
			string clientList="";//传出的客户端列表

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select distinct client from clientInfo where "
					+"clienttype like @flag";
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				// Uses the same substring match as GetClientWithSp but across all patches;
				// DISTINCT lists each client once even when several of its rows match.
				thisCommand.Parameters.AddWithValue("@flag","%"+flag+"%");
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					string spName=thisReader.GetString(0);
					if (clientList.Equals(""))
						clientList=spName;
					else
						clientList+="|"+spName;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return clientList;
		}

		
		/// <summary>
		/// 查询是否有客户端安装了该补丁
		/// </summary>
		/// <param name="spName">补丁名称</param>
		/// <returns></returns>
		public bool IsExistInClientInfo(string spName)
		{
			bool bIsExit=false;

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select client from clientInfo where spname = @spname";
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				thisCommand.Parameters.AddWithValue("@spname",spName ?? "");
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				// Any returned row sets the result to true; zero rows leave it false.
				while(thisReader.Read())
				{
					//读取结果
					bIsExit=true;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return bIsExit;
		}



		/// <summary>
		/// 获取所有客户端
		/// </summary>
		/// <returns></returns>
		public string GetAllClientName()
		{
			
			string clientList="";//传出的客户端列表

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command
				string commandStr="select DISTINCT client from ClientInfo ORDER BY client";
				// DISTINCT with ORDER BY gives each client name once, sorted, before the '|' join.
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					string spName=thisReader.GetString(0);
					if (clientList.Equals(""))
						clientList=spName;
					else
						clientList+="|"+spName;
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return clientList;
		}

		/// <summary>
		/// 获取某个客户端已安装补丁
		/// </summary>
		/// <param name="client">客户端名称</param>
		/// <returns></returns>
		public ClientInfoData GetClientInfo(string client)
		{
			// ClientInfoData must supply a table named ClientInfo with client, spname and
			// setuptime columns; matching rows are appended to it.
			ClientInfoData dataSet=new ClientInfoData();

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//创建SQL Command,排除ufERP补丁，因为ufERP补丁并非由SPUS安装
				string commandStr="select * from ClientInfo where client=@client "
					+"AND spname NOT LIKE 'U8ERP-%'";
				// The exclusion is applied in SQL, so those patches never reach the dataset; a
				// client with no rows yields an empty table.
				OleDbCommand thisCommand = thisConn.CreateCommand();
				thisCommand.CommandText=commandStr;
				thisCommand.Parameters.AddWithValue("@client",client ?? "");
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
				thisCommand.Parameters.Clear();

				while(thisReader.Read())
				{
					//读取结果
					DataRow newRow=dataSet.Tables["ClientInfo"].NewRow();
					// The client column takes the argument as passed, not the stored value, and
					// this overload leaves clienttype unset.
					newRow["client"]=client;
					newRow["spname"]=thisReader["spname"].ToString();
					// setuptime is copied as text; a database NULL becomes an empty string through
					// ToString.
					newRow["setuptime"]=thisReader["setuptime"].ToString();

					dataSet.Tables["ClientInfo"].Rows.Add(newRow);
				}

				
				//关闭连结
				thisReader.Close();
				thisConn.Close();
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return dataSet;
		}

		/// <summary>
		/// 获取指定的客户端信息
		/// </summary>
		/// <param name="clientList">客户端名称列表</param>
		/// <returns></returns>
		public ClientInfoData GetClientInfo(string[] clientList)
		{
			ClientInfoData dataSet=new ClientInfoData();

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				string strClients="";
				foreach(string c in clientList)
				{
					// Each name is quoted with its single quotes doubled: {"a", "o'b"} builds
					// ",'a','o''b'", and a null element becomes ''.
					strClients+=",'"+(c ?? "").Replace("'","''")+"'";
				}

				// An empty array leaves the text empty, so no query runs and an empty dataset is
				// returned; a null array throws in foreach and is rethrown.
				if (strClients.Length>0)
				{
					// Drops the leading comma, so ",'a','o''b'" becomes "'a','o''b'".
					strClients=strClients.Substring(1);

					thisConn.Open();

					//创建SQL Command,排除ufERP补丁，因为ufERP补丁并非由SPUS安装
					string commandStr="select * from ClientInfo where client in("+strClients+") "
						+"AND spname NOT LIKE 'U8ERP-%'";
					OleDbCommand thisCommand = thisConn.CreateCommand();
					thisCommand.CommandText=commandStr;
				
					//执行
					OleDbDataReader thisReader = thisCommand.ExecuteReader(CommandBehavior.CloseConnection);
					thisCommand.Parameters.Clear();

					while(thisReader.Read())
					{
						//读取结果
						DataRow newRow=dataSet.Tables["ClientInfo"].NewRow();
						newRow["client"]=thisReader["client"].ToString();
						newRow["spname"]=thisReader["spname"].ToString();
						newRow["setuptime"]=thisReader["setuptime"].ToString();
						// Unlike the single-client overload, this one copies client and clienttype
						// from each row.
						newRow["clienttype"]=thisReader["clienttype"].ToString();

						dataSet.Tables["ClientInfo"].Rows.Add(newRow);
					}
				
					//关闭连结
					thisReader.Close();
					thisConn.Close();
				}
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (thisConn!=null)
					thisConn.Dispose();
			}
			return dataSet;
		}

		/// <summary>
		/// 获取客户端信息
		/// </summary>
		/// <returns>客户端信息</returns>
		public DataSet GetClientSPInfo()
		{	
			OleDbConnection conn = new OleDbConnection(this.ConnStr);
			
			try
			{
				//打开数据库连接
				conn.Open();
				//创建DataSet
				DataSet resultSet=new DataSet();

				//创建SQL Command
				OleDbCommand thisCommand = conn.CreateCommand();
				// LEFT JOIN keeps installed patches that have no publish row; their spid,
				// publishdesc and publishtime come back NULL. The last condition drops rows
				// holding the fixed marker text along with the excluded prefix.
				thisCommand.CommandText="SELECT A.client,A.spname,A.setuptime,"
					+"B.spid,B.publishdesc,B.publishtime "
					+"FROM clientinfo AS A LEFT JOIN SPPublishInfo AS B ON(A.spname=B.spname) "
					+"WHERE A.spname NOT LIKE 'U8ERP-%' AND A.spname <>'该客户端没有安装补丁！'";
				
				//执行
				OleDbDataReader thisReader = thisCommand.ExecuteReader();

				//准备数据表
				DataTable table=new DataTable();
				table.Columns.Add("client",typeof(string));
				table.Columns.Add("spname",typeof(string));
				// A column added without a type defaults to string, so all six columns hold text.
				table.Columns.Add("setuptime");
				table.Columns.Add("spid",typeof(string));
				table.Columns.Add("publishdesc",typeof(string));
				table.Columns.Add("publishtime",typeof(string));
				
                
				//装入数据
				while(thisReader.Read())
				{
					DataRow newRow=table.NewRow();
					newRow["client"]=thisReader["client"].ToString();
					newRow["spname"]=thisReader["spname"].ToString();
					// ToString on a NULL gives "", so the fields missing from the join end up as
					// empty strings.
					newRow["setuptime"]=thisReader["setuptime"].ToString();
					newRow["spid"]=thisReader["spid"].ToString();
					newRow["publishdesc"]=thisReader["publishdesc"].ToString();
					newRow["publishtime"]=thisReader["publishtime"].ToString();
					table.Rows.Add(newRow);
				}
				//关闭
				thisReader.Close();

				// The table is attached only after all rows load; if reading throws, no DataSet is
				// returned.
				resultSet.Tables.Add(table);
				
				return resultSet;

			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// This reader is not opened with CloseConnection, so the connection is released
				// only here.
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// 根据spname删除补丁信息
		/// 慎用，不允许大批删除
		/// </summary>
		/// <param name="spName"></param>
		public void SPDelete(string spName)
		{
			// Any error is swallowed, so the caller cannot tell a missing patch from a failed
			// delete.
			OleDbConnection conn = null;

			try
			{
				//创建connection
				conn = new OleDbConnection(this.ConnStr);
				
				//补丁是否在库中
				bool bIsInDb=false;
				conn.Open();
				//判断是否已存在
				//创建SQL Command
				OleDbCommand thisCommand = conn.CreateCommand();
				string sqlStr="select count(*) from SPPublishInfo where spname=@spname";
				thisCommand.CommandText= sqlStr;
				// The @spname parameter stays on the command and is reused by the DELETE below,
				// which has the same single placeholder.
				thisCommand.Parameters.AddWithValue("@spname",spName ?? "");
				OleDbDataReader thisReader=thisCommand.ExecuteReader();
				try
				{
					if(thisReader.Read())
					{
						int count=thisReader.GetInt32(0);
						if (count>0)
							bIsInDb=true;
					}
				}
				finally
				{
					thisReader.Close();
				}

				// A count of zero deletes nothing; if several rows share the name, the DELETE
				// removes all of them.
				if(bIsInDb)
				{
					//SQL语句
					sqlStr="delete from SPPublishInfo where spname = @spname";
					//执行 
					thisCommand.CommandText=sqlStr;
                    thisCommand.ExecuteNonQuery();
				}
			}
			catch{}
			finally
			{
				if (conn!=null)
					conn.Close();
			}
		}

		/// <summary>
		/// 存储spInfo中的信息，添加或覆盖原有记录.
		/// </summary>
		/// <param name="spInfo"></param>
		/// <returns></returns>
		public bool  SPSave(string spInfo)
		{
			//解析参数
			//解析xml
			XmlDocument doc=new XmlDocument();
			try
			{
				// Any parse failure becomes a generic parameter error; the root element itself is
				// used as the patch node.
				doc.LoadXml(spInfo);
			}
			catch
			{
				throw new Exception("传入参数不合法！");
			}

			XmlNode spNode=doc.DocumentElement;

			XmlNode spNd=spNode;
			// Each attribute read below must exist on the root: a missing one makes the indexer
			// return null, and reading Value then throws before validation runs.
			string id=spNd.Attributes["spid"].Value;
			string name=spNd.Attributes["spname"].Value;
			string productline=spNd.Attributes["productline"].Value;
			string version=spNd.Attributes["version"].Value;
			string modules=spNd.Attributes["modules"].Value;
			string lang=spNd.Attributes["lang"].Value;
			string sptype=spNd.Attributes["sptype"].Value;
			string installtype=spNd.Attributes["installtype"].Value;
			string installsite=spNd.Attributes["installsite"].Value;
			string ishotfix=spNd.Attributes["ishotfix"].Value;
			string iscommon=spNd.Attributes["iscommon"].Value;
			string companyname=spNd.Attributes["companyname"].Value;
			string publishsite=spNd.Attributes["spurl"].Value;
			// Keeps the text after the last '/': "dir/sub/sp1.zip" gives "sp1.zip". With no '/',
			// LastIndexOf is -1, so the whole value is kept; a trailing '/' gives "" and fails the
			// check below.
			string filename=publishsite.Substring(publishsite.LastIndexOf("/")+1);
			string publishtime=spNd.Attributes["issuetime"].Value;
			string publishdesc=spNd.Attributes["issuedesc"].Value;
			string publishtype=spNd.Attributes["spstate"].Value;
			string problemid=spNd.Attributes["problemid"].Value;
			string problemdesc=spNd.Attributes["problemdesc"].Value;
			string relysp=spNd.Attributes["relysp"].Value;

			// Checks run in this order and stop at the first empty field; lang and relysp may be
			// empty, and the package check tests the derived file name rather than spurl.
			if (id=="")
			{
				throw new Exception("传入参数错误！补丁ID不能为空");
			}
			if (name=="")
			{
				throw new Exception("传入参数错误！补丁名称不能为空");
			}
			if (productline=="")
			{
				throw new Exception("传入参数错误！产品线不能为空");
			}
			if (version=="")
			{
				throw new Exception("传入参数错误！版本不能为空");
			}
			if (modules=="")
			{
				throw new Exception("传入参数错误！涉及模块不能为空");
			}
			if (sptype=="")
			{
				throw new Exception("传入参数错误！补丁类型不能为空");
			}
			if (installtype=="")
			{
				throw new Exception("传入参数错误！安装类型不能为空");
			}
			if (installsite=="")
			{
				throw new Exception("传入参数错误！安装位置不能为空");
			}
			if (ishotfix=="")
			{
				throw new Exception("传入参数错误！是否Hotfix不能为空");
			}
			if (iscommon=="")
			{
				throw new Exception("传入参数错误！是否通版不能为空");
			}
			// companyname is required unless iscommon is exactly "1".
			if (companyname=="" && iscommon!="1")
			{
				throw new Exception("传入参数错误！非通版补丁公司名称不能为空");
			}
			if (filename=="")
			{
				throw new Exception("传入参数错误！补丁包位置不能为空");
			}
			if (publishtime=="")
			{
				throw new Exception("传入参数错误！发布时间不能为空");
			}
			if (publishdesc=="")
			{
				throw new Exception("传入参数错误！发布描述不能为空");
			}
			if (publishtype=="")
			{
				throw new Exception("传入参数错误！发布状态不能为空");
			}
			// problemid and problemdesc are required unless ishotfix is exactly "1".
			if (problemid=="" && ishotfix!="1")
			{
				throw new Exception("传入参数错误！非Hotfix补丁问题号不能为空");
			}
			if (problemdesc=="" && ishotfix!="1")
			{
				throw new Exception("传入参数错误！非Hotfix补丁问题描述不能为空");
			}

			//创建connection
			OleDbConnection thisConn = new OleDbConnection(this.ConnStr);
			try
			{
				thisConn.Open();

				//补丁是否已存在
				bool bIsInDb=false;
				//判断是否已存在
				//创建SQL Command
				OleDbCommand thisCommand = thisConn.CreateCommand();
				string sqlStr="select count(*) from SPPublishInfo where spname=@spname";
				thisCommand.CommandText= sqlStr;
				// Existence is keyed by spname, not spid, so a save with a known name overwrites
				// that row and keeps its old spid.
				thisCommand.Parameters.AddWithValue("@spname",name);
				OleDbDataReader thisReader=thisCommand.ExecuteReader();
				try
				{
					if(thisReader.Read())
					{
						int count=thisReader.GetInt32(0);
						if (count>0)
							bIsInDb=true;
					}
				}
				finally
				{
					thisReader.Close();
				}

				// Clearing is needed because binding is positional; a leftover @spname would shift
				// every value of the next statement by one.
				thisCommand.Parameters.Clear();
				if(bIsInDb)
				{
					//存在相同记录，覆盖
					//SQL语句
					sqlStr="update SPPublishInfo set "
						+"spname = @spname,"
						+"productLine = @productLine,"
						+"version = @version,"
						+"modules = @modules,"
						+"lang = @lang,"
						+"sptype = @sptype,"
						+"installtype = @installtype,"
						+"installsite = @installsite,"
						+"ishotfix = @ishotfix,"
						+"iscommon = @iscommon,"
						+"companyname = @companyname,"
						+"publishsite = @publishsite,"
						+"publishtime = @publishtime,"
						+"publishdesc = @publishdesc,"
						+"publishtype = @publishtype,"
						+"problemid = @problemid,"
						+"problemdesc = @problemdesc,"
						+"relysp = @relysp where spname = @oldspname";
					// Parameters follow the SET list exactly, with @oldspname last for the WHERE
					// clause; reordering these lines would write values into the wrong columns.
					thisCommand.Parameters.AddWithValue("@spname",name);
					thisCommand.Parameters.AddWithValue("@productLine",productline);
					thisCommand.Parameters.AddWithValue("@version",version);
					thisCommand.Parameters.AddWithValue("@modules",modules);
					thisCommand.Parameters.AddWithValue("@lang",lang);
					// Integer-typed parameters receive the attribute strings, which the provider
					// converts when the command executes.
					thisCommand.Parameters.Add("@sptype",OleDbType.Integer).Value=sptype;
					thisCommand.Parameters.Add("@installtype",OleDbType.Integer).Value=installtype;
					thisCommand.Parameters.Add("@installsite",OleDbType.Integer).Value=installsite;
					thisCommand.Parameters.Add("@ishotfix",OleDbType.Integer).Value=ishotfix;
					thisCommand.Parameters.Add("@iscommon",OleDbType.Integer).Value=iscommon;
					thisCommand.Parameters.AddWithValue("@companyname",companyname);
					// publishsite stores only the file name derived from spurl, not the full
					// value.
					thisCommand.Parameters.AddWithValue("@publishsite",filename);
					thisCommand.Parameters.AddWithValue("@publishtime",publishtime);
					thisCommand.Parameters.AddWithValue("@publishdesc",publishdesc);
					thisCommand.Parameters.Add("@publishtype",OleDbType.Integer).Value=publishtype;
					thisCommand.Parameters.AddWithValue("@problemid",problemid);
					thisCommand.Parameters.AddWithValue("@problemdesc",problemdesc);
					thisCommand.Parameters.AddWithValue("@relysp",relysp);
					thisCommand.Parameters.AddWithValue("@oldspname",name);
					//执行 
					thisCommand.CommandText=sqlStr;
                    thisCommand.ExecuteNonQuery();
				}
				else
				{
					//不存在，直接插入
					//SQL语句
					sqlStr="insert into SPPublishInfo(spid,spname,productLine,version,modules,lang,sptype,installtype,installsite,ishotfix,iscommon,companyname,publishsite,publishtime,publishdesc,publishtype,problemid,problemdesc,relysp) values("
						+"@spid, "
						+"@spname, "
						+"@productLine, "
						+"@version, "
						+"@modules, "
						+"@lang, "
						+"@sptype, "
						+"@installtype, "
						+"@installsite, "
						+"@ishotfix, "
						+"@iscommon, "
						+"@companyname, "
						+"@publishsite, "
						+"@publishtime, "
						+"@publishdesc, "
						+"@publishtype, "
						+"@problemid, "
						+"@problemdesc, "
						+"@relysp)";
					// Insert parameters follow the column list order, starting with @spid.
					thisCommand.Parameters.AddWithValue("@spid",id);
					thisCommand.Parameters.AddWithValue("@spname",name);
					thisCommand.Parameters.AddWithValue("@productLine",productline);
					thisCommand.Parameters.AddWithValue("@version",version);
					thisCommand.Parameters.AddWithValue("@modules",modules);
					thisCommand.Parameters.AddWithValue("@lang",lang);
					thisCommand.Parameters.Add("@sptype",OleDbType.Integer).Value=sptype;
					thisCommand.Parameters.Add("@installtype",OleDbType.Integer).Value=installtype;
					thisCommand.Parameters.Add("@installsite",OleDbType.Integer).Value=installsite;
					thisCommand.Parameters.Add("@ishotfix",OleDbType.Integer).Value=ishotfix;
					thisCommand.Parameters.Add("@iscommon",OleDbType.Integer).Value=iscommon;
					thisCommand.Parameters.AddWithValue("@companyname",companyname);
					thisCommand.Parameters.AddWithValue("@publishsite",filename);
					thisCommand.Parameters.AddWithValue("@publishtime",publishtime);
					thisCommand.Parameters.AddWithValue("@publishdesc",publishdesc);
					thisCommand.Parameters.Add("@publishtype",OleDbType.Integer).Value=publishtype;
					thisCommand.Parameters.AddWithValue("@problemid",problemid);
					thisCommand.Parameters.AddWithValue("@problemdesc",problemdesc);
					thisCommand.Parameters.AddWithValue("@relysp",relysp);
					
					//执行 
					thisCommand.CommandText=sqlStr;
                    thisCommand.ExecuteNonQuery();
				}

				//检查是否需要更新CP和KB补丁的publishtype
				if (name.StartsWith("CP-"))
				{
					//若插入的是CP库补丁，则检查KB库补丁是否包含该CP，若包含则更新KB库补丁为废弃
					string[] spData=name.Split('-');
					// Only names with exactly five '-' separated parts are handled. Example:
					// "CP-A-B-C-D" gives the pattern "CP-A-%-%-D", matching names with the same
					// first, second and last segments and any third and fourth.
					if (spData.Length==5)
					{
						string strSpFormat=spData[0]+"-"+spData[1]+"-%-%-"+spData[4];
						// Matching rows published strictly before this patch get publishtype -1.
						// The strict < leaves the row just saved unchanged, since its publishtime
						// equals the bound. '#' characters are removed so the value stays inside
						// one Jet date literal.
						string strUpdateSQL="UPDATE SPPublishInfo SET publishtype=-1 "
							+"WHERE spname LIKE @spformat"
							+" AND publishtime<#"+publishtime.Replace("#","")+"#";
						// The save's parameters are cleared so @spformat is the only positional
						// value for this statement.
						thisCommand.Parameters.Clear();
						thisCommand.Parameters.AddWithValue("@spformat",strSpFormat);
						thisCommand.CommandText=strUpdateSQL;
						thisCommand.ExecuteNonQuery();
					}	
				}
				thisConn.Close();
			}
			catch (Exception e)
			{
				// On failure the connection is closed and the message is wrapped in a new
				// exception; the method has no path that returns false.
				thisConn.Close();
				throw new Exception("操作数据库错误！"+e.Message);
			}
			
			return true;	
		}

		/// <summary>
		/// 补丁是否在库中
		/// </summary>
		/// <param name="spName"></param>
		/// <returns></returns>
		public bool IsInDb(string spName)
		{
			// Any failure, including an unreachable database, returns false, so false does not
			// prove the patch is absent.
			OleDbConnection conn=new OleDbConnection(this.ConnStr);

			try
			{
				bool bIsInDb=false;
				conn.Open();
				//判断是否已存在
				//创建SQL Command
				OleDbCommand thisCommand = conn.CreateCommand();
				string sqlStr="select count(*) from SPPublishInfo where spname=@spname";
				thisCommand.CommandText= sqlStr;
				thisCommand.Parameters.AddWithValue("@spname",spName ?? "");
				OleDbDataReader thisReader=thisCommand.ExecuteReader();
				try
				{
					if(thisReader.Read())
					{
						int count=thisReader.GetInt32(0);
						if (count>0)
							bIsInDb=true;
					}
				}
				finally
				{
					thisReader.Close();
				}
				return bIsInDb;
			}
			catch
			{
				return false;
			}
			finally
			{
				conn.Dispose();
			}
		}

		
		#region 客户端补丁包数据访问
		/// <summary>
		/// 获取补丁服务的安装路径
		/// </summary>
		/// <returns></returns>
		public string GetInstallPath()
		{
			// Reads a value from the install key under HKEY_LOCAL_MACHINE; a missing key throws,
			// which also stops the constructor and every path method that falls back here.
			RegistryKey rKey=Registry.LocalMachine;
			RegistryKey regValue=rKey.OpenSubKey("SOFTWARE\\UFIDA\\Spus\\install");		
			if( regValue != null )
			{
				string path=regValue.GetValue("").ToString();
				regValue.Close();
				return path;
			}
			else
				throw new Exception("服务异常，请重新安装补丁服务服务端！");
		}

		/// <summary>
		/// 获取补丁仓库
		/// </summary>
		/// <returns></returns>
		public string GetSpStoragePath1()
		{
			// Returns the default warehouse folder without reading the config file or checking
			// that the folder exists.
			string path=GetInstallPath();
			
			return path+@"\css\warehouse";
		}

		/// <summary>
		/// 获取补丁仓库的位置，包括从配置文件中读取位置
		/// </summary>
		/// <returns></returns>
		public string GetSpStoragePath()
		{
			try
			{
				string lastPath="";
				XmlDocument doc=new XmlDocument();
				// The config file lives under Common Program Files; if it cannot be loaded or
				// lacks the localpath node, control falls to the catch and the default.
				string cmnDir=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
				doc.Load(cmnDir+@"\ufidaspus\css\SpusConfig.xml");

				XmlNode node=doc.SelectSingleNode(@"/configuration/css/othersetting/localpath");
				lastPath=node.Attributes["value"].Value.Trim();
				// A configured path is used only if it is non-empty after trimming and exists as a
				// directory; otherwise install path plus css\warehouse is returned. The catch also
				// calls GetInstallPath, so a missing registry key still throws.
				if (lastPath!=""&&Directory.Exists(lastPath))
				{
					return lastPath;
				}
				
				//补丁存贮路径不存在，则默认
				lastPath=GetInstallPath();
				return lastPath+@"\css\warehouse";
			}
			catch
			{
				return GetInstallPath()+@"\css\warehouse";
			}
		}

		/// <summary>
		/// 设置补丁存储路径
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool SetSpStoragePath(string path)
		{
			try
			{
				XmlDocument doc=new XmlDocument();
				string cmnDir=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
				doc.Load(cmnDir+@"\ufidaspus\css\SpusConfig.xml");
				// If the localpath node is absent, node is null and the assignment throws, giving
				// false; unlike SetSpBackupPath, no node is created.
				XmlNode node=doc.SelectSingleNode(@"/configuration/css/othersetting/localpath");
				// The path is written as given; GetSpStoragePath later ignores it if the folder
				// does not exist.
				node.Attributes["value"].Value=path;
				doc.Save(cmnDir+@"\ufidaspus\css\SpusConfig.xml");
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 获取补丁数据库的路径
		/// </summary>
		/// <returns></returns>
		public string GetSpDbPath()
		{
			// This is the file the constructor sets as the Jet Data Source.
			string path=GetInstallPath();
			
			return path+@"\css\data\sp.mdb";
		}

		/// <summary>
		/// 获取发布补丁列表
		/// </summary>
		/// <param name="isCP">是否查询CP补丁</param>
		/// <param name="isKB">是否查询KB补丁</param>
		/// <param name="start">查询补丁时间条件起始</param>
		/// <param name="end">查询补丁时间条件终止</param>
        /// <returns>已发布补丁名称列表</returns>
		public ArrayList GetPublishedSpList(bool isCP,bool isKB,string start,string end)
		{
			ArrayList spNameList=new ArrayList();

			OleDbConnection conn=new OleDbConnection(this.ConnStr);

			try
			{
				conn.Open();
				try
				{
					// Only rows with publishtype 11 are listed, so rows SPSave marks -1 drop out
					// of this list.
					string strSql="SELECT spname FROM SPPublishInfo WHERE publishtype=11";
					// Both flags or neither add no name filter, so both list every publishtype-11
					// row; one flag alone restricts the list to the CP- or KB- prefix.
					if (isCP && isKB)
					{
						strSql+="";
					}
					else if (isCP)
					{
						strSql+=" AND spname LIKE 'CP-%'";
					}
					else if (isKB)
					{
						strSql+=" AND spname LIKE 'KB-%'";
					}
					else
					{
						strSql+="";
					}

					// Blank bounds are skipped. Non-blank ones have '#' removed and become
					// inclusive Jet date literals: publishtime >=#start# AND publishtime<=#end#.
					if (start.Trim().Length>0)
					{
						strSql+=" AND publishtime >=#"+start.Replace("#","")+"#";
					}
					
					if (end.Trim().Length>0)
					{
						strSql+=" AND publishtime<=#"+end.Replace("#","")+"#";
					}

					OleDbCommand cmd = conn.CreateCommand();
					cmd.CommandText=strSql;
				
					//执行
					OleDbDataReader thisReader = cmd.ExecuteReader(CommandBehavior.CloseConnection);


					while(thisReader.Read())
					{
						//读取结果
						spNameList.Add(thisReader["spname"].ToString().Trim());
					}

				
					//关闭连结
					thisReader.Close();
				}
				catch
				{
					// Any failure after opening, including a null start or end hitting Trim,
					// returns null rather than an empty list; an Open failure is not caught and
					// propagates.
					spNameList=null;
				}
				finally
				{
					conn.Close();
				}

			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
			return spNameList;
		}

		/// <summary>
		/// 根据指定的条件获取补丁信息
		/// </summary>
		/// <param name="strSpName"></param>
	    /// <returns></returns>
		public DataSet GetSpPublishInfo(string strSpName)
		{
			DataSet dsResult=new DataSet();

			// Open errors propagate, but using still disposes the connection; errors after opening
			// return null.
			using (OleDbConnection conn=new OleDbConnection(this.ConnStr))
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=conn.CreateCommand();
					// The list text becomes one parameter per name, and the returned placeholders
					// are spliced into IN(...); see AddNameListParameters for the accepted format.
					string inList=AddNameListParameters(cmd,strSpName);
					cmd.CommandText="SELECT * FROM SPPublishInfo WHERE spname IN("+inList+")";
					OleDbDataAdapter adapter=new OleDbDataAdapter(cmd);
					adapter.Fill(dsResult);
				}
				catch
				{
					// Any query failure, such as a list that parses to no names and leaves IN()
					// empty, yields null instead of a DataSet.
					dsResult=null;
				}
				finally
				{
					conn.Close();
				}
			}

			return dsResult;
		}

		/// <summary>
		/// Replaces the SPPublishInfo row having the row's spid: checks the dependency chain,
		/// deletes by spid, then inserts. Returns true when the insert adds a row and rethrows any
		/// failure.
		/// </summary>
		public bool InsertSpInfo(DataRow spRow)
		{
			bool bIsInsert=false;

			OleDbConnection conn=new OleDbConnection(this.ConnStr);

			try
			{
				conn.Open();

				try
				{
					// The row must have every column read below, or the DataRow indexer throws.
					// spID keys the delete and relysp drives the dependency check; the insert
					// parameters read the row directly, untrimmed.
					string spID=spRow["spid"].ToString().Trim();
					string spName=spRow["spname"].ToString().Trim();
					
					string productline=spRow["productLine"].ToString().Trim();
					string version=spRow["version"].ToString().Trim();
					string modules=spRow["modules"].ToString().Trim();
					string lang=spRow["lang"].ToString().Trim();
					string sptype=spRow["sptype"].ToString().Trim();
					string installtype=spRow["installtype"].ToString().Trim();
					string installsite=spRow["installsite"].ToString().Trim();
					string ishotfix=spRow["ishotfix"].ToString().Trim();
					string iscommon=spRow["iscommon"].ToString().Trim();
					string companyname=spRow["companyname"].ToString().Trim();
					string filename=spRow["publishsite"].ToString().Trim();
					string publishtime=spRow["publishtime"].ToString().Trim();
					string publishdesc=spRow["publishdesc"].ToString().Trim();
					string publishtype=spRow["publishtype"].ToString().Trim();
					string problemid=spRow["problemid"].ToString().Trim();
					string problemdesc=spRow["problemdesc"].ToString().Trim();
					string relysp=spRow["relysp"].ToString().Trim();

					//验证依赖或间接依赖补丁
					if (relysp.Trim().Length>0)
					{
						// The whole chain must resolve before anything is deleted; a failed check
						// throws and leaves the table unchanged.
						if (!this.IsExistRelySp(relysp.Trim(),conn))
						{
							throw new Exception("验证依赖或间接依赖补丁时发生错误，请确认依赖或间接依赖补丁是否存在！");
						}
					}

					//先清除补丁
					string strSql="DELETE FROM SPPublishInfo WHERE spid=@spid";
					OleDbCommand cmd = conn.CreateCommand();
					cmd.CommandText=strSql;
					cmd.Parameters.AddWithValue("@spid",spID);
					// Deleting by spid first makes the insert a replace; an unknown spid simply
					// deletes nothing.
					int iDelCount=cmd.ExecuteNonQuery();
					cmd.Parameters.Clear();
					//插入补丁
					strSql="INSERT INTO SPPublishInfo(spid,spname,productLine,version,modules,"
						+"lang,sptype,installtype,installsite,ishotfix,iscommon,companyname,publishsite,"
						+"publishtime,publishdesc,publishtype,problemid,problemdesc,relysp) VALUES(@spid,@spname,"
						+"@productLine,@version,@modules,@lang,@sptype,@installtype,"
						+"@installsite,@ishotfix,@iscommon,@companyname,@publishsite,"
						+"@publishtime,@publishdesc,@publishtype,@problemid,@problemdesc,@relysp)";
					//构造参数
					OleDbParameter[] parameters=new OleDbParameter[]
						{
							new OleDbParameter("@spid",OleDbType.VarChar),
							new OleDbParameter("@spname",OleDbType.VarChar),
							new OleDbParameter("@productLine",OleDbType.VarChar),
							new OleDbParameter("@version",OleDbType.VarChar),
							new OleDbParameter("@modules",OleDbType.LongVarChar),
							new OleDbParameter("@lang",OleDbType.LongVarChar),
							new OleDbParameter("@sptype",OleDbType.Integer),
							new OleDbParameter("@installtype",OleDbType.Integer),
							new OleDbParameter("@installsite",OleDbType.Integer),
							new OleDbParameter("@ishotfix",OleDbType.Integer),
							new OleDbParameter("@iscommon",OleDbType.Integer),
							new OleDbParameter("@companyname",OleDbType.VarChar),
							new OleDbParameter("@publishsite",OleDbType.VarChar),
							new OleDbParameter("@publishtime",OleDbType.Date),
							new OleDbParameter("@publishdesc",OleDbType.LongVarChar),
							new OleDbParameter("@publishtype",OleDbType.Integer),
							new OleDbParameter("@problemid",OleDbType.VarChar),
							new OleDbParameter("@problemdesc",OleDbType.LongVarChar),
							new OleDbParameter("@relysp",OleDbType.LongVarChar)
						};
					
					// Array index order matches both the column list and the VALUES placeholders.
					// The declared types (VarChar, LongVarChar, Integer, Date) control how each
					// raw row value is converted, so publishtime must convert to a date.
					parameters[0].Value=spRow["spid"];
					parameters[1].Value=spRow["spname"];
					parameters[2].Value=spRow["productLine"];
					parameters[3].Value=spRow["version"];
					parameters[4].Value=spRow["modules"];
					parameters[5].Value=spRow["lang"];
					parameters[6].Value=spRow["sptype"];
					parameters[7].Value=spRow["installtype"];
					parameters[8].Value=spRow["installsite"];
					parameters[9].Value=spRow["ishotfix"];
					parameters[10].Value=spRow["iscommon"];
					parameters[11].Value=spRow["companyname"];
					parameters[12].Value=spRow["publishsite"];
					parameters[13].Value=spRow["publishtime"];
					parameters[14].Value=spRow["publishdesc"];
					parameters[15].Value=spRow["publishtype"];
					parameters[16].Value=spRow["problemid"];
					parameters[17].Value=spRow["problemdesc"];
					parameters[18].Value=spRow["relysp"];

					cmd.CommandText=strSql;
					foreach(OleDbParameter pm in parameters)
					{
						cmd.Parameters.Add(pm); 
					}
				
					// The result is true when the insert reports at least one affected row.
					int iAddCount=cmd.ExecuteNonQuery();
					if (iAddCount>0)
					{
						bIsInsert=true;
					}
					else
					{
					  bIsInsert=false;
					}
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					conn.Close();
				}

			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}

			return bIsInsert;
		}

		/// <summary>
		/// 根据补丁名从数据库中删除补丁信息
		/// </summary>
		/// <param name="spname">补丁名集合</param>
		/// <returns></returns>
		public bool DeleteSpInfo(string spname)
		{
			bool bIsDelete=false;

			OleDbConnection conn=new OleDbConnection(this.ConnStr);

			try
			{
				conn.Open();

				OleDbCommand cmd = conn.CreateCommand();
				// spname is a list such as 'a','b' parsed by AddNameListParameters, and all named
				// rows are deleted in one statement.
				string inList=AddNameListParameters(cmd,spname);
				string strSql="DELETE FROM SPPublishInfo WHERE spname IN("+inList+")";
				cmd.CommandText=strSql;
				int iCount=cmd.ExecuteNonQuery();
				// True if at least one row was deleted; no matches and any error, including a list
				// that parses to nothing, both return false.
				if (iCount>0)
				{
					bIsDelete=true;
				}
				return bIsDelete;
			}
			catch
			{
				return false;
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		//将补丁名列表（如 'a','b'）作为参数加入命令，返回IN子句中的参数占位符
		private static string AddNameListParameters(OleDbCommand cmd,string list)
		{
			// Splits the list on commas outside quotes. Example: "'a','b''c', d" yields a, b'c and
			// d, because a doubled quote inside quotes becomes one quote and whitespace outside
			// quotes is dropped.
			ArrayList names=new ArrayList();
			if (list!=null)
			{
				StringBuilder token=new StringBuilder();
				// quote holds the open quote character, or '\0' when outside quotes; both ' and "
				// can open, and only the same character closes.
				char quote='\0';
				// hasToken lets an empty quoted item '' still count as a name, while bare commas
				// such as "a,,b" add nothing for the empty slot.
				bool hasToken=false;
				for(int i=0;i<list.Length;i++)
				{
					char ch=list[i];
					if (quote!='\0')
					{
						if (ch!=quote)
							token.Append(ch);
						else if (i+1<list.Length && list[i+1]==quote)
						{
							// A doubled quote character is an escaped quote: one copy is kept and
							// i skips the second.
							token.Append(ch);
							i++;
						}
						else
							quote='\0';
					}
					else if (ch=='\'' || ch=='"')
					{
						quote=ch;
						hasToken=true;
					}
					else if (ch==',')
					{
						if (hasToken)
							names.Add(token.ToString());
						token.Length=0;
						hasToken=false;
					}
					else if (!char.IsWhiteSpace(ch))
					{
						// Unquoted whitespace is skipped, so "a b" becomes the single name "ab";
						// inside quotes, commas and spaces are kept as text.
						token.Append(ch);
						hasToken=true;
					}
				}
				// The last item has no trailing comma, so it is flushed here; an unclosed quote
				// keeps everything after it as one name.
				if (hasToken)
					names.Add(token.ToString());
			}

			string placeholders="";
			for(int i=0;i<names.Count;i++)
			{
				// Placeholders are numbered @spname0, @spname1, ... and their parameters are added
				// in the same order as the returned text, as positional binding requires; no names
				// give an empty string.
				string pName="@spname"+i.ToString();
				placeholders+=(i==0?"":",")+pName;
				cmd.Parameters.AddWithValue(pName,names[i]);
			}
			return placeholders;
		}

		//验证是否存在补丁依赖或间接依赖
		public bool IsExistRelySp(string spName,OleDbConnection conn)
		{
			// Walks the relysp chain. The patch named spName must exist; an empty relysp ends the
			// chain with true, otherwise the named dependency is checked the same way. Example: A
			// relies on B and B relies on nothing, so A is found, then B, and B's empty relysp
			// gives true; a missing B gives false.
			bool bIsExistRelySp=false;

			try
			{
				string sqlSP="SELECT relysp FROM sppublishinfo WHERE spname=@spname";
				DataSet resultSet=new DataSet();
				// The adapter runs on the caller's already open connection, which Fill leaves
				// open.
				OleDbDataAdapter adapter=new OleDbDataAdapter(sqlSP,conn);
				adapter.SelectCommand.Parameters.AddWithValue("@spname",spName.Trim());
				adapter.Fill(resultSet);
				if (resultSet!=null && resultSet.Tables.Count>0 && resultSet.Tables[0].Rows.Count>0)
				{
					// Only the first matching row's relysp is followed, and the whole value is
					// looked up as one spname.
					string strRelySp=resultSet.Tables[0].Rows[0]["relysp"].ToString().Trim();

					if (strRelySp.Length>0)
					{
						bIsExistRelySp=this.IsExistRelySp(strRelySp,conn);
					}
					else
					{
						bIsExistRelySp=true;
					}
				}
				else
				{
					bIsExistRelySp=false;
				}
			}
			catch
			{
				// Any query error counts as a missing dependency.
				bIsExistRelySp=false;
			}
			
			return bIsExistRelySp;
		}


		/// <summary>
		/// 获取补丁仓库备份路径
		/// </summary>
		/// <returns></returns>
		public string GetSpBackupPath()
		{
			try
			{
				string lastPath="";
				XmlDocument doc=new XmlDocument();
				string cmnDir=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
				doc.Load(cmnDir+@"\ufidaspus\css\SpusConfig.xml");

				// Same lookup as GetSpStoragePath but for the backuppath node, defaulting to
				// css\backup under the install path.
				XmlNode node=doc.SelectSingleNode(@"/configuration/css/othersetting/backuppath");
				lastPath=node.Attributes["value"].Value.Trim();
				if (lastPath!=""&&Directory.Exists(lastPath))
				{
					return lastPath;
				}
				
				//补丁存贮路径不存在，则默认
				lastPath=GetInstallPath();
				return lastPath+@"\css\backup";
			}
			catch
			{
				return GetInstallPath()+@"\css\backup";
			}
		}

		/// <summary>
		/// 设置补丁备份路径
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public bool SetSpBackupPath(string path)
		{
			try
			{
				XmlDocument doc=new XmlDocument();
				string cmnDir=System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
				doc.Load(cmnDir+@"\ufidaspus\css\SpusConfig.xml");
				XmlNode node=doc.SelectSingleNode(@"/configuration/css/othersetting/backuppath");
				// A missing backuppath node is created under othersetting with an empty value
				// attribute before being set; if othersetting itself is missing, the append throws
				// and false is returned.
				if (node==null)
				{
					XmlElement newNode=doc.CreateElement("backuppath");
					newNode.SetAttribute("value","");
					node=newNode;
					doc.SelectSingleNode("/configuration/css/othersetting").AppendChild(node);
				}
				node.Attributes["value"].Value=path;
				doc.Save(cmnDir+@"\ufidaspus\css\SpusConfig.xml");
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 保存服务器信息
		/// </summary>
		/// <param name="arrNameInfo"></param>
		/// <param name="arrTypeInfo"></param>
		/// <returns></returns>
		public bool SaveServerInfo(string[] arrNameInfo,string[] arrTypeInfo)
		{
			// Replaces the ServerInfo contents with the given name/type pairs: new rows are
			// inserted first, then whichever generation should not remain is deleted.
			OleDbConnection conn=new OleDbConnection(this.ConnStr);

			try
			{
				// This check sits outside the inner catch, so a length mismatch or a null array
				// throws to the caller instead of returning false.
				if (arrNameInfo.Length!=arrTypeInfo.Length)
				{
					throw new Exception("输入的服务器信息有错误！");
				}

				conn.Open();

				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;					
					//确定表中有记录且需要删除的记录数大于0
					cmd.CommandText="SELECT COUNT(*) FROM serverinfo";
					// The count decides whether MAX(id) can be read; on an empty table it would
					// return NULL and int.Parse would fail.
					int iCount=int.Parse(cmd.ExecuteScalar().ToString());
					string strSqlDel="";
					string strSqlDel1="";
					if (iCount>0)
					{
						cmd.CommandText="SELECT MAX(id) FROM serverinfo";
						// Ids up to the current maximum are the old rows. Example: old ids 1-3
						// give max 3. If the new rows get ids above 3, success deletes id<=3 and
						// failure deletes id>3, so one generation remains.
						int iMaxID=int.Parse(cmd.ExecuteScalar().ToString());
						strSqlDel="DELETE FROM ServerInfo WHERE id<="+iMaxID.ToString();
						strSqlDel1="DELETE FROM ServerInfo WHERE id>"+iMaxID.ToString();
					}
					else
					{
						// An empty table has no old rows: success deletes nothing because 1=0
						// never matches, and failure clears the table.
						strSqlDel="DELETE FROM ServerInfo WHERE 1=0";
						strSqlDel1="DELETE FROM ServerInfo";
					}

					//开始插入
					bool bIsSaveSuc=false;
					// Stops at the first insert that reports no row. With empty arrays the loop
					// never runs, so bIsSaveSuc stays false, the old rows are kept and false is
					// returned.
					for(int i=0;i<arrNameInfo.Length;i++)
					{
						cmd.CommandText="INSERT INTO serverinfo(name,type)VALUES(@name,@type)";
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("@name",arrNameInfo[i] ?? "");
						// Both parameters are re-added for each row after Clear, since binding is
						// positional; type is bound as an integer converted from the string.
						cmd.Parameters.Add("@type",OleDbType.Integer).Value=arrTypeInfo[i];
						if(cmd.ExecuteNonQuery()>0)
						{
							bIsSaveSuc=true;
						}
						else
						{
							bIsSaveSuc=false;
							break;
						}
					}
					cmd.Parameters.Clear();

					//结果处理
					if (bIsSaveSuc)
					{
						cmd.CommandText=strSqlDel;
						cmd.ExecuteNonQuery();
					}
					else
					{
						cmd.CommandText=strSqlDel1;
						cmd.ExecuteNonQuery();
					}
					return bIsSaveSuc;
				}
				catch
				{
					return false;
				}
				finally
				{
					conn.Close();
				}
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// 删除所有服务器信息
		/// </summary>
		/// <returns></returns>
		public bool DeleteServerInfo()
		{
			OleDbConnection conn=new OleDbConnection(this.ConnStr);
			try
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;					
					
					//开始删除
					cmd.CommandText="DELETE FROM ServerInfo";
					// True only if rows were removed; an already empty table gives false, as does
					// any error.
					if(cmd.ExecuteNonQuery()>0)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				catch
				{
					return false;
				}
				finally
				{
					conn.Close();
				}
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// GetServerListInfo
		/// </summary>
		/// <returns></returns>
		public string[] GetServerListInfo()
		{
			OleDbConnection conn=new OleDbConnection(this.ConnStr);
			try
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;					
					//读取
					cmd.CommandText="SELECT name,type FROM ServerInfo";
					// Each row becomes its name plus a suffix chosen by the type byte: 1 (APP), 2
					// (DB), 3 (APP&DB); rows of any other type are left out.
					OleDbDataReader dr=cmd.ExecuteReader();
					string strReturn="";
					string strTemp="";
					int iType=0;
					while(dr.Read())
					{
						strTemp=dr.GetString(0);
						// GetByte requires the type column to be stored as a byte; any other
						// storage type throws and falls into the catch.
						iType=dr.GetByte(1);
						if(iType==1)
						{
							strReturn+="|"+ strTemp +"(APP)";
						}
						else if(iType==2)
						{
							strReturn+="|"+ strTemp +"(DB)";
						}
						else if(iType==3)
						{
							strReturn+="|"+ strTemp +"(APP&DB)";
						}
					}
					// Example: rows (s1,1) and (s2,3) build "|s1(APP)|s2(APP&DB)", which is
					// trimmed and split into two items. With no rows, Split of "" returns one
					// empty item, the same shape the catch returns.
					if (strReturn.Length>0)
					{
						strReturn=strReturn.Substring(1);
					}
					return strReturn.Split('|');
				}
				catch
				{
					string[] str=new string[1];
					str[0]="";
					return str;
				}
				finally
				{
					conn.Close();
				}
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// GetSettingInfo
		/// </summary>
		/// <param name="strKey"></param>
		/// <returns></returns>
		public string GetSettingInfo(string strKey)
		{
			OleDbConnection conn=new OleDbConnection(this.ConnStr);
			try
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;					
					//读取
					cmd.CommandText="SELECT value FROM Setting WHERE key=@key";
					cmd.Parameters.AddWithValue("@key",strKey ?? "");
					OleDbDataReader dr=cmd.ExecuteReader();
					string strReturn="";
					// If several rows share the key, the last one read wins. No row or any error
					// returns "", so a stored empty value and a missing key look alike.
					while(dr.Read())
					{
						strReturn=dr.GetString(0).Trim();
					}

					return strReturn;
				}
				catch
				{
					return "";
				}
				finally
				{
					conn.Close();
				}
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// SaveSettingInfo
		/// </summary>
		/// <param name="strKey"></param>
		/// <param name="strValue"></param>
		public bool SaveSettingInfo(string strKey,string strValue)
		{
			OleDbConnection conn=new OleDbConnection(this.ConnStr);
			
			try
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;
					// Saving is delete-then-insert, so any earlier value for the key is replaced;
					// a null key or value is stored as an empty string.
					cmd.CommandText="DELETE FROM Setting WHERE key=@key";
					cmd.Parameters.AddWithValue("@key",strKey ?? "");
					cmd.ExecuteNonQuery();
					// Cleared because the insert binds @key and @value by position and would
					// otherwise receive the leftover @key as its first value.
					cmd.Parameters.Clear();
					cmd.CommandText="INSERT INTO Setting([key],[value]) VALUES(@key,@value)";
					cmd.Parameters.AddWithValue("@key",strKey ?? "");
					cmd.Parameters.AddWithValue("@value",strValue ?? "");
					if(cmd.ExecuteNonQuery()>0)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				catch 
				{
					return false;
				}
				finally
				{
					conn.Close();
				}
			}
			finally
			{
				if (conn!=null)
					conn.Dispose();
			}
		}

		/// <summary>
		/// GetSpInfo
		/// </summary>
		/// <returns></returns>
		public DataSet GetSpInfo()
		{
			using(OleDbConnection conn = new OleDbConnection(ConnStr))
			{
				conn.Open();
				try
				{
					OleDbCommand cmd=new OleDbCommand();
					cmd.Connection=conn;					
					//读取
					cmd.CommandText="SELECT spid FROM sppublishinfo";
					OleDbDataAdapter adapter=new OleDbDataAdapter(cmd);
					DataSet ds=new DataSet();
					adapter.Fill(ds);
					return ds;
				}
				catch
				{
					return null;
				}
				finally
				{
					conn.Close();
				}
			}
	
		}

		/// <summary>
		/// AlterDB
		/// </summary>
		/// <returns></returns>
		public bool AlterDB()
		{
			try
			{
				using(OleDbConnection conn = new OleDbConnection(ConnStr))
				{
					conn.Open();
			
					// Changes the problemid column to varchar(200); returns true once the
					// statement runs, and any error, including failing to open the database,
					// returns false.
					string commandStr="alter table SpPublishInfo alter column problemid varchar(200)";
					OleDbCommand thisCommand = conn.CreateCommand();
					thisCommand.CommandText=commandStr;
				
					//执行
					int result=thisCommand.ExecuteNonQuery();

				
					//关闭连结
					conn.Close();
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		#endregion
	}
}
