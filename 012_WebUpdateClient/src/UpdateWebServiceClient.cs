/*
 * Wraps UpdateWebServiceProxy with the URL from UpdateConfig.xml. It also sets the proxy's HTTP
 * proxy again before each fetch. Both fetch methods first call GetProxyInfo, which reads the
 * network settings for the request type from a SpusConfig.xml under Common Program Files into the
 * private fields. SetProxy then turns those fields into a proxy on the service.
 * UploadFileCompressed skips both steps and uses whatever proxy an earlier fetch left on this
 * instance.
 */
using System;

namespace WebUpdateClient
{
	/// <summary>
	/// UpdateWebServiceClient 的摘要说明。
	/// </summary>
	public class UpdateWebServiceClient
    { 
		/// <summary>
		/// The service proxy, created once per instance with the URL from the config. Every call on
		/// this instance goes through it.
		/// </summary>
		private UpdateWebServiceProxy service;
		/// <summary>
		/// The connection mode that SetProxy acts on: 1 means no proxy, 2 means an explicit proxy
		/// built from the fields below, and 3 means the system default. Any other value leaves the
		/// service's proxy as it was.
		/// </summary>
		private int _Method;
		private string _Host;
		private int _Port;
		private string _Username;
		private string _Userpwd;
		private string _RequireDomain;
		private string _Domain;

        private int timeout=-1;
        /// <summary>
        /// The setter copies the value onto the service proxy. The constructor writes -1 to the
        /// proxy directly, so this field keeps its own -1 in step.
        /// </summary>
        public int TimeOut { get { return timeout; } set { timeout = value; this.service.Timeout = value; } }

		public UpdateWebServiceClient ()
		{
            // Reading the URL also logs it. A missing config file or element throws here, so
            // construction itself can fail.
            string url= CommonFunction.GetRequestURL();


			service  = new UpdateWebServiceProxy ( url) ;
            this.service.Timeout = -1;
		}

  
		public object [] GetAllUpdateInfosCompressed (string type)
		{
            LogManager.WriteLogFile(" GetAllUpdateInfosCompressed "+type);
            // The settings are read from disk again before every fetch, so changes to the config
            // file apply on the next call.
            this.GetProxyInfo(type);
            this.SetProxy();

            LogManager.WriteLogFile("SetProxy   End  ");
            LogManager.WriteLogFile("GetAllUpdateInfosCompressed   Start  ");

			return this.service.GetAllUpdateInfosCompressed (type);
		}

		public UpdateInfos GetFileCompressed (string targetpath,string fpath,string type)
		{
            LogManager.WriteLogFile("  GetFileCompressed(string targetpath, string fpath,string type) ");
			this.GetProxyInfo(type);
			this.SetProxy();

			return this.service.GetFileCompressed(targetpath,fpath,type) ;
		}

        //提交文件
		public string UploadFileCompressed(string version, string fpath, byte[] content)
		{
            // No proxy refresh happens here. The call uses the proxy that the last fetch on this
            // instance set, if any.
            return this.service.UploadFileCompressed(version, fpath, content);
		}

		private void GetProxyInfo(string type)
		{
            LogManager.WriteLogFile("根据请求的类型，获取代理信息 CSC 表示补丁更新客户端请求  CSS 表示补丁更新服务端请求 ");
            LogManager.WriteLogFile("默认的UpdateConfig.xml 开始时的配置是 requesttype CSC ，如果是服务器端的请求就修改 CSC为CSS ");


			// Only the exact, case-sensitive value "CSC" reads the csc config. Any other value,
			// null included, reads the css config.
			if(type=="CSC")
			{
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\UFIDASPUS\\csc\\SpusConfig.xml");

  
                System.Xml.XmlElement xn = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("/configuration/csc/netsetting");

                string connectmethod = xn.Attributes.GetNamedItem("connectmethod").Value.Trim();
                string loadfrom = xn.Attributes.GetNamedItem("loadfrom").Value.Trim();

                System.Xml.XmlElement xn2 = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("/configuration/csc/netsetting/internetsetting");

                string method = xn2.Attributes.GetNamedItem("method").Value.Trim();
                string host = xn2.Attributes.GetNamedItem("host").Value.Trim(); 
                string port = xn2.Attributes.GetNamedItem("port").Value.Trim();

                // An empty port becomes 80 before conversion.
                if (port.Trim().Length == 0) port = "80";
                 
                string username = xn2.Attributes.GetNamedItem("username").Value.Trim();
                string userpwd = xn2.Attributes.GetNamedItem("userpwd").Value.Trim();
                string requiredomain = xn2.Attributes.GetNamedItem("requiredomain").Value.Trim();
                string domain = xn2.Attributes.GetNamedItem("domain").Value.Trim(); 

                xn2 = null;
                xmlDoc = null;
                xn = null;

                // A loadfrom of LOCAL, in any case, forces mode 1 and blanks every other setting,
                // whatever the method attribute says.
                if (loadfrom.ToUpper() == "LOCAL")
                {
                    this._Method = 1;
                    this._Port = 0;
                    this._Host = "";

                    this._Username = "";
                    this._Userpwd = "";
                    this._RequireDomain = "";
                    this._Domain = "";
                }
                else
                {
                      
                    // Convert.ToInt16 throws FormatException for non-numeric text, and that
                    // exception reaches the caller of the fetch method.
                    this._Method = System.Convert.ToInt16(method);

                    this._Port = System.Convert.ToInt32(port);
                    this._Host = host;

                    this._Username = username;
                    this._Userpwd = userpwd;
                    this._RequireDomain = requiredomain;
                    this._Domain = domain;
                }

				
			}
			else
			{
                LogManager.WriteLogFile("根据请求的类型，获取代理信息 CSC 表示补丁更新客户端请求  CSS 表示补丁更新服务端请求 ");
                LogManager.WriteLogFile("CSS  更新服务端请求");

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\ufidaspus\\css\\SpusConfig.xml"); 
				
                // This branch has no loadfrom switch. The method attribute is always used as read.
                System.Xml.XmlElement xn2 = (System.Xml.XmlElement)xmlDoc.DocumentElement.SelectSingleNode("/configuration/css/netsetting/internetsetting");
                int method = int.Parse(xn2.Attributes.GetNamedItem("method").Value.Trim());
                string host = xn2.Attributes.GetNamedItem("host").Value.Trim();

                string portTemp=xn2.Attributes.GetNamedItem("port").Value.Trim();
                if(portTemp.Length==0)
                {
                    portTemp="80";
                }
                // int.Parse throws FormatException for a non-numeric port or method, and the
                // exception reaches the caller.
                int port = int.Parse(portTemp); 
                 
                string username = xn2.Attributes.GetNamedItem("username").Value.Trim();
                string userpwd = xn2.Attributes.GetNamedItem("userpwd").Value.Trim();
                string requiredomain = xn2.Attributes.GetNamedItem("requiredomain").Value.Trim();
                string domain = xn2.Attributes.GetNamedItem("domain").Value.Trim();

                this._Method = method;

                this._Port = port;
                this._Host = host;

                this._Username = username;
                this._Userpwd = userpwd;
                this._RequireDomain = requiredomain;
                this._Domain = domain;

			}  
        }
  
		private void SetProxy()
		{
			switch(this._Method)
			{
				case(1):
                    LogManager.WriteLogFile("SetProxy 不使用代理 _Method==1 ");
		 
                    // An empty proxy makes the service connect directly.
                    this.service.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();

					break;
				case(2):
                    LogManager.WriteLogFile("SetProxy 使用用户设置的代理 _Method==2 ");
		 
					System.Net.NetworkCredential p_Credentials =new System.Net.NetworkCredential(this._Username,this._Userpwd);

					// The domain is attached only when requiredomain equals "y", in any case and
					// ignoring surrounding spaces.
					if ( this._RequireDomain.Trim().ToLower() =="y" )
						p_Credentials.Domain = this._Domain;

					System.Net.WebProxy proxy = new System.Net.WebProxy(this._Host,this._Port);
					proxy.Credentials =p_Credentials;
					// Local addresses also go through this proxy.
					proxy.BypassProxyOnLocal=false;

					this.service.Proxy = proxy; 
					break;
				case(3):
                    LogManager.WriteLogFile("SetProxy 使用浏览器设置的代理 _Method==3 ");
				 
					// Uses the system's default proxy settings as the framework reports them.
					this.service.Proxy = System.Net.WebProxy.GetDefaultProxy() ;
					break;
			}
		}
	}
}
