/*
 * Drives TelnoVoServiceClient against the service on port 8091, with the shipped SpusConfig.xml
 * put back before each test. It checks the server list, a patch search whose XML result is parsed
 * for the first patch name, and a link test to a good and a bad address.
 */
using System.Xml;
using UFIDA.TelnoVo.TelnoVoServiceClient;
using Xunit;

namespace Spus.Tests
{
	// TelnoVoServiceClient against the served patch server stand-in, with the shipped SpusConfig.xml.
	public class ServiceClientTests
	{
		const string Asmx = TestEnv.UssUrl + "SpusInfoService.asmx";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts from the shipped
		/// configuration, with any file an earlier test changed overwritten.
		/// </summary>
		public ServiceClientTests() { TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml"); }

		[Fact]
		public void ServerListFromTheConfiguredPatchServer()
		{
			TelnoVoServiceClient client = new TelnoVoServiceClient(1, "", 80, "", "", "n", "", 1);
			client.TimeOut = 30000;
			Assert.Equal("LocalUss", client.GetUssListFromWebService());
		}

		[Fact]
		public void SearchSendsXmlAndGetsXml()
		{
			TelnoVoServiceClient client = new TelnoVoServiceClient(1, "", 80, "", "", "n", "", 2);
			string result = client.GetSupsInfo("<clientinfo><install spserver='LocalUss' flag='cssuss' client=''><patch id=''/></install>"
				+ "<require><sub product='U8' version='8.61' modules='fa' installsite='1' lang='zh-cn' sptype='1' sppriority='1' companyname='' iscommon='1'/></require></clientinfo>", Asmx);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(result);
			Assert.Equal("CP-U861-1-20240401-P1004", doc.SelectSingleNode("/splist/spinfo/@spname").Value);
		}

		[Fact]
		public void TestLinkAnswersWithoutThrowing()
		{
			TelnoVoServiceClient client = new TelnoVoServiceClient(1, "", 80, "", "", "n", "", 1);
			client.TimeOut = 5000;
			Assert.True(client.TestLink(Asmx));
			// A second address, on port 8099, must give false instead of throwing.
			Assert.False(client.TestLink("http://127.0.0.1:8099/spusinfocenter/SpusInfoService.asmx"));
		}
	}
}
