/*
 * Declares a SOAP client for an update service. UpdateWebServiceProxy sends document/literal
 * wrapped calls through SoapHttpClientProtocol.Invoke to the URL given at construction.
 * UpdateInfos is the XML-serialized record that a file request returns. Each method passes its
 * arguments in declared order and casts the first element of Invoke's result array.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace WebUpdateClient
{
	/// <summary>
	/// 升级服务Update.asmx中的文件信息
	/// </summary>
	[XmlType(Namespace="http://tempuri.org/")]
	public class UpdateInfos
	{
		public string softname="";
		public string targetpath="";
		public string filepath="";
		public byte[] bin=null;
		/// <summary>
		/// Fields the response leaves out keep these initial values after deserialization.
		/// </summary>
		public DateTime time=new DateTime(1981,12,22);
	}

	/// <summary>
	/// 升级服务Update.asmx的SOAP代理
	/// </summary>
	[WebServiceBinding(Name="UpdateSoap",Namespace="http://tempuri.org/")]
	[XmlInclude(typeof(UpdateInfos))]
	public class UpdateWebServiceProxy:SoapHttpClientProtocol
	{
		public UpdateWebServiceProxy(string url)
		{
			this.Url=url;
		}

		[SoapDocumentMethod("http://tempuri.org/GetAllUpdateInfosCompressed",RequestNamespace="http://tempuri.org/",ResponseNamespace="http://tempuri.org/",Use=SoapBindingUse.Literal,ParameterStyle=SoapParameterStyle.Wrapped)]
		public object[] GetAllUpdateInfosCompressed(string type)
		{
			return (object[])this.Invoke("GetAllUpdateInfosCompressed",new object[]{type})[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetFileCompressed",RequestNamespace="http://tempuri.org/",ResponseNamespace="http://tempuri.org/",Use=SoapBindingUse.Literal,ParameterStyle=SoapParameterStyle.Wrapped)]
		public UpdateInfos GetFileCompressed(string targetpath,string fpath,string type)
		{
			return (UpdateInfos)this.Invoke("GetFileCompressed",new object[]{targetpath,fpath,type})[0];
		}

		[SoapDocumentMethod("http://tempuri.org/UploadFileCompressed",RequestNamespace="http://tempuri.org/",ResponseNamespace="http://tempuri.org/",Use=SoapBindingUse.Literal,ParameterStyle=SoapParameterStyle.Wrapped)]
		public string UploadFileCompressed(string version,string fpath,byte[] content)
		{
			return (string)this.Invoke("UploadFileCompressed",new object[]{version,fpath,content})[0];
		}
	}
}
