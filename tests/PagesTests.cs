/*
 * Drives the settings window's pages through their private click and change handlers on a seeded
 * database, checking their controls, message texts, files and database rows. Seed saves one record
 * for Kb with installsite 13 and two client rows of type KB: PC1 with Kb installed, and PC2 with a
 * marker text instead of a patch name. The constructor gives every test the shipped configuration
 * files, a fresh database, empty stores and OK answers to message boxes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UFIDA.TelnoVo;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using UFIDA.TelnoVo.UserControls;
using Xunit;

namespace Spus.Tests
{
	// The settings window's view pages and the four pages written for it, through their own handlers,
	// on a database seeded by the test, under Xvfb.
	public class PagesTests
	{
		const string Kb = "KB-U861-3-20240315-P1003";

		public PagesTests()
		{
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			TestEnv.ShippedConfig("003_UFIDATelnoVo/UfProductInfo.xml");
			TestEnv.FreshDatabase();
			TestEnv.EmptyStores();
			Ui.AnswerMessageBoxes(DialogResult.OK);
		}

		static bool Shown(string text)
		{
			// Reads the list under a lock on the list itself, the same lock the download test
			// takes.
			lock (Ui.Shown)
				return Ui.Shown.Contains(text);
		}

		static void Seed(string published)
		{
			new SPHandle().SPSave(SPHandleTests.SpInfo(Kb, published, "13"));
			TestEnv.Sql("INSERT INTO ClientInfo VALUES('PC1','" + Kb + "','2024-06-01 08:00:00','KB');"
				+ "INSERT INTO ClientInfo VALUES('PC2','该客户端没有安装补丁！','2024-06-01 08:00:00','KB')");
		}

		[Fact]
		public void ClientPatchesListAndExcelReport()
		{
			Seed("2024-03-15");
			CtrlViewClientSp page = new CtrlViewClientSp();
			Ui.Click(page, "btFresh_Click");
			Assert.Equal(new[] { "PC1", "PC2" }, Ui.Get<ComboBox>(page, "cmbClient").Items.Cast<string>().ToArray());
			// The text view holds PC1's row as the patch name and time, separated by a tab and
			// ending with CRLF.
			Assert.Equal(Kb + "\t2024-06-01 08:00:00\r\n", Ui.Get<TextBox>(page, "txtView").Text);

			// A GUID in the name keeps each run's report file apart.
			string report = Path.Combine(Path.GetTempPath(), "spus-report-" + Guid.NewGuid() + ".xls");
			Ui.SaveAs = report;
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				// a culture whose dates have slashes
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
				Ui.Click(page, "button1_Click");
				Assert.True(Ui.Wait(() => Shown("生成补丁更新报告成功！"), 10));
				Assert.StartsWith("客户端补丁更新报告", Ui.Suggested);
				Assert.DoesNotContain("/", Ui.Suggested);
				string[] lines = File.ReadAllLines(report);
				// Lines without a tab are section headings, and the three are expected in this
				// order.
				Assert.Equal(new[] { "客户端信息", "补丁信息", "客户端补丁安装情况" }, lines.Where(l => l.Length > 0 && !l.Contains("\t")).ToArray());
				Assert.Contains("PC1\t" + Kb + "\t2024-06-01 08:00:00", lines);
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				Ui.SaveAs = null;
				File.Delete(report);
			}

			// a client with only ERP patches: the previous client's list goes
			TestEnv.Sql("INSERT INTO ClientInfo VALUES('PC3','U8ERP-1','2024-06-01 08:00:00','SP')");
			Ui.Click(page, "btFresh_Click");
			Ui.Get<ComboBox>(page, "cmbClient").SelectedItem = "PC3";
			Assert.Equal("", Ui.Get<TextBox>(page, "txtView").Text);
		}

		[Fact]
		public void LogViewShowsTheTrayLogAndFiltersByDay()
		{
			string log = "/ufidaspus/css/SpusLog/TelnoVoLog.Log";
			// The old line is dated ten days back in the log's pipe-separated format, while
			// WriteLogFile stamps the new line with the current time.
			File.AppendAllText(log, DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd HH:mm:ss") + "|INFO|old line for the day filter\r\n");
			UFIDA.TelnoVo.TaskManage.LogManager.WriteLogFile("new line from the tray");
			CtrlLogView page = new CtrlLogView();
			// Checking Day first means that checking All afterwards is a real change, so its
			// handler runs.
			Ui.Get<RadioButton>(page, "radioButtonDay").Checked = true;
			Ui.Get<RadioButton>(page, "radioButtonAll").Checked = true;
			string all = Ui.Get<TextBox>(page, "textBox1").Text;
			Assert.Contains("new line from the tray", all);
			// The newer line comes first, so the view shows the log newest first.
			Assert.True(all.IndexOf("new line from the tray") < all.IndexOf("old line for the day filter"));

			// A three-day window excludes the ten-day-old line.
			Ui.Get<NumericUpDown>(page, "numericUpDown1").Value = 3;
			Ui.Get<RadioButton>(page, "radioButtonDay").Checked = true;
			string recent = Ui.Get<TextBox>(page, "textBox1").Text;
			Assert.Contains("new line from the tray", recent);
			Assert.DoesNotContain("old line for the day filter", recent);
		}

		[Fact]
		public void PatchManagementListsFiltersAndDeletes()
		{
			// Publishing 30 days ago puts Kb inside the three-month filter and outside the
			// one-week filter.
			Seed(DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd"));
			CtrlSpManage page = new CtrlSpManage();
			Ui.Get<RadioButton>(page, "radioThreeMonth").Checked = true;
			CheckedListBox list = Ui.Get<CheckedListBox>(page, "lstFile");
			Assert.Equal(new[] { Kb }, list.Items.Cast<string>().ToArray());
			list.SelectedIndex = 0;
			// Selecting the item shows its issuedesc, which SpInfo sets to "desc " plus the name.
			Assert.Equal("desc " + Kb, Ui.Get<RichTextBox>(page, "txtSpInfo").Text);
			Ui.Get<RadioButton>(page, "radioWeek").Checked = true;
			Assert.Empty(list.Items);

			Ui.Get<RadioButton>(page, "radioAll").Checked = true;
			list.SetItemChecked(0, true);
			Ui.Click(page, "btDelete_Click");
			Assert.True(Shown("删除所选补丁包成功！"));
			Assert.Empty(list.Items);
			Assert.False(new SPHandle().IsInDb(Kb));
		}

		[Fact]
		public void RegisteredServerReachesTheDatabase()
		{
			GloableVariables.isActive = false;
			GloableVariables.isFirst = true;
			// The timer is created only when no earlier test has set it.
			if (StartForm.timerInterval == null)
				StartForm.timerInterval = new Timer();
			SettingForm form = new SettingForm();
			form.Show();
			((Button)form.menuBar.Controls[2].Controls[0].Controls[2]).PerformClick();
			CtrlRegServer page = form.ctrlRegServer;
			Ui.Click(page, "btAdd_Click");
			Assert.True(Shown("服务器名称不能为空！"));
			Ui.Get<TextBox>(page, "txtServerName").Text = "APPSRV";
			Ui.Get<ComboBox>(page, "cmbType").SelectedItem = "APP&DB";
			Ui.Click(page, "btAdd_Click");
			Assert.True(page.HasChanged());
			Ui.Click(form, "btOK_Click");
			// OK saves the server, listed as its name followed by its type in parentheses, and
			// clears the page's changed flag.
			Assert.Equal(new[] { "APPSRV(APP&DB)" }, new SPHandle().GetServerListInfo());
			Assert.False(page.HasChanged());
			// Later message boxes, including any prompt raised when the form closes, are answered
			// No.
			Ui.AnswerMessageBoxes(DialogResult.No);
			form.Close();
			form.Dispose();
		}

		[Fact]
		public void SetupVerifyShowsClientThatLacksPatch()
		{
			Seed("2024-03-15");
			// PC3 gets Kb with type SP; the test checks only the first two child nodes, PC1 as
			// installed and PC2 as not.
			TestEnv.Sql("INSERT INTO ClientInfo VALUES('PC3','" + Kb + "','2024-06-01 08:00:00','SP')");
			CtrlSetupVerify page = new CtrlSetupVerify();
			Ui.Click(page, "btRefresh_Click");
			TreeNode patch = Ui.Get<TreeView>(page, "treeVerify").Nodes[0];
			Assert.StartsWith(Kb, patch.Text);
			Assert.Equal("已安装：PC1", patch.Nodes[0].Text);
			Assert.Equal("未安装：PC2", patch.Nodes[1].Text);
		}

		[Fact]
		public void ExportThenImportBringsBackPatchAndRecord()
		{
			Seed("2024-03-15");
			File.WriteAllText(TestEnv.Warehouse + "/" + Kb + ".msi", "patch");
			string folder = Path.Combine(Path.GetTempPath(), "spus-export-" + Guid.NewGuid());
			CtrlExport page = new CtrlExport();
			Ui.Get<TextBox>(page, "txtFolder").Text = folder;
			Ui.Click(page, "btExport_Click");
			Assert.True(Shown("导出成功！"));

			File.Delete(TestEnv.Warehouse + "/" + Kb + ".msi");
			new SPHandle().DeleteSpInfo("'" + Kb + "'");
			// Import must bring back both the warehouse file and the database record that were
			// removed above.
			Ui.Click(page, "btImport_Click");
			Assert.True(Shown("导入成功！"));
			Assert.True(File.Exists(TestEnv.Warehouse + "/" + Kb + ".msi"));
			Assert.True(new SPHandle().IsInDb(Kb));

			// Without spbackup.zip in the folder, import reports the missing backup file instead.
			File.Delete(folder + "/spbackup.zip");
			Ui.Click(page, "btImport_Click");
			Assert.Contains(Ui.Shown, t => t.StartsWith("指定的文件夹不存在补丁备份文件!"));
			Directory.Delete(folder, true);
		}

		[Fact]
		public void LicenceImportPlacesTheChosenFile()
		{
			string chosen = Path.GetTempFileName();
			// Bytes above 127, such as 250, check that the licence file is copied as binary, byte
			// for byte.
			File.WriteAllBytes(chosen, new byte[] { 1, 2, 3, 250 });
			// global:: makes TelnoVo resolve from the root namespace.
			var page = new global::TelnoVo.UserControls.CtrlSpsImport();
			Ui.Click(page, "btImport_Click");
			Assert.True(Shown("请选择授权文件！"));
			Ui.Get<TextBox>(page, "txtFile").Text = chosen;
			Ui.Click(page, "btImport_Click");
			Assert.True(Shown("授权文件导入成功！"));
			Assert.Equal(new byte[] { 1, 2, 3, 250 }, File.ReadAllBytes("/ufidaspus/css/spsinfo.dat"));
			File.Delete("/ufidaspus/css/spsinfo.dat");
			File.Delete(chosen);
		}
	}
}
