/*
 * Tests SPHandle against a database that is fresh for each test. The tests save, filter and delete
 * published patches, read client install records, and store server and setting entries. SpInfo
 * builds the spinfo XML that SPSave takes, and the other test classes reuse it. The caller chooses
 * the name, issue time and install site, and every other attribute is fixed, including issuedesc
 * "desc <name>", which later checks read back.
 */
using System.Collections;
using System.Data;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Xunit;

namespace Spus.Tests
{
	// SPHandle on a fresh sp.mdb made by install.sh, through the OleDb stand-in.
	public class SPHandleTests
	{
		public SPHandleTests() { TestEnv.FreshDatabase(); }

		public static string SpInfo(string name, string time, string site)
		{
			// spid comes from the name's hash code, so repeated saves of one name within a run
			// carry the same id.
			return "<spinfo spid='" + name.GetHashCode() + "' spname='" + name + "' productline='U8' version='8.61' modules='GL' lang='zh-CN' "
				+ "sptype='1' installtype='2' installsite='" + site + "' ishotfix='0' iscommon='1' companyname='' "
				+ "spurl='http://127.0.0.1/UfidaSpusWarehouse/" + name + ".msi|ftp://127.0.0.1/" + name + ".msi' issuetime='" + time + "' "
				+ "issuedesc='desc " + name + "' spstate='11' problemid='P1' problemdesc='problem' relysp=''/>";
		}

		[Fact]
		public void SaveDownloadedPatchAndMarkSupersededOnes()
		{
			SPHandle h = new SPHandle();
			Assert.True(h.AlterDB());
			Assert.True(h.SPSave(SpInfo("CP-U861-1-20240101-P1", "2024-01-01", "1")));
			Assert.True(h.SPSave(SpInfo("KB-U861-1-20240201-P2", "2024-02-01", "1")));
			// A lower-case name is still found, while a name differing in its sequence is not.
			Assert.True(h.IsInDb("cp-u861-1-20240101-p1"));
			Assert.False(h.IsInDb("CP-U861-9-20240101-P1"));

			// a newer CP patch for the same problem supersedes the older one
			Assert.True(h.SPSave(SpInfo("CP-U861-2-20240301-P1", "2024-03-01", "1")));
			ArrayList list = h.GetPublishedSpList(true, true, "", "");
			Assert.Equal(new[] { "KB-U861-1-20240201-P2", "CP-U861-2-20240301-P1" }, list.ToArray());

			// saving again overwrites
			Assert.True(h.SPSave(SpInfo("KB-U861-1-20240201-P2", "2024-02-02", "13")));
			DataSet ds = h.GetSpPublishInfo("'KB-U861-1-20240201-P2'");
			Assert.Single(ds.Tables[0].Rows);
			Assert.Equal("13", ds.Tables[0].Rows[0]["installsite"].ToString());
			// publishsite holds the file name that ends the patch's spurl.
			Assert.Equal("KB-U861-1-20240201-P2.msi", ds.Tables[0].Rows[0]["publishsite"]);
		}

		[Fact]
		public void PublishedListFiltersAndDeletes()
		{
			SPHandle h = new SPHandle();
			h.SPSave(SpInfo("CP-U861-1-20240101-P1", "2024-01-01", "1"));
			h.SPSave(SpInfo("KB-U861-1-20240201-P2", "2024-02-01", "1"));
			h.SPSave(SpInfo("KB-U861-2-20240401-P3", "2024-04-01", "1"));

			// The two flags choose CP and KB patches, and the last two arguments are optional
			// start and end issue times; an empty string leaves that side open.
			Assert.Equal(new[] { "CP-U861-1-20240101-P1" }, h.GetPublishedSpList(true, false, "", "").ToArray());
			Assert.Equal(2, h.GetPublishedSpList(false, true, "", "").Count);
			Assert.Equal(new[] { "KB-U861-1-20240201-P2" }, h.GetPublishedSpList(false, true, "2024-01-15", "2024-03-01").ToArray());
			Assert.Equal(new[] { "KB-U861-2-20240401-P3" }, h.GetPublishedSpList(false, true, "2024-03-01", "").ToArray());
			// An end equal to CP-1's own issue day still includes CP-1, so the end bound is
			// inclusive.
			Assert.Equal(new[] { "CP-U861-1-20240101-P1" }, h.GetPublishedSpList(true, false, "", "2024-01-01").ToArray());
			Assert.Equal(2, h.GetPublishedSpList(true, true, "", "2024-02-01").Count);

			Assert.Equal(2, h.GetSpPublishInfo("'CP-U861-1-20240101-P1','KB-U861-2-20240401-P3'").Tables[0].Rows.Count);
			Assert.True(h.DeleteSpInfo("'CP-U861-1-20240101-P1','KB-U861-2-20240401-P3'"));
			// The second delete returns false because the row is already gone.
			Assert.False(h.DeleteSpInfo("'CP-U861-1-20240101-P1'"));
			h.SPDelete("KB-U861-1-20240201-P2");
			Assert.Empty(h.GetPublishedSpList(true, true, "", ""));
		}

		[Fact]
		public void ClientInstallRecords()
		{
			// PC1 has a KB row of type SP|KB and an ERP row, and PC2 has only the marker text.
			TestEnv.Sql("INSERT INTO ClientInfo VALUES('PC1','KB-U861-1-20240201-P2','2024-02-05','SP|KB');"
				+ "INSERT INTO ClientInfo VALUES('PC1','U8ERP-1','2024-02-05','SP');"
				+ "INSERT INTO ClientInfo VALUES('PC2','该客户端没有安装补丁！','2024-02-06','KB')");
			SPHandle h = new SPHandle();
			h.SPSave(SpInfo("KB-U861-1-20240201-P2", "2024-02-01", "1"));

			Assert.Equal("PC1|PC2", h.GetAllClientName());
			// Lookup ignores case, and PC1's ERP row is left out, leaving one row.
			ClientInfoData one = h.GetClientInfo("pc1");
			Assert.Single(one.Tables["ClientInfo"].Rows);
			ClientInfoData some = h.GetClientInfo(new[] { "PC1", "PC2" });
			Assert.Equal(2, some.Tables["ClientInfo"].Rows.Count);
			Assert.Equal("SP|KB", some.Tables["ClientInfo"].Rows[0]["clienttype"]);

			DataTable joined = h.GetClientSPInfo().Tables[0];
			Assert.Single(joined.Rows);
			// The join matches only the KB row, because it is the only client patch with a
			// published record.
			Assert.Equal("desc KB-U861-1-20240201-P2", joined.Rows[0]["publishdesc"]);
			Assert.Equal("PC1", h.GetClientWithSp("KB-U861-1-20240201-P2", "KB"));
			// PC2 counts for type KB even though it has no patch.
			Assert.Equal("PC1|PC2", h.GetAllClientByType("KB"));
		}

		[Fact]
		public void RegisteredServersAndSettings()
		{
			SPHandle h = new SPHandle();
			Assert.True(h.SaveServerInfo(new[] { "APP1", "DB1" }, new[] { "1", "2" }));
			// Saving replaces the whole list: DB1 is gone, and types 1 and 3 show as APP and
			// APP&DB.
			Assert.True(h.SaveServerInfo(new[] { "APP1", "BOTH" }, new[] { "1", "3" }));
			Assert.Equal(new[] { "APP1(APP)", "BOTH(APP&DB)" }, h.GetServerListInfo());
			Assert.True(h.DeleteServerInfo());
			// After deletion, the list is a single empty string rather than empty.
			Assert.Equal(new[] { "" }, h.GetServerListInfo());

			Assert.True(h.SaveSettingInfo("ClientAutoDownload", "1"));
			Assert.True(h.SaveSettingInfo("ClientAutoDownload", "0"));
			// The second save overwrites the first, and the key lookup ignores case; a missing key
			// gives an empty string.
			Assert.Equal("0", h.GetSettingInfo("clientautodownload"));
			Assert.Equal("", h.GetSettingInfo("missing"));
		}
	}
}
