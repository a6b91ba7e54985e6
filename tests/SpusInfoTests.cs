/*
 * Calls the SpusInfo web services on port 8090. It checks their answers when the licence file is
 * missing or unreadable, and the cloud address lookup with and without its answer file present.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace Spus.Tests
{
	// SOAP calls to the served SpusInfo application (001). Its cloud address service is answered by
	// nginx from a file of the test's own (web.sh); the licence decoder SecuComm.dll is absent.
	public class SpusInfoTests
	{
		const string Url = "http://127.0.0.1:8090/spusinfo/";
		const string Ns = "http://tempuri.org/";
		const string Licence = "/ufidaspus/css/spsinfo.dat";

		[Fact]
		public void HelloWorld()
		{
			Assert.Equal("Hello World", TestEnv.Soap(Url + "GetSpsInfoService.asmx", Ns, "HelloWorld"));
		}

		[Fact]
		public void LicenceQueryRefusesWithoutDecoder()
		{
			// With no licence file, the service answers AuthorizeFileNotExist.
			File.Delete(Licence);
			Assert.Equal("AuthorizeFileNotExist", TestEnv.Soap(Url + "GetSpsInfoService.asmx", Ns, "GetLocalSps", "servicecode", "S001"));
			File.WriteAllText(Licence, "unreadable licence");
			try
			{
				// A file that is present but cannot be read gives NotMatching, and the date call
				// returns DateTime.MinValue in XML form.
				Assert.Equal("NotMatching", TestEnv.Soap(Url + "GetSpsInfoService.asmx", Ns, "GetLocalSps", "servicecode", "S001"));
				Assert.Equal("0001-01-01T00:00:00", TestEnv.Soap(Url + "GetSpsInfoService.asmx", Ns, "GetLocalSpsDate"));
			}
			finally
			{
				File.Delete(Licence);
			}
		}

		[Fact]
		public void PatchServerAddressFromTheCloudService()
		{
			string answer = TestEnv.Root + "/.run/cloud/GetHostAddress";
			Directory.CreateDirectory(Path.GetDirectoryName(answer));
			// The service passes on this file's content, a serialized string holding the address.
			File.WriteAllText(answer, "<string xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">patchserver.local</string>");
			XmlNode response = TestEnv.SoapResponse(Url + "SpusAddressService.asmx", Ns, "GetSpusServerIp", "strErr", "");
			Assert.Equal("patchserver.local", response["GetSpusServerIpResult"].InnerText);

			File.Delete(answer);
			// With the file gone, the lookup gets a 404. The result is empty, and the error comes
			// back in the strErr out parameter.
			response = TestEnv.SoapResponse(Url + "SpusAddressService.asmx", Ns, "GetSpusServerIp", "strErr", "");
			Assert.Equal("", response["GetSpusServerIpResult"].InnerText);
			Assert.Contains("404", response["strErr"].InnerText);
		}
	}
}
