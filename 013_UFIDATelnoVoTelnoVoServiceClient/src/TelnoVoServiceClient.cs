/*
 * Wraps a SOAP proxy for SpusInfoService.asmx. SetProxy chooses its proxy settings once, in the
 * constructor, and each call sets the URL before invoking. TestLink, GetSupsInfo and
 * GetUssListFromWebService all point the same proxy object at a URL, so the last URL used stays in
 * place for the next call. GetUssListFromWebService reads the server address from SpusConfig.xml.
 */
using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace UFIDA.TelnoVo.TelnoVoServiceClient
{
	/// <summary>
	/// 补丁服务器Web服务SpusInfoService.asmx的客户端
	/// </summary>
	public class TelnoVoServiceClient
	{
		private SpusInfoServiceProxy service;
		private int _Method;
		private string _Host;
		private int _Port;
		private string _Username;
		private string _Userpwd;
		private string _RequireDomain;
		private string _Domain;
		private int _Flag;

		/// <param name="method">1 不使用代理，2 使用用户设置的代理，3 使用浏览器设置的代理</param>
		public TelnoVoServiceClient(int method,string host,int port,string username,string userpwd,string requiredomain,string domain,int flag)
		{
			this._Method=method;
			this._Host=host;
			this._Port=port;
			this._Username=username;
			this._Userpwd=userpwd;
			this._RequireDomain=requiredomain;
			this._Domain=domain;
			this._Flag=flag;
			this.service=new SpusInfoServiceProxy();
			// SetProxy reads the fields assigned above, so it has to run after them.
			this.SetProxy();
		}

		/// <summary>
		/// 超时时间（毫秒）
		/// </summary>
		public int TimeOut { set { this.service.Timeout=value; } }

		/// <summary>
		/// 测试能否连接到该地址的Web服务
		/// </summary>
		public bool TestLink(string asmxUrl)
		{
			// Any exception, such as a bad URL or a timeout, counts as failure. GetUssList serves
			// only as a probe, and its result is discarded.
			try
			{
				this.service.Url=asmxUrl;
				this.service.GetUssList();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 按请求查询补丁
		/// </summary>
		public string GetSupsInfo(string requireXml,string asmxUrl)
		{
			this.service.Url=asmxUrl;
			return this.service.GetSupsInfo(requireXml);
		}

		/// <summary>
		/// 从SpusConfig.xml中设置的补丁服务器获取补丁下载服务器列表
		/// </summary>
		public string GetUssListFromWebService()
		{
			XmlDocument doc=new XmlDocument();
			// With no resolver, DTDs or external entities named in the config file are not
			// fetched.
			doc.XmlResolver=null;
			doc.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles)+"\\ufidaspus\\css\\SpusConfig.xml");
			XmlElement node=(XmlElement)doc.DocumentElement.SelectSingleNode("/configuration/css/othersetting/ussurl");
			// The service name is appended directly to the ussurl value. If the ussurl element is
			// missing, node is null and this line throws.
			this.service.Url=node.GetAttribute("value")+"/SpusInfoService.asmx";
			return this.service.GetUssList();
		}

		private void SetProxy()
		{
			switch(this._Method)
			{
				case(1):
					// Method 1 uses an empty proxy, so requests go straight to the server.
					this.service.Proxy=GlobalProxySelection.GetEmptyWebProxy();
					break;
				case(2):
					NetworkCredential p_Credentials=new NetworkCredential(this._Username,this._Userpwd);
					// The domain is used only when requiredomain is "y", compared after trimming
					// and lowercasing.
					if (this._RequireDomain.Trim().ToLower()=="y")
						p_Credentials.Domain=this._Domain;
					WebProxy proxy=new WebProxy(this._Host,this._Port);
					proxy.Credentials=p_Credentials;
					// Local addresses also go through the proxy.
					proxy.BypassProxyOnLocal=false;
					this.service.Proxy=proxy;
					break;
				case(3):
					// Method 3 takes the proxy from the system's Internet Explorer settings. Any
					// other method value leaves the proxy's default.
					this.service.Proxy=WebProxy.GetDefaultProxy();
					break;
			}
		}
	}

	/// <summary>
	/// SpusInfoService.asmx的SOAP代理
	/// </summary>
	[WebServiceBinding(Name="SpusInfoServiceSoap",Namespace="UFIDA")]
	public class SpusInfoServiceProxy:SoapHttpClientProtocol
	{
		[SoapDocumentMethod("UFIDA/GetUssList",RequestNamespace="UFIDA",ResponseNamespace="UFIDA",Use=SoapBindingUse.Literal,ParameterStyle=SoapParameterStyle.Wrapped)]
		public string GetUssList()
		{
			return (string)this.Invoke("GetUssList",new object[0])[0];
		}

		[SoapDocumentMethod("UFIDA/GetSupsInfo",RequestNamespace="UFIDA",ResponseNamespace="UFIDA",Use=SoapBindingUse.Literal,ParameterStyle=SoapParameterStyle.Wrapped)]
		public string GetSupsInfo(string queryXml)
		{
			return (string)this.Invoke("GetSupsInfo",new object[]{queryXml})[0];
		}
	}
}
