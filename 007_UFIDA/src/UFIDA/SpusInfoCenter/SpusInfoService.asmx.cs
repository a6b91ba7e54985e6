/*
 * Answers patch queries from clients over a web service, with logging through LogManager only when
 * the LogValve setting is "1". GetSupsInfo parses the client's clientinfo XML. It resolves HTTP
 * and FTP addresses from parallel pipe-separated configuration lists, gathers installed patch ids
 * and requested products, and passes them to DBDal.GetSPInfoFromDB, whose XML it returns.
 * GetRequiredXMLRomote first rewrites a request's require section from the local SpusConfig.xml
 * subscriptions, then answers it through GetSupsInfo. GetUssList hands out the same server-name
 * list that GetHttpServer and GetFtpServer index into.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Services;
using Microsoft.Win32;
using System.Xml;
using UFIDA.SpusMsDal;
using System.Configuration;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UFIDA.SpusInfoCenter
{
	[WebService(Namespace="UFIDA")]
	public class SpusInfoService:System.Web.Services.WebService
	{
		[DllImport("kernel32",EntryPoint="OutputDebugString")]
		public static extern void OutputDebugString(string lpOutputString);	

		/// <summary>
		/// Separator for id lists packed into one sp id attribute; its characters form the split
		/// set, so "a|b" gives two ids.
		/// </summary>
		private string splitFlag = "|";
		private bool WriteLog = false;
		private string LogFile = @"c:\SpusDebug.log";

		public SpusInfoService()
				{
			InitializeComponent();

			// Logging is enabled only for the exact value "1". Any other value, including a
			// missing key, leaves it off and leaves the default LogFile unused.
			string strLogValve = System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["LogValve"]);
			if(strLogValve == "1")
			{
				WriteLog = true;
				LogFile = System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["LogFile"]);
			}
			else
			{
				WriteLog = false;
			}
		}

		#region Web 服务设计器生成的代码
		#region 实例初始化
		private System.ComponentModel.IContainer components = null;				
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion
		#endregion
		
		[WebMethod(Description="获取用友服务器列表")]
		public string GetUssList()
		{
			// Returned unchanged; clients later send one of these names back as spserver, which
			// GetHttpServer and GetFtpServer look up by position.
			string servernames=System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["SpServerName"]);
			if( WriteLog )
			{
				LogManager logManager = new LogManager(LogFile);
				logManager.WriteLogFile("请求得到的补丁列表："+servernames);

			}
			return servernames;
		}

		[WebMethod(Description="获取补丁跟新系统的设置信息")]
		public string GetSettingInfo(string strKey){
			DBDal oDBDal = new DBDal();
			return oDBDal.GetSettingInfo(strKey);
		}

		/// <summary>
		/// SpServerName and SpServerHttp are parallel pipe-separated lists matched by position:
		/// with names "A|B" and addresses "h1|h2", spserver "B" finds index 1 and returns "h2".
		/// </summary>
		private string GetHttpServer(string spserver)
		{
			string usslist=System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["SpServerName"]);
			string[] temps=usslist.Split('|');

			string httplist=System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["SpServerHttp"]);
			string[] temph=httplist.Split('|');
			
			int len=temps.Length;
			// Starting at 0 means an unmatched name resolves to the first address instead of
			// failing.
			int httpindex=0;
			for(int i=0;i<len;i++)
			{
				if(temps[i]==spserver)
				{
					httpindex=i;
					break;
				}
			}
			if( WriteLog )
			{
				LogManager logManager = new LogManager(LogFile);
				logManager.WriteLogFile("请求得到的Http地址："+temph[httpindex]);

			}
			// If SpServerHttp has fewer entries than the matched index, this line or the log line
			// above throws IndexOutOfRangeException, which GetSupsInfo reports as an invalid
			// request.
			return temph[httpindex];
		}
		/// <summary>
		/// Same positional lookup against SpServerFtp, so the three configuration lists must stay
		/// in the same order.
		/// </summary>
		private string GetFtpServer(string spserver)
		{
			string usslist=System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["SpServerName"]);
			string[] temps=usslist.Split('|');

			string ftplist=System.Convert.ToString(System.Configuration.ConfigurationSettings.AppSettings["SpServerFtp"]);
			string[] tempf=ftplist.Split('|');
			
			int len=temps.Length;
			int ftpindex=0;
			for(int i=0;i<len;i++)
			{
				if(temps[i]==spserver)
				{
					ftpindex=i;
					break;
				}
			}
			if( WriteLog )
			{
				LogManager logManager = new LogManager(LogFile);
				logManager.WriteLogFile("请求得到的ftp地址："+tempf[ftpindex]);

			}
			return tempf[ftpindex];
		}
			
		//该方法为服务端根据查询需求得到补丁的查询结果	 形如：
		
		/*	<?xml version="1.0" encoding="utf-8"?>
			<clientinfo>
			   <install version="" clientN="00000101" clientType="2" flag="css" spserver="" > 
					<sp v="value_1_1"/>
					<sp v="value_1_2"/>
				</install>
			</clientinfo>

		    <?xml version="1.0" encoding="utf-8"?>
			<clientinfo>
			   <install version="" clientN="00001101" clientType="3" flag="Css" > 
					<sp id="value_1_1" setuptime=""/>
					<sp id="value_1_2" setuptime=""/>
				</install>
				<require>
					<sub product="EAI" version="" modules="" lang="CHS" sptype="" sppriority="" iscommon="" companyname="" installsite="" />
					<sub product="EAI" version="" modules="" lang="CHS" sptype="" sppriority="" iscommon="" companyname="" installsite="" />
				</require>
			</clientinfo>
		*/
		[WebMethod(Description="This method provide spus info by requestion")]
		public string GetSupsInfo(string queryXml)
		{
			if(WriteLog)
			{
				LogManager logManager = new LogManager(LogFile);
				logManager.WriteLogFile("申请补丁的字符串："+queryXml);
			}

			// querys gets one QueryParams per require/sub element and cids gets installed patch
			// ids; both are handed to GetSPInfoFromDB together.
			ArrayList querys = new ArrayList();
			ArrayList cids = new ArrayList();
			string ussHttpAddress = "",ussFtpAddress = "",spserver = "",U8Info="";
			//1.接收和解析查询xml串
			if (queryXml == null) return "请求参数不合法!";
			XmlDocument query = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities that the request
			// names.
			query.XmlResolver = null;
			try
			{
				query.LoadXml(queryXml);
				
				// A root element other than clientinfo gets the same error string as a parse
				// failure.
				XmlNode clientinfo = query.DocumentElement;
				//if not clientinfo throw emsg
				if (!clientinfo.Name.Equals("clientinfo")) return "请求参数不合法!";
				foreach(XmlNode node in clientinfo.ChildNodes)
				{
					if (node.Name.Equals("install"))
					{
						// A missing flag attribute makes the indexer return null, so .Value throws
						// and the outer catch rejects the request.
						string flag = node.Attributes["flag"].Value;
						//单机版和子机版
						if( WriteLog )
						{
							LogManager logManager = new LogManager(LogFile);
							logManager.WriteLogFile("请求类型："+flag);
						}
						// Flags are trimmed and lower-cased, so "CssUss" matches. Unrecognised
						// flags leave both addresses empty and add no ids.
						if(flag.Trim().ToLower() == "cssuss" || flag.Trim().ToLower() == "cscuss")
						{
							spserver = node.Attributes["spserver"].Value;
						//2.	加载服务器地址
							ussHttpAddress=this.GetHttpServer(spserver);
							ussFtpAddress=this.GetFtpServer(spserver);
							//读取客户端提交的已安装已存在补丁信息
							foreach(XmlNode childNode in node.ChildNodes)
							{
								// One id attribute may hold several ids: "01|02" adds two entries,
								// and an empty value adds none.
								string idList = childNode.Attributes["id"].Value;
								if(!idList.Equals(""))
								{
									string[] cids2 = idList.Split(splitFlag.ToCharArray());
									for(int m=0;m<cids2.Length;m++)
									{
										cids.Add(cids2[m]);
									}
								}
							}
						}
						else if(flag.Trim().ToLower() == "csccss")//2008-12-29 优化管理中心上传补丁信息到本机
						{
							// Here spserver is used directly as both HTTP and FTP address instead
							// of being looked up, and the client's installed patches are stored
							// before the query runs.
							spserver = node.Attributes["spserver"].Value;
							//2.	加载服务器地址
							ussHttpAddress=spserver;
							ussFtpAddress=spserver;
							string clientName=node.Attributes["client"].Value;
							string clientType=node.Attributes["clientType"].Value;
											//3.	存储本机信息到服务器
							ArrayList setuptimes = new ArrayList();
							// Ids are not split here. cids and setuptimes are filled in step so
							// SaveClientInfo receives entries paired by position.
							foreach(XmlNode childNode1 in node.ChildNodes)
							{
								cids.Add(childNode1.Attributes["id"].Value);
								setuptimes.Add(childNode1.Attributes["setuptime"].Value);
							}
							DBDal dbDal = new DBDal();
							dbDal.SaveClientInfo(clientName,cids,setuptimes,clientType);
							string strUUServerlist=dbDal.GetServerListInfo();
							// After the "|" prefix the length is at least 1, so the check below
							// always passes. The backup then depends only on clientName occurring
							// as a case-insensitive substring of the list, e.g. "PC1" is found in
							// "|PC10".
							strUUServerlist="|"+strUUServerlist;
							if(strUUServerlist.Length>0)
							{
								if(strUUServerlist.IndexOf(clientName,StringComparison.CurrentCultureIgnoreCase)>=0)
								{
									//备份数据库,保存Key库
									if( WriteLog )
									{
										LogManager logManager = new LogManager(LogFile);
										logManager.WriteLogFile("正在准备备份补丁配置数据库文件。");
									}
									// The install path comes from the registry, and
									// GetCssInstallPath throws if the key is absent; that error,
									// like any failure loading the assembly, ends in the
									// invalid-request reply.
									string modulesPath=this.GetCssInstallPath()+@"\css\";
									Assembly InstallDLl=Assembly.LoadFrom(System.IO.Path.GetFullPath(modulesPath+"TelnoVoSpBackup.dll"));
									object InstallContainer=InstallDLl.CreateInstance("UFIDA.TelnoVo.BackupHelper");
									Type InstallType=InstallContainer.GetType();
									// Runs after SaveClientInfo, so a failing backup leaves the
									// saved client info in place but still turns the reply into
									// the invalid-request error.
									InstallType.InvokeMember("BackupDB",BindingFlags.InvokeMethod,null,InstallContainer,null);
								}
							}
						}
					}
					else if (node.Name.Equals("require"))
					{
						// Each sub element must carry all nine attributes; one missing attribute
						// throws and the whole request is rejected.
						foreach(XmlNode childNode in node.ChildNodes)
						{
							string product = childNode.Attributes["product"].Value;
							string version = childNode.Attributes["version"].Value;
							string modules = childNode.Attributes["modules"].Value;
							string lang = childNode.Attributes["lang"].Value;
							string sptype = childNode.Attributes["sptype"].Value;
							string sppriority = childNode.Attributes["sppriority"].Value;
							string iscommon = childNode.Attributes["iscommon"].Value;
							string companyname = childNode.Attributes["companyname"].Value;
							string installsite = childNode.Attributes["installsite"].Value;
							QueryParams _queryParams = new QueryParams();
							_queryParams.Modules = modules;
							_queryParams.Product = product;
							_queryParams.Version = version;
							_queryParams.Lang = lang;
							_queryParams.Sptype = sptype;
							_queryParams.Sppriority = sppriority;
							_queryParams.Iscommon = iscommon;
							_queryParams.Companyname = companyname;
							_queryParams.Installsite = installsite;
							querys.Add(_queryParams);
						}
					}
					else if (node.Name.Equals("U8Info",StringComparison.CurrentCultureIgnoreCase))
					{
						//应用服务器地址
						try
						{
							// Only this attribute is optional: a missing u8AppServer yields an
							// empty string instead of rejecting the request.
							U8Info=node.Attributes["u8AppServer"].Value;
						}
						catch
						{
							U8Info="";
						}
					}
				}
			}
			catch (Exception ex)
			{ 
				// Every failure in parsing, address lookup, saving or backup produces the same
				// reply string; the details reach only the log, and only when logging is on.
				if( WriteLog )
				{
					LogManager logManager = new LogManager(LogFile);
					logManager.WriteLogFile("GetSupsInfo："+ex.Message+">>>"+ex.StackTrace);
				}
				return  "请求参数不合法!";
			}
			//4.	读出用友服务器Patch库所有信息
			try
			{
				// Kept in its own try so data-layer errors return a distinct message that includes
				// the exception text.
				DBDal dal = new DBDal();
				XmlDocument clientspusXml;
				
				// Both addresses are still empty strings when no install element set them.
				clientspusXml = dal.GetSPInfoFromDB(querys,cids,ussHttpAddress,ussFtpAddress,U8Info);
				if( WriteLog )
				{
					LogManager logManager = new LogManager(LogFile);
					logManager.WriteLogFile("返回结果："+clientspusXml.OuterXml);
				}
				return clientspusXml.OuterXml;
			}
			catch (Exception ex)
			{
				return "读取数据出错！"+ex.Message;
			}		
		}

		/// <summary>
		/// Reads the default value of the install key under HKEY_LOCAL_MACHINE. If the key exists
		/// without a default value, GetValue returns null and ToString throws.
		/// </summary>
		public string GetCssInstallPath()
		{
			string RegeditPath;
			RegeditPath="SOFTWARE\\UFIDA\\Spus\\install\\";
			RegistryKey regeditObj,regeditObj2;
			regeditObj = Registry.LocalMachine;
			regeditObj2=regeditObj.OpenSubKey(RegeditPath);
			if(regeditObj2!=null)
			{
				string path=regeditObj2.GetValue("").ToString();
				regeditObj2.Close();
				return path;
			}
			else
				throw new Exception("服务异常，请重新安装补丁服务服务端！");
		}

		[WebMethod(Description="获取服务端的所有补丁")]
		public string GetRequiredXMLRomote(string xmlClient)
		{
			// Merges this machine's enabled subscriptions into the client's request, then answers
			// the result exactly as a direct GetSupsInfo call would.
			try
			{
#region 解析C-S的补丁请求XML 如果需要子机还要解析订阅信息后给补丁请求添加子机信息
				//解析c-S的补丁请求XML,清么子机的订阅XML 如下：
				//<?xml version="1.0" encoding="UTF-8"?>
				//- <clientinfo>
				//- <install spserver="" flag="CssCuss" version="5.2g0623" client="" clientN="010000" clientType="3">
				//  <sp id="01021002" /> 
				//  <sp id="01021005" /> 
				//  <sp id="0001151" /> 
				//  <sp id="0001150" /> 
				//  <sp id="0001111" /> 
				//  <sp id="0101002" /> 
				//  <sp id="0103007" /> 
				//  <sp id="0104001" /> 
				//  <sp id="0301042" /> 
				//  </install>
				//  </clientinfo>

				if( WriteLog )
				{
					LogManager logManager = new LogManager(LogFile);
					logManager.WriteLogFile("客户端订阅信息为："+xmlClient);
				}
				XmlDocument doc1=new XmlDocument();
				doc1.XmlResolver=null;
				doc1.LoadXml(xmlClient);
				// Only the first require/sub element is removed; any further sub elements stay in
				// the request beside the added ones.
				XmlNode subnode=doc1.DocumentElement.SelectSingleNode("require/sub");
				if(subnode!=null) subnode.ParentNode.RemoveChild(subnode); //添加子机时删除CSS标准版的请求订阅信息  SP
				//请求中没有require节点时添加，用于放置订阅信息
				if(doc1.DocumentElement.SelectSingleNode("require")==null) doc1.DocumentElement.AppendChild(doc1.CreateElement("require"));
				//删除及添加补丁的订阅信息节点以后添加子机的订阅信息
				//读取服务器订阅信息
				XmlDocument doc=new XmlDocument();
				// A missing file or subscribinfo element throws here and is rethrown below with
				// the message and stack trace combined.
				doc.Load(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\SpusConfig.xml");
				XmlElement element=(XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");

				int count=element.ChildNodes.Count;
				if(count>0)
				{
					for(int i=0;i<count;i++)
					{
						// Comments and whitespace children are skipped. A trimmed,
						// case-insensitive enabled value of "N" skips the entry, and any other
						// value includes it.
						if(element.ChildNodes[i].NodeType == XmlNodeType.Element )	//表示是element节点
						{
							//添加已经订阅的产品记录
							if(element.ChildNodes[i].Attributes.GetNamedItem("enabled").Value.Trim().ToUpper() == "N") continue; //为N表示没用
							
#region 构造补丁XML请求变量 订阅信息
							XmlElement eltSub=(XmlElement)doc1.CreateNode(XmlNodeType.Element,"sub",null);
							eltSub.SetAttribute("product",element.ChildNodes[i].Attributes.GetNamedItem("product").Value.Trim());
							eltSub.SetAttribute("version",element.ChildNodes[i].Attributes.GetNamedItem("version").Value.Trim());
							// The configuration uses module and language; they are renamed to
							// modules and lang, the names GetSupsInfo reads.
							eltSub.SetAttribute("modules",element.ChildNodes[i].Attributes.GetNamedItem("module").Value.Trim());
							eltSub.SetAttribute("installsite",element.ChildNodes[i].Attributes.GetNamedItem("installsite").Value.Trim());
							eltSub.SetAttribute("lang",element.ChildNodes[i].Attributes.GetNamedItem("language").Value.Trim());
							eltSub.SetAttribute("sptype",element.ChildNodes[i].Attributes.GetNamedItem("sptype").Value.Trim());
							eltSub.SetAttribute("sppriority",element.ChildNodes[i].Attributes.GetNamedItem("sppriority").Value.Trim());
							//根据该订阅是否是客户订阅区分其补丁请求的属性
							if(element.Attributes.GetNamedItem("special").Value.Trim().ToUpper() == "Y") //表示客户化订阅 补丁库中对应的字段如下:
							{
								// special and companyname are read from subscribinfo itself, not
								// from each child, so all subscriptions in the file are
								// customer-specific (iscommon 0) or all common (iscommon 1).
								eltSub.SetAttribute("companyname",element.Attributes.GetNamedItem("companyname").Value.Trim());
								eltSub.SetAttribute("iscommon","0");
							}
							else
							{
								eltSub.SetAttribute("companyname","");
								eltSub.SetAttribute("iscommon","1");
							}
							//节点添加到数据源
							XmlNode tempNode=doc1.DocumentElement.SelectSingleNode("require");
							tempNode.AppendChild(eltSub);
						}						
#endregion
					}
				}
				#endregion
				// Serialized and reparsed, so the merged request passes the same validation as any
				// incoming query.
				return this.GetSupsInfo(doc1.OuterXml);
			}
			catch(Exception ex)
			{
				// Any failure reaches the caller as one exception whose message carries the
				// original message and stack trace.
				throw new Exception("从本机获取并形成Web服务需要的信息的过程中出现异常->"+ex.Message+ex.StackTrace);
			}
		}
	}
}
