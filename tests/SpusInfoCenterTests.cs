/*
 * Posts SOAP requests through TestEnv.Soap to SpusInfoService.asmx and Update.asmx on ports 8090
 * and 8091, then checks the text or XML that comes back. In the reporting test it also checks what
 * the database and the backup folder hold afterwards. Request builds the clientinfo document a
 * search sends: an install element with the flag, the installed patches and the client name, plus
 * a fixed require element for U8 8.61. Names pulls the patch names out of a result, which arrives
 * escaped and is decoded before parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Xunit;

namespace Spus.Tests
{
	// SOAP calls to the served SpusInfoCenter: this server on 8090, the patch server stand-in on 8091.
	public class SpusInfoCenterTests
	{
		const string Service = "SpusInfoService.asmx";

		/// <summary>
		/// flag, installed and client are put into the XML unescaped, so callers pass well-formed
		/// fragments and values without quotes.
		/// </summary>
		static string Request(string flag, string installed, string client)
		{
			return "<clientinfo><install spserver='LocalUss' flag='" + flag + "' client='" + client + "' clientType='SP|KB'>" + installed + "</install>"
				+ "<require><sub product='U8' version='8.61' modules='gl|ar' installsite='1' lang='zh-CN' sptype='1|2' sppriority='1|2' companyname='' iscommon='1'/></require></clientinfo>";
		}

		[Fact]
		public void PatchServerListsItsServers()
		{
			Assert.Equal("LocalUss", TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetUssList"));
		}

		[Fact]
		public void SubscriptionGetsMatchingPatchesLessInstalledOnes()
		{
			string result = TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetSupsInfo",
				"queryXml", Request("cssuss", "<patch id='KB-U861-1-20240105-P1001'/>", ""));
			XmlDocument doc = new XmlDocument();
			// The result element's inner XML is escaped text, so it is HTML-decoded before
			// loading.
			doc.LoadXml(WebUtility.HtmlDecode(result));
			XmlNodeList sps = doc.SelectNodes("/splist/spinfo");
			Assert.Equal(new[] { "KB-U861-2-20240210-P1002", "KB-U861-3-20240315-P1003", "KB-U861-4-20240501-P1005" },
				new[] { sps[0].Attributes["spname"].Value, sps[1].Attributes["spname"].Value, sps[2].Attributes["spname"].Value });
			Assert.Equal(3, sps.Count);
			// spurl gives an http and an ftp address for the same file, separated by |.
			Assert.Equal("http://127.0.0.1:8091/UfidaSpusWarehouse/KB-U861-2-20240210-P1002.msi|ftp://127.0.0.1:8021/UfidaSpusWarehouse/KB-U861-2-20240210-P1002.msi",
				sps[0].Attributes["spurl"].Value);
			// relysp names the patch P1002 depends on.
			Assert.Equal("KB-U861-1-20240105-P1001", sps[0].Attributes["relysp"].Value);
			Assert.NotNull(doc.SelectSingleNode("/splist/UnRead"));

			// one installed patch a child
			Assert.Equal(new[] { "KB-U861-3-20240315-P1003", "KB-U861-4-20240501-P1005" }, Names(TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetSupsInfo",
				"queryXml", Request("cssuss", "<sp id='KB-U861-1-20240105-P1001'/><sp id='KB-U861-2-20240210-P1002'/>", ""))));

			// A clientinfo document without a require element, or any other root, is refused with
			// the same message.
			Assert.Equal("请求参数不合法!", TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetSupsInfo", "queryXml", "<clientinfo><install/>"));
			Assert.Equal("请求参数不合法!", TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetSupsInfo", "queryXml", "<other/>"));
		}

		static string[] Names(string result)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(WebUtility.HtmlDecode(result));
			// Names are returned in document order, so the expected arrays also fix the order of
			// the result.
			return doc.SelectNodes("/splist/spinfo/@spname").Cast<XmlNode>().Select(n => n.Value).ToArray();
		}

		// A request in the form the method documents, without a require element: this server's
		// subscriptions are asked for.
		[Fact]
		public void RemoteRequestGetsThisServersSubscribedPatches()
		{
			// This method answers from the server's own subscriptions, so the shipped
			// SpusConfig.xml is put back first.
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			string result = TestEnv.Soap(TestEnv.UssUrl + Service, "UFIDA", "GetRequiredXMLRomote", "xmlClient",
				"<clientinfo><install spserver='LocalUss' flag='CscUss' version='5.2g0623' client='' clientN='010000' clientType='3'><sp id='KB-U861-1-20240105-P1001'/></install></clientinfo>");
			// P1001 is sent as installed, so the list starts at P1002.
			Assert.Equal(new[] { "KB-U861-2-20240210-P1002", "KB-U861-3-20240315-P1003", "KB-U861-4-20240501-P1005" }, Names(result));
		}

		[Fact]
		public void ClientReportsItsPatchesToThisServer()
		{
			// The test starts from an empty database and empty warehouse and backup folders, so
			// the row count and the backup archive come from this test alone.
			TestEnv.FreshDatabase();
			TestEnv.EmptyStores();
			// the reporting client is a registered application server: the service backs up the database
			new SPHandle().SaveServerInfo(new[] { "PC-REPORT" }, new[] { "1" });
			// The two patches PC-REPORT reports become two ClientInfo rows, in the order they were
			// sent, each with its setuptime.
			TestEnv.Soap(TestEnv.LocalUrl + Service, "UFIDA", "GetSupsInfo", "queryXml",
				Request("csccss", "<sp id='KB-U861-1-20240105-P1001' setuptime='2024-06-01 08:00:00'/><sp id='KB-U861-2-20240210-P1002' setuptime='2024-06-02 08:00:00'/>", "PC-REPORT"));
			// A client that reports no patches is still recorded by name but gets no patch rows.
			TestEnv.Soap(TestEnv.LocalUrl + Service, "UFIDA", "GetSupsInfo", "queryXml", Request("csccss", "", "PC-EMPTY"));

			ClientInfoData data = new SPHandle().GetClientInfo("PC-REPORT");
			Assert.Equal(2, data.Tables["ClientInfo"].Rows.Count);
			Assert.Equal("KB-U861-2-20240210-P1002", data.Tables["ClientInfo"].Rows[1]["spname"]);
			Assert.Equal("2024-06-02 08:00:00", data.Tables["ClientInfo"].Rows[1]["setuptime"]);
			// GetAllClientName joins the recorded names with |.
			Assert.Equal("PC-EMPTY|PC-REPORT", new SPHandle().GetAllClientName());
			Assert.Empty(new SPHandle().GetClientSPInfo().Tables[0].Select("client='PC-EMPTY'"));
			Assert.True(File.Exists(TestEnv.BackupFolder + "/backup/dbbackup.zip"));
		}

		[Fact]
		public void UpdateServiceListsAndSendsItsFiles()
		{
			string file = TestEnv.Install + "/css/web/Updates/CSS/AppFiles/UpdateServiceTest.txt";
			// The file is written into the CSS update folder and deleted in finally, so a failed
			// assert does not leave it behind for other tests.
			File.WriteAllText(file, "new version");
			try
			{
				// The list of CSS update files must include the new file, with its path and its
				// target folder.
				string list = TestEnv.Soap(TestEnv.LocalUrl + "Update.asmx", "http://tempuri.org/", "GetAllUpdateInfosCompressed", "type", "CSS");
				Assert.Contains(">UpdateServiceTest.txt</filepath>", list);
				Assert.Contains(">AppFiles</targetpath>", list);

				string one = TestEnv.Soap(TestEnv.LocalUrl + "Update.asmx", "http://tempuri.org/", "GetFileCompressed",
					"targetpath", "AppFiles", "fpath", "UpdateServiceTest.txt", "type", "CSS");
				// The returned content is compared as the Base64 of the file's ASCII bytes.
				Assert.Contains(">" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("new version")) + "</bin>", one);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
