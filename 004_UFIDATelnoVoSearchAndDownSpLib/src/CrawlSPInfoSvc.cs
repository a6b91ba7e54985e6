/*
 * Builds a request describing this machine's installed patch and enabled patch subscriptions,
 * sends it to a web service and returns the service's reply as text. The request, the service
 * endpoint and the connection settings all come from configuration files under the Common Program
 * Files folder. SpSearcher does the request and the call; ShowSpInfo turns the returned codes into
 * Chinese display text; LogManager appends filtered lines to a log file. MyItem, MySpItem and
 * MyTreeNode pair a shown name with a hidden value for list and tree controls, and MySpItem also
 * derives a sequence number and a publish time.
 */
using System;
using UFIDA.TelnoVo.TelnoVoServiceClient;
using System.IO;
using UFIDA.U8.Pub.WebFileLoader;
using System.Windows.Forms;
using System.Xml;
using UFIDA.TelnoVo.TelnoVoDbAccess;

namespace UFIDA.TelnoVo.SearchAndDownSpLib
{
	/// <summary>
	/// The fields below are empty until GetRequireInfoFromLocal runs, so any code that builds a
	/// client from them must call that method first, as SearchSp does.
	/// </summary>
	public class SpSearcher
	{
		/// <summary>
		/// Service endpoint: the ussurl element's value attribute with "/SpusInfoService.asmx"
		/// appended, so a value of "X" gives "X/SpusInfoService.asmx".
		/// </summary>
		private string urlUss = "";
		private int method;
		private string host;
		private int port;
		private string username;
		private string userpwd;
		private string requireDomain;
		private string domain;
		private string spserver;
		public SpSearcher()
		{
			
		}

		/// <summary>
		/// Reads SpusConfig.xml, stores the endpoint and connection settings in the fields, and
		/// returns a clientinfo document holding three parts: install, which carries the spserver
		/// attribute and the current patch id; require, which has one sub element per enabled
		/// subscription; and hasread. A missing node or attribute makes a later .Value or
		/// GetAttribute call throw, and that exception is rethrown below with its message.
		/// </summary>
		public string GetRequireInfoFromLocal()
		{
			try
			{
				XmlDocument xmldoc = new XmlDocument();
			    XmlDocument doc = new System.Xml.XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while the file
				// loads.
				doc.XmlResolver = null;
				doc.Load(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml");
                XmlElement node1 = (XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
				urlUss = node1.GetAttribute("value") + "/SpusInfoService.asmx";

				XmlElement node = (XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
				method = int.Parse(node.Attributes.GetNamedItem("method").Value.Trim());
				host = node.Attributes.GetNamedItem("host").Value.Trim();				
				string iport = node.Attributes.GetNamedItem("port").Value.Trim();
				spserver = node.Attributes.GetNamedItem("uss").Value.Trim();
				// A blank port falls back to 80. A non-numeric port makes int.Parse throw, which
				// ends the whole method.
				if (iport.Length == 0)iport = "80";
				port = int.Parse(iport);
				username = node.Attributes.GetNamedItem("username").Value.Trim();
				userpwd = node.Attributes.GetNamedItem("userpwd").Value.Trim();
				requireDomain = node.Attributes.GetNamedItem("requiredomain").Value.Trim();
				domain = node.Attributes.GetNamedItem("domain").Value.Trim();

				XmlElement subscribenode = (XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/subscribinfo");
				XmlDocument requiredoc = new XmlDocument();
				// The skeleton starts with empty install and require containers. The steps below
				// append the patch element and the sub elements to them.
				requiredoc.LoadXml("<clientinfo><install spserver='" + spserver
				                   + "' flag='cssuss' client=''></install><require></require></clientinfo>");
				// This count includes comment and text nodes. The loop skips those by checking the
				// node type.
				int n=  subscribenode.ChildNodes.Count;
				
				SPHandle sphd = new SPHandle();
				string sp = sphd.GetExitSP();
				//如果本机已经安装而没有记录，后面的循环更新本机时
				//就不会把此补丁的记录加进去了， 所以先取出当前本机已经
				//安装的补丁，把添加到记录区中去
				XmlElement NewSP = (XmlElement)requiredoc.CreateNode(XmlNodeType.Element, "patch", null);
				NewSP.SetAttribute("id", sp);
				//将此元素插入到<install>中去
				requiredoc.SelectSingleNode("/clientinfo/install").AppendChild(NewSP);
				//形成要发送至U8服务器端的报文
				if (n > 0)
				{
					for (int i=0;i<n;i++)
					{
						if (subscribenode.ChildNodes[i].NodeType==XmlNodeType.Element) //排除注释等类型
						{
							// Only an enabled value equal to "N" after trimming and upper-casing
							// is skipped, so "Y", "n" and blank are all handled; "n" becomes "N"
							// and is skipped, while "Y" and blank are sent. A child with no
							// enabled attribute throws.
							if (subscribenode.ChildNodes[i].Attributes.GetNamedItem("enabled").Value.Trim().ToUpper()=="N") continue; //如果不是enabled=Y的，就排除
							XmlElement temp = (XmlElement)requiredoc.CreateNode(XmlNodeType.Element, "sub", null);
							temp.SetAttribute("product", subscribenode.ChildNodes[i].Attributes.GetNamedItem("product").Value.Trim());
							temp.SetAttribute("version", subscribenode.ChildNodes[i].Attributes.GetNamedItem("version").Value.Trim());
							// Some attribute names differ between the file and the request: the
							// config's module becomes modules, and language becomes lang.
							temp.SetAttribute("modules", subscribenode.ChildNodes[i].Attributes.GetNamedItem("module").Value.Trim());
							temp.SetAttribute("installsite", subscribenode.ChildNodes[i].Attributes.GetNamedItem("installsite").Value.Trim());
							temp.SetAttribute("lang", subscribenode.ChildNodes[i].Attributes.GetNamedItem("language").Value.Trim());
							temp.SetAttribute("sptype", subscribenode.ChildNodes[i].Attributes.GetNamedItem("sptype").Value.Trim());
							//新添优先级安装级别
							temp.SetAttribute("sppriority", subscribenode.ChildNodes[i].Attributes.GetNamedItem("sppriority").Value.Trim());
							// The special flag and companyname are read from the parent
							// subscribinfo node, not from each child, so every sub gets the same
							// pair. "Y" sends the company name with iscommon 0; anything else
							// sends an empty name with iscommon 1.
							if (subscribenode.Attributes.GetNamedItem("special").Value.Trim().ToUpper() == "Y")
							{
								temp.SetAttribute("companyname", subscribenode.Attributes.GetNamedItem("companyname").Value.Trim());
								temp.SetAttribute("iscommon", "0");
							}
							else
							{ 
								temp.SetAttribute("companyname", "");
								temp.SetAttribute("iscommon", "1");
							}
							requiredoc.SelectSingleNode("/clientinfo/require").AppendChild(temp);
						}						
					}
				}
				// A node from another XmlDocument cannot be appended directly, so hasread is
				// deep-copied with ImportNode. When it is absent, an empty hasread element is
				// added, so the request always contains one.
				XmlElement hasreadnode = (XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/hasread");
				if (hasreadnode != null)
				{
					requiredoc.DocumentElement.AppendChild(requiredoc.ImportNode(hasreadnode, true));
				}
				else
				{
					requiredoc.DocumentElement.AppendChild(requiredoc.CreateNode(XmlNodeType.Element, "hasread", null));					
				}
				
				xmldoc = null;
				doc = null;
				subscribenode = null;
				return requiredoc.OuterXml;
			}
			catch(System.Exception ex)
			{
				// Only the inner message is kept, behind a fixed prefix.
				throw new Exception("从本机获取并形成Web服务需要的信息的过程中出现异常->" + ex.Message);
			}
		}

		/// <summary>
		/// GetRequireInfoFromLocal runs before the client is built, because it is what fills
		/// method, host, port and the credential fields passed to the constructor. The request and
		/// the URL are logged, then the service's reply is returned unchanged.
		/// </summary>
		public string SearchSp()
		{
			try
			{				
				string requireInfo = GetRequireInfoFromLocal();
				TelnoVoServiceClient.TelnoVoServiceClient client = new TelnoVoServiceClient.TelnoVoServiceClient(method, host, port, username, userpwd, requireDomain, domain, 1);
				//设置执行超时
				client.TimeOut = 60000;
				bool teststr = client.TestLink(urlUss);
				
				//记录获得的客服端的autoupdate信息
				LogManager.WriteLogFile("请求的requireXml是：" + requireInfo.ToString() +             
					"\n\n服务器的URL地址是：" + urlUss);
			
				string seekResult = client.GetSupsInfo(requireInfo, urlUss);
				return seekResult;
			}
			catch(System.Exception ex)
			{
				throw new Exception("调用Web服务，查找自己需要的补丁的过程中遇到错误->" + ex.Message);
			}
		}
	}

    public class ShowSpInfo
    {
        public ShowSpInfo()
        {
        }

        /// <summary>
        /// Lower-cases the pipe-separated codes and looks each one up under the given product and
        /// version in UfProductInfo.xml. A code with a match is replaced by its setupdisplay value;
        /// a code without one is kept as it is. The results are joined with spaces.
        /// </summary>
        public string ModulesShow(string modulesString, string product, string version)
        {
            try
            {
                modulesString = modulesString.ToLower();
                //将字符串分割为数组，然后对应到产品信息定义中正确的模块，然后显示它的正确值
                string[] val = modulesString.Split('|');
                string modulesValue = "";
                // Split always returns at least one element, even for an empty string, so the
                // product file is loaded on every call.
                int s = val.Length;
                if (s > 0)
                {
                    string pro = product.Trim();
                    string ver = version.Trim();

                    XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\UfProductInfo.xml");

                    for (int i = 0; i < s; i++)
                    {
                        // The codes were lower-cased above, so only a standardcode written in
                        // lower case in the file can match.
                        XmlElement xe = (XmlElement)doc.DocumentElement.SelectSingleNode("/ufproductinfo/product[@value='" + pro + "']/version[@value='" + ver + "']/reference/coderef[@standardcode='" + val[i] + "']");
                        if (xe != null)
                        {
                            val[i] = xe.Attributes.GetNamedItem("setupdisplay").Value.Trim();
                        }
                        modulesValue = modulesValue + " " + val[i];
                    }
                }
                // Each part is added with a leading space, and Trim removes the first one.
                return modulesValue.Trim();
            }
            catch (System.Exception ex)
            {
                throw new Exception("根据产品和版本号，取得各个模块的显示值的过程中出现异常->" + ex.Message);
            }
        }

        /// <summary>
        /// 显示安装位置的详细信息
        /// </summary>
        /// <param name="mySite"></param>
        /// <returns></returns>
        public string SiteShow(string mySite)
        {
            try
            {
                // Each digit is replaced in turn, and the replacement texts contain no digits, so
                // later steps never rewrite earlier output. For example, "1|3" becomes "客户端
                // 应用服务器 ".
                mySite = mySite.Replace("1", "客户端 ");
                mySite = mySite.Replace("2", "数据库服务器 ");
                mySite = mySite.Replace("3", "应用服务器 ");
                mySite = mySite.Replace("|", "  ");

                return mySite;
            }
            catch (System.Exception ex)
            {
                throw new Exception("显示安装位置的过程中出现异常->" + ex.Message);
            }

        }

        public string LanguageShow(string myLang)
        {
            try
            {
                // Lower-casing first lets "ZH-CN" or "En-US" match the lower-case keys.
                myLang = myLang.ToLower();
                myLang = myLang.Replace("zh-cn", "简体中文");
                myLang = myLang.Replace("zh-tw", "繁体中文");
                myLang = myLang.Replace("en-us", "英文");
                myLang = myLang.Replace("|", " ");
                return myLang;
            }
            catch (System.Exception ex)
            {
                throw new Exception("显示补丁支持语言的过程中出现异常->" + ex.Message);
            }
        }

        public string SpTypeShow(string myCatagory)
        {
            try
            {
                // Uses the same replace-then-separate pattern as SiteShow; for example, "1|3"
                // becomes "系统bug 需求变动".
                myCatagory = myCatagory.Replace("1", "系统bug");
                myCatagory = myCatagory.Replace("2", "脚本错误");
                myCatagory = myCatagory.Replace("3", "需求变动");
                myCatagory = myCatagory.Replace("|", " ");
                return myCatagory;
            }
            catch (System.Exception ex)
            {
                throw new Exception("显示补丁类型的过程中出现异常->" + ex.Message);
            }
        }

        public string InstallSuggestShow(string myInstallSuggest)
        {
            try
            {
                // For example, "2|3" gives "建议安装 选择安装".
                myInstallSuggest = myInstallSuggest.Replace("1", "必须安装");
                myInstallSuggest = myInstallSuggest.Replace("2", "建议安装");
                myInstallSuggest = myInstallSuggest.Replace("3", "选择安装");
                myInstallSuggest = myInstallSuggest.Replace("|", " ");
                return myInstallSuggest;
            }
            catch (System.Exception ex)
            {
                throw new Exception("显示补丁安装级别的过程中出现异常->" + ex.Message);
            }
        }

        public string SpStateShow(string mySpState)
        {
            try
            {
                // Only the trimmed values "1", "2" and "11" have labels; any other value gives an
                // empty string.
                if (mySpState.Trim() == "1")
                {
                    return "内部发布";
                }
                else if (mySpState.Trim() == "2")
                {
                    return "测试验证通过";
                }
                else if (mySpState.Trim() == "11")
                {
                    return "正式对外发布";
                }
                else
                    return "";
            }
            catch (System.Exception ex)
            {
                throw new Exception(" 显示补丁状态的过程中出现异常->" + ex.Message);
            }
        }
    }

    public class LogManager
	{ 
		/// <summary>
		/// Defaults before any config is read: info logging on, error and debug logging off, and
		/// messages cut at 9999 characters.
		/// </summary>
		static bool infolog			= true;
		static bool errorlog		= false;
		static bool debuglog		= false;
		static int  maxlength		= 9999;
    
		public LogManager()
		{
		}
   
		/// <summary>
		/// 设置记录日志的阀门
		/// </summary>
		private static void SetValve()
		{
			try
			{
				XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				doc.Load(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusConfig.xml");
				XmlElement node = (XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/logvalve");
                
				if (node.Attributes.GetNamedItem("infolog").Value.Trim() == "1")
				{
					infolog = true;
				}else
				{
					infolog = false;
				}

				if (node.Attributes.GetNamedItem("errorlog").Value.Trim() == "1")
				{
					errorlog = true;
				}else
				{
					errorlog = false;
				}

				if (node.Attributes.GetNamedItem("debuglog").Value.Trim() == "1")
				{
					debuglog = true;
				}else
				{
					debuglog = false;
				}

				// A non-numeric maxlength throws here, after the three flags have already been
				// updated, so only maxlength keeps its old value.
				maxlength				= Convert.ToInt32(node.Attributes.GetNamedItem("maxlength").Value.Trim());			
			}
			catch
			{

			}	
		}
       
		/// <summary>
		/// Write the info log
		/// </summary>
		/// <param name="megLog"></param>
		public static void WriteLogFile(string megLog) 
		{		
			// Each overload refreshes the valve and then writes under its own flag: a plain
			// message is written as INFO, an exception with or without a program tag is written as
			// ERROR, and a site plus message is written as DEBUG.
			SetValve(); 
			if (infolog == true)
			{
				WriteLog("|INFO|" + megLog);
			}
		}
		/// <summary>
		/// Write the error log
		/// </summary>
		/// <param name="ex"></param>
		public static void WriteLogFile(Exception ex) 
		{		
			SetValve(); 
			if (errorlog == true)
			{
				WriteLog("|ERROR|Exception:" + ex.Message);
			}
		}
		/// <summary>
		/// Write the error log
		/// </summary>
		/// <param name="ex"></param>
		public static void WriteLogFile(string program,Exception ex) 
		{		
			SetValve(); 
			if (errorlog == true)
			{
				WriteLog("|ERROR|[" + program + "]Exception:" + ex.Message );
			}
		}
		/// <summary>
		/// Write the debug log
		/// </summary>
		/// <param name="Msg"></param>
		public static void WriteLogFile(string site,string Msg) 
		{	
			SetValve(); 
			if (debuglog == true)
			{
				WriteLog("|DEBUG|[" + site + "]" + Msg);
			}
		}
		/// <summary>
		/// Write the log to file
		/// </summary>
		/// <param name="megLog"></param>
		private static void WriteLog(string megLog) 
		{
			try 
			{   
				// The limit counts the level prefix such as "|INFO|" as part of the message. A
				// negative maxlength makes Substring throw, which the catch swallows, so nothing
				// is written.
				if (megLog.Length > maxlength)
				{
					megLog = megLog.Substring(0,maxlength);
				}   
				string saPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\css\\SpusLog";
				if (saPath == "") return;
				//if not exist,create the floder
				if (!Directory.Exists(saPath))  
				{
					Directory.CreateDirectory(saPath); 
				}
				string FileName = "SpusCscLog.Log";
				saPath = saPath + "\\" + FileName;			
				// Each line is the timestamp followed directly by the prefixed message, as in
				// "yyyy-MM-dd HH:mm:ss|INFO|text".
				string sWriteStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + megLog;

				// The first write creates the file and later writes append to it. Every failure is
				// swallowed, so logging never throws to the caller.
				if (File.Exists(saPath) != true)
				{
					StreamWriter a1 = File.CreateText(saPath); 
					a1.WriteLine(sWriteStr);
					a1.Close(); 
				}
				else
				{
					StreamWriter a1 = File.AppendText(saPath); 
					a1.WriteLine(sWriteStr);
					a1.Close(); 
				}		 
			}
			catch
			{
			}   
		}

    }

	/// <summary>
	/// A key and value pair; ToString returns the key, so a list control shows the key and the
	/// value stays hidden.
	/// </summary>
	public class MyItem
	{
		private string sKey;
		private string sValue;
		public string Key
		{
			get
			{
				return sKey;
			}
			set
			{
				sKey = value;
			}
		}
		public string Value
		{
			get
			{
				return sValue;
			}
			set
			{
				sValue = value;
			}
		}
		public MyItem(string key,string val)
		{
			sKey		= key;
			sValue		= val;
		}
		public override string ToString()
		{
			return sKey;
		}
	}

	/// <summary>
	/// Pairs a patch name with its XML description. ToString returns the name.
	/// </summary>
	public class MySpItem
	{
		private string sName;
		private string sSpXml;
        public string Name
        {
            get
            {
                return sName;
            }
            set
            {
                sName = value;
            }
        }
        public string SpXml
        {
            get
            {
                return sSpXml;
            }
            set
            {
                sSpXml = value;
            }
        }

        public MySpItem(string name, string spxml)
        {
            sName = name;
            SpXml = spxml;
        }

        /// <summary>
        /// The third dash-separated part of Name, parsed as an integer. For example, "a-b-17-c"
        /// gives 17, while a name with fewer than three parts or a non-numeric third part gives 0.
        /// </summary>
        public int Sequence
        {
            get
            {
                int id = 0;
                try
                {
                    string[] s = Name.Split('-');
                    id = int.Parse(s[2]);
                }
                catch
                {
                    id = 0;
                }
                return id;
            }
        }

        private DateTime _PublishTime = DateTime.MinValue;
        
        /// <summary>
        /// Parses SpXml again on every read and takes issuetime from its first child node. Any
        /// failure, including a first child without that attribute, returns DateTime.MinValue.
        /// </summary>
        public DateTime PublishTime
        {
            get
            {
                DateTime dt = DateTime.MinValue;
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(sSpXml);
                    XmlNode spnode = xmlDoc.FirstChild;
                    dt = DateTime.Parse(spnode.Attributes["issuetime"].Value);
                }
                catch
                {
                    dt = DateTime.MinValue;
                }

                return dt;
            }
        }
		public override string ToString()
		{
			return sName;
		}
	}
	
    /// <summary>
    /// A tree node that shows its key as text and carries a separate value.
    /// </summary>
    class MyTreeNode : TreeNode
	{
		#region members
		private string sKey;
		private string sValue;
		#endregion

		#region properties
		/// <summary>
		/// 为显示设置，但显示的不是value
		/// </summary>
		public string Key
		{
			get
			{
				return sKey;
			}
			set
			{
				sKey = value;
			}
		}

		public string Value
		{
			get
			{
				return sValue;
			}
			set
			{
				sValue = value;
			}
		}
		#endregion

		public MyTreeNode(string key, string val)
		{
			// Text is set only here, so assigning Key later does not change what the tree shows.
			this.Text				= key;
			sValue					= val;
			sKey					= key;
		}

		public override string ToString()
		{
			return sKey;
		}
	}
}
