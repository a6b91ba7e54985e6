/*
 * Runs the messager popup, the update list form, the message box and the download progress window
 * in-process against a local patch server. The tests check labels, list contents, and the files
 * and database rows these windows leave behind. Popup repeats what startup does for a state
 * number: it sets iState on the ShowMessage type before the form is built, then runs
 * ExecuteOnState with the same value. Some tests rewrite ussurl in SpusConfig.xml so that the
 * popup reaches either a port with nothing listening or an HttpListener that answers SOAP calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using UFIDA.TelnoVo.SearchAndDownSpLib;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Xunit;

namespace Spus.Tests
{
	// TelnoVoMessager (004) and TelnoVoMsgBox (005) against the patch server stand-in, under Xvfb.
	public class MessagerTests
	{
		/// <summary>
		/// Both shipped configuration files are restored before each test, because some tests
		/// rewrite SpusConfig.xml.
		/// </summary>
		public MessagerTests()
		{
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			TestEnv.ShippedConfig("003_UFIDATelnoVo/UfProductInfo.xml");
			TestEnv.FreshDatabase();
			Ui.AnswerMessageBoxes(DialogResult.OK);
		}

		// The popup in the given state, as `TelnoVoMessager.exe <state>` runs it.
		static ShowMessage Popup(int state)
		{
			Ui.Set(typeof(ShowMessage), "iState", state);
			ShowMessage popup = new ShowMessage();
			Ui.Call(popup, "ExecuteOnState", state);
			return popup;
		}

		static string[] Listed(ShowUpdateForm form)
		{
			// The cast requires every list item to be a MySpItem, and sorting the names makes the
			// result independent of display order.
			return Ui.Get<CheckedListBox>(form, "lstSpFileList").Items.Cast<MySpItem>().Select(i => i.Name).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void SearchFindsTheSubscribedPatches()
		{
			using (ShowMessage popup = Popup(1))
			{
				Assert.Equal("检测到您有新的补丁需要安", Ui.Get<Label>(popup, "lblMessage").Text);
				XmlDocument found = new XmlDocument();
				// m_SpInfoXml holds the search result as splist XML, and the test reads the spname
				// attribute of each spinfo.
				found.LoadXml(Ui.Get<string>(popup, "m_SpInfoXml"));
				Assert.Equal(new[] { "KB-U861-1-20240105-P1001", "KB-U861-2-20240210-P1002", "KB-U861-3-20240315-P1003", "KB-U861-4-20240501-P1005" },
					found.SelectNodes("/splist/spinfo/@spname").Cast<XmlNode>().Select(n => n.Value).ToArray());
			}
			// a dead patch server gives the network error
			XmlDocument config = new XmlDocument();
			// Pointing ussurl at port 8099, where nothing listens, must turn the same search into
			// the network-error label.
			config.Load("/ufidaspus/css/SpusConfig.xml");
			((XmlElement)config.SelectSingleNode("//othersetting/ussurl")).SetAttribute("value", "http://127.0.0.1:8099/spusinfocenter");
			config.Save("/ufidaspus/css/SpusConfig.xml");
			using (ShowMessage popup = Popup(1))
				Assert.Equal("网络连接错误，无法进行补", Ui.Get<Label>(popup, "lblMessage").Text);
		}

		[Fact]
		public void UnreadMessageIsShownAndRecorded()
		{
			// a patch server that has a message for this server
			HttpListener server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:8097/");
			server.Start();
			new Thread(() =>
			{
				while (server.IsListening)
				{
					HttpListenerContext c;
					// Once Stop is called, the blocked GetContext throws and the thread returns,
					// which ends the loop.
					try { c = server.GetContext(); } catch { return; }
					// The SOAPAction header arrives in quotes; trimming them and dropping the
					// first six characters leaves the bare method name, such as GetUssList.
					string action = c.Request.Headers["SOAPAction"].Trim('"').Substring(6);
					// The message XML is escaped because it travels as the text of the Result
					// element, not as child elements.
					string result = action == "GetUssList" ? "LocalUss" : SecurityElement("<splist><UnRead><message id='msg-42' content='系统 将于今晚维护'/></UnRead></splist>");
					byte[] body = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='utf-8'?><soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>"
						+ "<" + action + "Response xmlns='UFIDA'><" + action + "Result>" + result + "</" + action + "Result></" + action + "Response></soap:Body></soap:Envelope>");
					c.Response.ContentType = "text/xml; charset=utf-8";
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			}) { IsBackground = true }.Start();
			XmlDocument config = new XmlDocument();
			config.Load("/ufidaspus/css/SpusConfig.xml");
			((XmlElement)config.SelectSingleNode("//othersetting/ussurl")).SetAttribute("value", "http://127.0.0.1:8097/spusinfocenter");
			config.Save("/ufidaspus/css/SpusConfig.xml");
			try
			{
				using (ShowMessage popup = Popup(1))
					Assert.Equal("搜索完毕，补丁服务器上没", Ui.Get<Label>(popup, "lblMessage").Text);
				// TelnoVoMsgBox.exe "系统将于今晚维护#msg-42" records the message as read
				Assert.True(Ui.Wait(() => File.ReadAllText("/ufidaspus/css/SpusConfig.xml").Contains("<message id=\"msg-42\""), 30));
			}
			finally
			{
				server.Stop();
				// The finally block stops the listener and kills any message box process matched
				// by its full command line, so neither one outlives the test.
				TestEnv.Run("pkill", "-f TelnoVoMsgBox.exe");
			}
		}

		static string SecurityElement(string xml) { return System.Security.SecurityElement.Escape(xml); }

		[Fact]
		public void ListFiltersAndTicksDependencies()
		{
			string found;
			using (ShowMessage popup = Popup(3))
				found = Ui.Get<string>(popup, "m_SpInfoXml");
			using (ShowUpdateForm form = new ShowUpdateForm())
			{
				form.SpInfoXml = found;
				form.Show();
				// The failure message joins every text in Ui.Shown, so the test output shows any
				// box that appeared.
				Assert.True(Listed(form).Length == 4, string.Join("|", Ui.Shown));

				Ui.Get<TextBox>(form, "TextBoxkeyproblem").Text = "核销";
				Ui.Click(form, "KeyWordbutton_Click");
				Assert.Equal(new[] { "KB-U861-1-20240105-P1001", "KB-U861-2-20240210-P1002" }, Listed(form));

				// A lower-case problem id still finds P1003, so the id search ignores case.
				Ui.Get<TextBox>(form, "TextBoxkeyproblem").Text = "p1003";
				Ui.Click(form, "ProblemIdbutton_Click");
				Assert.Equal(new[] { "KB-U861-3-20240315-P1003" }, Listed(form));

				// An empty keyword brings back the full list before the dependency check.
				Ui.Get<TextBox>(form, "TextBoxkeyproblem").Text = "";
				Ui.Click(form, "KeyWordbutton_Click");
				CheckedListBox list = Ui.Get<CheckedListBox>(form, "lstSpFileList");
				int p1002 = list.Items.Cast<MySpItem>().ToList().FindIndex(i => i.Name == "KB-U861-2-20240210-P1002");
				// Ticking P1002 alone is expected to leave P1001 ticked too, so a dependency in
				// the search data is ticked along with it.
				list.SetItemChecked(p1002, true);
				Assert.Equal(new[] { "KB-U861-1-20240105-P1001", "KB-U861-2-20240210-P1002" },
					list.CheckedItems.Cast<MySpItem>().Select(i => i.Name).OrderBy(n => n).ToArray());
			}

			// P1001 and P1002 depend on each other; P1003 on a patch that is nowhere then on P1005
			XmlDocument spList = new XmlDocument();
			spList.LoadXml(found);
			((XmlElement)spList.SelectSingleNode("//spinfo[@spname='KB-U861-1-20240105-P1001']")).SetAttribute("relysp", "KB-U861-2-20240210-P1002");
			((XmlElement)spList.SelectSingleNode("//spinfo[@spname='KB-U861-3-20240315-P1003']")).SetAttribute("relysp", "KB-U861-9-20240901-P1009|KB-U861-4-20240501-P1005");
			using (ShowUpdateForm form = new ShowUpdateForm())
			{
				form.SpInfoXml = spList.OuterXml;
				form.Show();
				CheckedListBox list = Ui.Get<CheckedListBox>(form, "lstSpFileList");
				Func<string, int> index = name => list.Items.Cast<MySpItem>().ToList().FindIndex(i => i.Name == name);
				list.SetItemChecked(index("KB-U861-1-20240105-P1001"), true);
				Assert.True(list.GetItemChecked(index("KB-U861-2-20240210-P1002")));
				list.SetItemChecked(index("KB-U861-2-20240210-P1002"), false);
				// Unticking P1002 also unticks P1001, which depends on it, so nothing stays
				// checked.
				Assert.Empty(list.CheckedItems);

				list.SetItemChecked(index("KB-U861-3-20240315-P1003"), true);
				// P1003 refuses to stay ticked because one of its dependencies, P1009, is not in
				// the list.
				Assert.False(list.GetItemChecked(index("KB-U861-3-20240315-P1003")));
			}
		}

		// The finished popup's button ends the program.
		[Fact]
		public void FinishedPopupEndsWithItsButton()
		{
			ShowMessage popup = Popup(6);
			popup.Show();
			Assert.Equal("确定", Ui.Get<Button>(popup, "btView").Text);
			Ui.Click(popup, "btView_Click");
			// Disposal after the click is the evidence that the button ended the program.
			Assert.True(Ui.Wait(() => popup.IsDisposed, 10));
		}

		// The message popup records the message as read in SpusConfig.xml; when it cannot, it says so.
		[Fact]
		public void MessagePopupReportsAConfigurationItCannotRecordIn()
		{
			// The configuration is replaced with a bare root element that lacks the elements in
			// which the read message is recorded.
			File.WriteAllText("/ufidaspus/css/SpusConfig.xml", "<configuration/>");
			TelnoVoMsgBox.TelnoVoMessage box = new TelnoVoMsgBox.TelnoVoMessage();
			// The load handler runs on a background thread so that a retry loop shows up as a
			// timed-out Join rather than a hung test.
			Thread load = new Thread(() => Ui.Click(box, "TelnoVoMessage_Load"));
			load.IsBackground = true;
			load.Start();
			Assert.True(load.Join(30000), "the popup kept trying");
			Assert.Contains(Ui.Shown, t => t.StartsWith("运行异常111！"));
		}

		[Fact]
		public void DownloadStoresRecordsAndBacksUp()
		{
			// Empty stores make the warehouse and backup archive hold only what this download
			// adds.
			TestEnv.EmptyStores();
			// The spinfo record goes with the file so the window can save it once the download
			// finishes; spurl lists an HTTP and an FTP location separated by '|'.
			string spXml = "<spinfo spid='1003' spname='KB-U861-3-20240315-P1003' productline='U8' version='8.61' modules='gl|ar' lang='zh-CN' sptype='1' installtype='1' "
				+ "installsite='13' ishotfix='0' iscommon='1' companyname='' spurl='http://127.0.0.1:8091/UfidaSpusWarehouse/KB-U861-3-20240315-P1003.msi|ftp://127.0.0.1:8021/UfidaSpusWarehouse/KB-U861-3-20240315-P1003.msi' "
				+ "issuetime='2024-03-15 10:00:00' issuedesc='总账与应收数据同步' spstate='11' problemid='P1003' problemdesc='应用服务器与客户端数据不一致' relysp=''/>";
			string local = new SPHandle().GetSpStoragePath() + "\\KB-U861-3-20240315-P1003.msi";
			DownProgress progress = new DownProgress();
			progress.ThreadNum = 5;
			progress.FileList = new System.Collections.ArrayList { new DownFileInfo("KB-U861-3-20240315-P1003", local,
				"http://127.0.0.1:8091/UfidaSpusWarehouse/KB-U861-3-20240315-P1003.msi", spXml) };
			progress.Show();
			Assert.True(Ui.Wait(() => { lock (Ui.Shown) return Ui.Shown.Contains("下载完毕!"); }, 60), string.Join("|", Ui.Shown));
			// OK on it ends the program: the window closes (and logs, reading SpusConfig.xml, as it goes)
			Assert.True(Ui.Wait(() => progress.IsDisposed, 10));

			// The stored copy must match the file the server serves from the stubs folder, byte
			// for byte as text.
			Assert.Equal(File.ReadAllText(TestEnv.Root + "/stubs/uss/warehouse/KB-U861-3-20240315-P1003.msi"), File.ReadAllText(TestEnv.Warehouse + "/KB-U861-3-20240315-P1003.msi"));
			Assert.True(new SPHandle().IsInDb("KB-U861-3-20240315-P1003"));
			// Finishing the download also recorded the patch in the database and added it to the
			// backup archive.
			using (ZipFile zip = new ZipFile(TestEnv.BackupFolder + "/backup/spbackup.zip"))
				Assert.NotNull(zip.GetEntry("KB-U861-3-20240315-P1003.msi"));
		}
	}
}
