/*
 * Opens SettingForm on fresh copies of the shipped configuration files and a new database, then
 * drives its pages by setting controls and calling their handlers through Ui. It checks what was
 * saved by reading SpusConfig.xml, SpusTask.xml, the database and the reopened window. Message
 * boxes are answered automatically: OK while a test runs, and No while the window closes, so
 * leaving never saves a test's edits. The pages fill themselves through calls queued on the
 * window's thread, so tests wait with Ui.Wait and Answers before they read lists or combos. Open,
 * CloseWithout and Reopen keep the form field in step, because Dispose closes whatever form it
 * still holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using UFIDA.TelnoVo;
using UFIDA.TelnoVo.TaskManage;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using UFIDA.TelnoVo.UserControls;
using Xunit;

namespace Spus.Tests
{
	// The settings window and its four settings pages, through their own handlers, on copies of the
	// shipped configuration files, under Xvfb.
	public class SettingsTests : IDisposable
	{
		/// <summary>
		/// This is the open settings window, or null once CloseWithout has run or a test has
		/// disposed it itself.
		/// </summary>
		SettingForm form;

		public SettingsTests()
		{
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			TestEnv.ShippedConfig("003_UFIDATelnoVo/UfProductInfo.xml");
			TestEnv.ShippedConfig("003_UFIDATelnoVo/TelnoVoInfo.xml");
			TestEnv.ShippedConfig("011_UFIDATelnoVoTaskManage/SpusTask.xml");
			TestEnv.FreshDatabase();
			// StartForm.timerInterval is static and shared by all tests. Saving sets its Interval
			// and Enabled, so it must exist even when no tray window is open.
			Ui.AnswerMessageBoxes(DialogResult.OK);
			if (StartForm.timerInterval == null)
				StartForm.timerInterval = new System.Windows.Forms.Timer();
			form = Open();
		}

		public void Dispose()
		{
			CloseWithout();
		}

		static SettingForm Open()
		{
			// GloableVariables is static, so both flags are set again before each opening.
			// Otherwise values left by an earlier window or test would carry over.
			GloableVariables.isActive = false;
			GloableVariables.isFirst = true;
			SettingForm f = new SettingForm();
			f.Show();
			// The window fills pnlMain after Show, so the test waits for a first page control
			// before touching the window.
			Assert.True(Ui.Wait(() => f.pnlMain.Controls.Count > 0, 10));
			return f;
		}

		// Closes the window, answering "no" to saving.
		void CloseWithout()
		{
			if (form == null)
				return;
			// Answering No to the save question keeps unsaved test edits out of the files. OK is
			// restored afterwards for the next window's messages.
			Ui.AnswerMessageBoxes(DialogResult.No);
			form.Close();
			// The result of this wait is ignored: disposal goes ahead even if the window is still
			// visible afterwards.
			Ui.Wait(() => !form.Visible, 5);
			form.Dispose();
			form = null;
			Ui.AnswerMessageBoxes(DialogResult.OK);
		}

		void Reopen()
		{
			CloseWithout();
			form = Open();
		}

		// Clicks the menu bar's row (section, row) as a user does.
		void Row(int section, int row)
		{
			((Button)form.menuBar.Controls[section].Controls[0].Controls[row]).PerformClick();
		}

		// The subscriptions page fills its lists from the window's message loop.
		CtrlSubSetting SubscriptionsPage()
		{
			// Row 2 of section 0 is the subscriptions page. Its version combo, subscription list
			// and module tree fill later, so all three are waited for.
			Row(0, 2);
			CtrlSubSetting page = form.ctrlSubSetting;
			Assert.True(Ui.Wait(() => Ui.Get<ComboBox>(page, "comboVersion").Items.Count > 0 && Ui.Get<CheckedListBox>(page, "lstSubNodeList").Items.Count > 0
				&& Ui.Get<CtrlTriView>(page, "ctrlTriView") != null, 10));
			// After the lists are seen, Answers lets any fill work still queued finish, so the
			// page does not change under the test.
			Answers();
			return page;
		}

		// The window's thread runs what is queued to it, after all that was queued before.
		void Answers()
		{
			bool answered = false;
			// BeginInvoke queues the lambda behind everything already queued to the window's
			// thread. Once it has run, all earlier work has run too. If that thread is blocked,
			// the wait fails.
			form.BeginInvoke(new MethodInvoker(() => answered = true));
			Assert.True(Ui.Wait(() => answered, 10));
		}

		static string Config(string xpath)
		{
			XmlDocument doc = new XmlDocument();
			// The file is read from disk on every call, so a check sees what the save wrote and
			// not what the page holds.
			doc.Load("/ufidaspus/css/SpusConfig.xml");
			// An XPath that matches nothing makes SelectSingleNode return null. Reading .Value
			// then throws, which fails the test.
			return doc.SelectSingleNode(xpath).Value;
		}

		static bool Shown(string text)
		{
			// Ui.Shown is read under a lock on itself, the same lock
			// SubscriptionsPageWithOneVersionOrNoProductInfo takes.
			lock (Ui.Shown)
				return Ui.Shown.Contains(text);
		}

		[Fact]
		public void MenuBarFirstRowShowsUpdatePage()
		{
			// Row (0,1) is the network page, (0,0) the update page and (2,1) the patch management
			// page. The page being shown is the first control in pnlMain.
			Row(0, 1);
			Assert.Same(form.ctrlNetSetting, form.pnlMain.Controls[0]);
			Row(0, 0);
			Assert.Same(form.ctrlUpdateSetting, form.pnlMain.Controls[0]);
			Row(2, 1);
			Assert.Same(form.ctrlSpManage, form.pnlMain.Controls[0]);
		}

		[Fact]
		public void UpdateSettingsSaveAndReopen()
		{
			CtrlUpdateSetting page = form.ctrlUpdateSetting;
			// Index 3 in the combo is saved as method 4, as the check after saving shows.
			Ui.Get<ComboBox>(page, "cmbType").SelectedIndex = 3;
			NumericUpDown minutes = Ui.Get<NumericUpDown>(Ui.Get<CtrlByTime>(page, "ctrlByTime"), "txtMin");
			// Text that is not a number must leave Value at 1.
			minutes.Text = "abc";
			Assert.Equal(1, minutes.Value);
			minutes.Value = 45;
			Ui.Get<CheckBox>(page, "chkAutoDownLoad").Checked = true;
			Ui.Get<RadioButton>(page, "rbtClient").Checked = true;
			Ui.Click(form, "btOK_Click");
			Assert.True(Shown("保存成功！"));

			Assert.Equal("4", Config("//updatesetting/updatemethod/@method"));
			Assert.Equal("45", Config("//updatesetting/updatemethod/@interval"));
			int interval = 0;
			// CalculateRunTime reads the saved tasks and returns the repeat interval in minutes:
			// 45 here, and 0 once timed checks are off.
			new TaskManager().CalculateRunTime(ref interval);
			Assert.Equal(45, interval);
			// The shared timer counts milliseconds, so 45 minutes gives 45 × 60000 = 2,700,000.
			Assert.Equal(45 * 60000, StartForm.timerInterval.Interval);
			SPHandle db = new SPHandle();
			// The three database settings read 1, 0, 1, matching chkAutoDownLoad and rbtClient as
			// they were set above.
			Assert.Equal(new[] { "1", "0", "1" }, new[] { db.GetSettingInfo("ClientAutoDownload"), db.GetSettingInfo("AllSpInstall"), db.GetSettingInfo("ClientChoose") });

			Reopen();
			page = form.ctrlUpdateSetting;
			Assert.Equal(3, Ui.Get<ComboBox>(page, "cmbType").SelectedIndex);
			Assert.Equal(45, Ui.Get<NumericUpDown>(Ui.Get<CtrlByTime>(page, "ctrlByTime"), "txtMin").Value);
			Assert.True(Ui.Get<RadioButton>(page, "rbtClient").Checked);
			// After reopening, the page loads exactly what was saved, so HasChanged is false.
			Assert.False(page.HasChanged());

			// timed checks off: the scheduled search stops as well
			Ui.Get<CheckBox>(page, "chkOnTime").Checked = false;
			Ui.Click(form, "btOK_Click");
			new TaskManager().CalculateRunTime(ref interval);
			Assert.Equal(0, interval);
			// Turning timed checks off must disable the shared timer as well as set the interval
			// to 0.
			Assert.False(StartForm.timerInterval.Enabled);
		}

		[Fact]
		public void NetworkSettingsSaveReopenAndTest()
		{
			Row(0, 1);
			CtrlInternetSetting net = Ui.Get<CtrlInternetSetting>(form.ctrlNetSetting, "ctrlInternetSetting");
			// radioFtp is saved as connectmethod ftp, and index 1 of comboConnect is saved as
			// method 2.
			Ui.Get<RadioButton>(form.ctrlNetSetting, "radioFtp").Checked = true;
			Ui.Get<ComboBox>(net, "comboConnect").SelectedIndex = 1;
			Ui.Get<TextBox>(net, "txtHost").Text = "proxy.local";
			// A port containing a letter is refused at once with a message, and the box is
			// cleared.
			Ui.Get<TextBox>(net, "txtPort").Text = "80a";
			Assert.True(Shown("输入非法！"));
			Assert.Equal("", Ui.Get<TextBox>(net, "txtPort").Text);
			Ui.Get<TextBox>(net, "txtPort").Text = "3128";
			Ui.Get<TextBox>(net, "txtNetName").Text = "user";
			Ui.Get<CheckBox>(net, "chkDomain").Checked = true;
			Ui.Get<TextBox>(net, "txtDomain").Text = "corp";
			Ui.Click(form, "btOK_Click");
			Assert.Equal("ftp", Config("//netsetting/@connectmethod"));
			// The six internetsetting attributes, read in this order and joined with |, cover the
			// proxy details. A checked chkDomain is stored as y.
			Assert.Equal("2|proxy.local|3128|user|y|corp", string.Join("|", new[] { "method", "host", "port", "username", "requiredomain", "domain" }.Select(a => Config("//netsetting/internetsetting/@" + a))));

			Reopen();
			Row(0, 1);
			net = Ui.Get<CtrlInternetSetting>(form.ctrlNetSetting, "ctrlInternetSetting");
			Assert.Equal("proxy.local:3128", net.GetHost() + ":" + net.GetPort());
			Assert.True(Ui.Get<RadioButton>(form.ctrlNetSetting, "radioFtp").Checked);

			// 测试连接: without a proxy the patch server stand-in answers
			Ui.Get<ComboBox>(net, "comboConnect").SelectedIndex = 0;
			Ui.Click(net, "btTestConnect_Click");
			Assert.True(Shown("测试连接成功！"));
		}

		[Fact]
		public void SubscriptionAddEnableSaveAndReopen()
		{
			CtrlSubSetting page = SubscriptionsPage();
			Ui.Click(page, "btToAdd_Click");
			Ui.Get<TextBox>(page, "txtSubObject").Text = "";
			Ui.Click(page, "btEdit_Click");
			// An empty subject must be refused with a message before anything is added.
			Assert.True(Shown("订阅主题不能为空！"));

			Ui.Get<TextBox>(page, "txtSubObject").Text = "固定资产";
			Ui.Get<ComboBox>(page, "comboVersion").SelectedIndex = 0;
			Ui.Click(page, "btShow_Click");
			CtrlTriView modules = Ui.Get<CtrlTriView>(page, "ctrlTriView");
			// This sets the tree to product u8, version 8.61 and modules fa and sa, which are
			// saved as the module attribute fa|sa.
			modules.SetValue("u8", "8.61", "fa|sa");
			// Only chkCn, chkType1, chkClient and chkP1 end up checked. They are saved as language
			// zh-cn and as sptype, installsite and sppriority 1.
			foreach (string box in new[] { "chkCn", "chkTw", "chkUs", "chkType1", "chkType2", "chkType3", "chkClient", "chkDbServer", "chkAppServer", "chkP1", "chkP2", "chkP3" })
				Ui.Get<CheckBox>(page, box).Checked = box == "chkCn" || box == "chkType1" || box == "chkClient" || box == "chkP1";
			Ui.Click(page, "btEdit_Click");
			// The list refreshes through the window's thread, so the test lets the queue drain
			// before searching it.
			Answers();
			CheckedListBox subs = Ui.Get<CheckedListBox>(page, "lstSubNodeList");
			// The new subscription is found by its text, because the test does not fix its
			// position in the list.
			int added = subs.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "固定资产");
			Assert.True(added >= 0);
			// Checking the item is what makes the subscription saved with enabled y.
			subs.SetItemChecked(added, true);
			Ui.Click(form, "btOK_Click");

			XmlDocument doc = new XmlDocument();
			doc.Load("/ufidaspus/css/SpusConfig.xml");
			XmlElement sub = (XmlElement)doc.SelectSingleNode("//subscribinfo/sub[@subobject='固定资产']");
			Assert.Equal("y|u8|8.61|fa|sa|zh-cn|1|1|1", string.Join("|", new[] { "enabled", "product", "version", "module", "language", "sptype", "installsite", "sppriority" }.Select(a => sub.GetAttribute(a))));
			// Subscription 1 from the shipped file is left unchecked here, so it is saved as n.
			Assert.Equal("n", ((XmlElement)doc.SelectSingleNode("//subscribinfo/sub[@subid='1']")).GetAttribute("enabled"));

			Reopen();
			subs = Ui.Get<CheckedListBox>(SubscriptionsPage(), "lstSubNodeList");
			// The checked state arrives after the items do, so it is waited for on its own.
			Assert.True(Ui.Wait(() => subs.CheckedItems.Cast<object>().Any(i => i.ToString() == "固定资产"), 10));
		}

		// The tray's 服务端工具 opens the window; 补丁订阅 fills its list, combos and tree, then the user goes
		// to the 订阅 tab, back to 已有订阅 and on to 其它设置. The window's own thread runs it all.
		[Fact]
		public void SubscriptionsPageLeavesTheWindowAnswering()
		{
			// The window opened by the constructor is closed first, so OpenForms holds only the
			// window the tray opens and Single finds it.
			CloseWithout();
			Exception error = null;
			// The tray and the window are created on this separate thread, so the window belongs
			// to it. If the window hangs, the test thread still returns after the Join timeout.
			Thread user = new Thread(() =>
			{
				try
				{
					using (StartForm tray = new StartForm())
					{
						GloableVariables.isActive = false;
						Ui.Click(tray, "menuSetting_Click");
						form = Application.OpenForms.OfType<SettingForm>().Single();
						CtrlSubSetting page = SubscriptionsPage();
						page.tabControl1.SelectedIndex = 1;
						Answers();
						page.tabControl1.SelectedIndex = 0;
						Answers();
						Row(0, 3);
						Answers();
						Assert.Same(form.ctrlBaseSetting, form.pnlMain.Controls[0]);
						CloseWithout();
					}
				}
				catch (Exception e)
				{
					// Exceptions here, failed asserts included, are carried to the test thread and
					// checked by Assert.Null below.
					error = e;
				}
			});
			// A background thread does not keep the process alive if it is still blocked when the
			// run ends.
			user.IsBackground = true;
			user.Start();
			// Join waits 30000 ms. On a timeout the field is cleared, so Dispose does not try to
			// close a window owned by the stuck thread.
			if (!user.Join(30000))
			{
				form = null;
				Assert.Fail("the settings window stopped answering");
			}
			Assert.Null(error);
		}

		// The subscriptions page with a single version in the product information, then with none.
		[Fact]
		public void SubscriptionsPageWithOneVersionOrNoProductInfo()
		{
			XmlDocument info = new XmlDocument();
			info.Load("/ufidaspus/css/UfProductInfo.xml");
			// This removes the second u8 version, leaving one, so the version combo must select
			// index 0.
			XmlNode second = info.SelectNodes("//product[@standardcode='u8']/version")[1];
			second.ParentNode.RemoveChild(second);
			info.Save("/ufidaspus/css/UfProductInfo.xml");
			Assert.Equal(0, Ui.Get<ComboBox>(SubscriptionsPage(), "comboVersion").SelectedIndex);

			File.Delete("/ufidaspus/css/UfProductInfo.xml");
			Reopen();
			// The row is clicked directly rather than through SubscriptionsPage, because that
			// method's wait for filled lists cannot succeed once the product file is gone.
			Row(0, 2);
			Assert.True(Ui.Wait(() => { lock (Ui.Shown) return Ui.Shown.Any(t => t.StartsWith("初始化模块树的过程中出现异常！")); }, 10));
			Assert.True(form.Visible);
		}

		[Fact]
		public void OtherSettingsSaveAndReopen()
		{
			Row(0, 3);
			CtrlBaseSetting page = form.ctrlBaseSetting;
			NumericUpDown threads = Ui.Get<NumericUpDown>(page, "txtThreadNumber");
			// Text that is not a number must leave the thread count at 1.
			threads.Text = "x";
			Assert.Equal(1, threads.Value);
			threads.Value = 12;
			string backup = TestEnv.Install + "/css/backup2";
			Ui.Get<TextBox>(page, "txtBackupPath").Text = backup;
			CtrlByDay upgradeTime = Ui.Get<CtrlByDay>(page, "ctrlDayWebUpdate");
			// An upgrade time of 6:30 is saved as the starthour and startminute of the
			// ExecUpdateClient trigger.
			upgradeTime.SetValue("6", "30");
			// the backup folders are opened to the web server's accounts, keeping their other rights
			string[] calls = TestEnv.CommandCalls("cacls", () => Ui.Click(form, "btOK_Click"));
			Assert.Equal(2, calls.Length);
			Assert.All(calls, c => Assert.EndsWith(" /E /G IIS_IUSRS:C", c));

			Assert.Equal("12", Config("//othersetting/threadnum/@value"));
			// The backup path is stored in lower case, so it is compared with backup.ToLower().
			Assert.Equal(backup.ToLower(), Config("//othersetting/backuppath/@value"));
			// Saving creates a backup subfolder under the chosen path.
			Assert.True(Directory.Exists(backup + "/backup"));
			XmlDocument tasks = new XmlDocument();
			tasks.Load("/ufidaspus/css/SpusTask.xml");
			XmlElement trigger = (XmlElement)tasks.SelectSingleNode("//task[@name='ExecUpdateClient']/trigger");
			Assert.Equal("6:30", trigger.GetAttribute("starthour") + ":" + trigger.GetAttribute("startminute"));

			Reopen();
			Row(0, 3);
			Assert.Equal(12, Ui.Get<NumericUpDown>(form.ctrlBaseSetting, "txtThreadNumber").Value);
			Assert.Equal("6", Ui.Get<CtrlByDay>(form.ctrlBaseSetting, "ctrlDayWebUpdate").GetHour());
			// This removes the folder the save created, so later tests start without it.
			Directory.Delete(backup, true);
		}

		[Fact]
		public void CloseAsksToSaveAndHelpShowsItsError()
		{
			Ui.Click(form, "btHelp_Click");
			// no help viewer here: Mono's Help reports it, where Windows' throws into the page's own message
			Assert.Contains(Ui.Shown, t => t.StartsWith("加载帮助文档失败！") || t.Contains("help viewer could not load"));

			// no leaves the saved settings as they were
			Ui.Get<CheckBox>(form.ctrlUpdateSetting, "chkOpenWindow").Checked = true;
			CloseWithout();
			// updateonreset stays n because the close was answered No.
			Assert.Equal("n", Config("//updatesetting/@updateonreset"));
			form = Open();

			// cancel keeps the window open, yes saves
			Ui.Get<CheckBox>(form.ctrlUpdateSetting, "chkOpenWindow").Checked = true;
			Ui.AnswerMessageBoxes(DialogResult.Cancel);
			form.Close();
			Assert.True(Shown("退出前保存您的设置么？"));
			Assert.True(form.Visible);
			Ui.AnswerMessageBoxes(DialogResult.Yes);
			form.Close();
			Assert.True(Shown("保存成功！"));
			Assert.Equal("y", Config("//updatesetting/@updateonreset"));
			// Yes already closed the window, so it is disposed here and the field cleared.
			// Otherwise CloseWithout in Dispose would close it again.
			form.Dispose();
			form = null;

			// invalid input keeps the window open on the page at fault
			form = Open();
			SubscriptionsPage();
			Ui.Click(form.ctrlSubSetting, "btToAdd_Click");
			Ui.Get<TextBox>(form.ctrlSubSetting, "txtSubObject").Text = "没有语言";
			Ui.Get<CheckBox>(form.ctrlSubSetting, "chkCn").Checked = false;
			Ui.Get<CheckBox>(form.ctrlSubSetting, "chkTw").Checked = false;
			Ui.Get<CheckBox>(form.ctrlSubSetting, "chkUs").Checked = false;
			// The update page is shown before OK, to check that a failed validation brings the
			// subscriptions page back.
			Row(0, 0);
			Ui.AnswerMessageBoxes(DialogResult.OK);
			Ui.Click(form, "btOK_Click");
			Assert.True(Shown("最少选择一种语言!"));
			Assert.Same(form.ctrlSubSetting, form.pnlMain.Controls[0]);
			Ui.Get<TextBox>(form.ctrlSubSetting, "txtSubObject").Text = "";
		}
	}
}
