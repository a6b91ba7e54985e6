/*
 * Exercises the backup helper end to end by writing small patch files into the warehouse, running
 * one backup or restore entry point, and then checking the resulting archives by entry name.
 * Entries returns sorted names, so no assertion depends on the order in which a zip was written.
 * The tests cover the incremental backup that appends, the one that unzips and rebuilds, direct
 * use of the zip manager, a reflection-loaded database backup, the per-server backup with
 * spinfo.xml, and restoring from a backup folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using UFIDA.TelnoVo;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Xunit;

namespace Spus.Tests
{
	// BackupHelper on a database and patch store made by the install script.
	public class BackupTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so each test starts with the shipped
		/// configuration, a fresh database and empty stores.
		/// </summary>
		public BackupTests()
		{
			TestEnv.ShippedConfig("003_UFIDATelnoVo/SpusConfig.xml");
			TestEnv.FreshDatabase();
			TestEnv.EmptyStores();
		}

		/// <summary>
		/// Sorting the names makes comparisons independent of write order, and the using closes the
		/// archive so a later backup can rewrite the file.
		/// </summary>
		static string[] Entries(string zip)
		{
			using (ZipFile z = new ZipFile(zip))
				return z.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n).ToArray();
		}

		/// <summary>
		/// The content names the patch, so a later check can tell which write an archive entry came
		/// from.
		/// </summary>
		static void Patch(string name)
		{
			File.WriteAllText(TestEnv.Warehouse + "/" + name + ".msi", "patch " + name);
		}

		[Fact]
		public void BackupAfterDownloadAddsOnlyNewFiles()
		{
			Patch("KB-U861-1-20240105-P1001");
			new BackupHelper().BackupNewNew();
			Patch("KB-U861-2-20240210-P1002");
			// Rewriting P1001 after it was backed up checks that the second run adds only the new
			// P1002; the entry read back below must still hold the first content.
			File.WriteAllText(TestEnv.Warehouse + "/KB-U861-1-20240105-P1001.msi", "changed");
			new BackupHelper().BackupNewNew();

			string zip = TestEnv.BackupFolder + "/backup/spbackup.zip";
			Assert.Equal(new[] { "KB-U861-1-20240105-P1001.msi", "KB-U861-2-20240210-P1002.msi" }, Entries(zip));
			using (ZipFile z = new ZipFile(zip))
			using (StreamReader r = new StreamReader(z.GetInputStream(z.GetEntry("KB-U861-1-20240105-P1001.msi"))))
				Assert.Equal("patch KB-U861-1-20240105-P1001", r.ReadToEnd());
			// The same run also writes the database archive, which must hold sp.mdb alone.
			Assert.Equal(new[] { "sp.mdb" }, Entries(TestEnv.BackupFolder + "/backup/dbbackup.zip"));
		}

		// The incremental backup that unzips the archive, over a zero-length archive and then over
		// one with no entries.
		[Fact]
		public void BackupByUnzippingRebuildsAnEmptyArchive()
		{
			string zip = TestEnv.BackupFolder + "/backup/spbackup.zip";
			Directory.CreateDirectory(TestEnv.BackupFolder + "/backup");
			// A zero-length file is not a valid zip, yet BackupNew is expected to end with a
			// readable archive holding the warehouse patch.
			File.WriteAllText(zip, "");
			Patch("KB-U861-1-20240105-P1001");
			new BackupHelper().BackupNew();
			Assert.Equal(new[] { "KB-U861-1-20240105-P1001.msi" }, Entries(zip));

			// Closing a ZipOutputStream with nothing written leaves a valid archive with no
			// entries, which is the second case.
			new ZipOutputStream(File.Create(zip)).Close();
			Patch("KB-U861-2-20240210-P1002");
			new BackupHelper().BackupNew();
			// Both entries are expected even though the archive was emptied, so BackupNew puts
			// P1001 back from the warehouse as well as adding P1002.
			Assert.Equal(new[] { "KB-U861-1-20240105-P1001.msi", "KB-U861-2-20240210-P1002.msi" }, Entries(zip));
		}

		// Appending to an archive keeps what it holds; an update that fails says so.
		[Fact]
		public void AppendKeepsEntriesAndFailedUpdateIsReported()
		{
			Patch("KB-U861-1-20240105-P1001");
			Patch("KB-U861-2-20240210-P1002");
			string zip = TestEnv.BackupFolder + "/append.zip";
			SpusZipManager zipper = new SpusZipManager();
			zipper.AppendFiles(new[] { TestEnv.Warehouse + "/KB-U861-1-20240105-P1001.msi" }, zip);
			zipper.AppendFiles(new[] { TestEnv.Warehouse + "/KB-U861-2-20240210-P1002.msi" }, zip);
			Assert.Equal(new[] { "KB-U861-1-20240105-P1001.msi", "KB-U861-2-20240210-P1002.msi" }, Entries(zip));

			// a patch deleted from the store after it was listed
			Patch("KB-U861-3-20240315-P1003");
			// The FileInfo is taken while the file exists; deleting the file afterwards leaves
			// AddFiles a listed file that is gone, and ThrowsAny accepts any exception type.
			FileInfo listed = new FileInfo(TestEnv.Warehouse + "/KB-U861-3-20240315-P1003.msi");
			Assert.True(listed.Exists);
			File.Delete(listed.FullName);
			Assert.ThrowsAny<Exception>(() => zipper.AddFiles(new[] { listed }, zip, false));
		}

		[Fact]
		public void DatabaseBackupLoadedAsTheWebServiceLoadsIt()
		{
			Assembly dll = Assembly.LoadFrom(TestEnv.Install + "/css/TelnoVoSpBackup.dll");
			object helper = dll.CreateInstance("UFIDA.TelnoVo.BackupHelper");
			// InvokeMember with null arguments calls the parameterless BackupDB on the instance
			// created from the installed library.
			helper.GetType().InvokeMember("BackupDB", BindingFlags.InvokeMethod, null, helper, null);
			Assert.Equal(new[] { "sp.mdb" }, Entries(TestEnv.BackupFolder + "/backup/dbbackup.zip"));
		}

		[Fact]
		public void BackupOfApplicationServersPatches()
		{
			SPHandle h = new SPHandle();
			h.SaveServerInfo(new[] { "APP1", "DB1" }, new[] { "1", "2" });
			h.SPSave(SPHandleTests.SpInfo("KB-U861-1-20240105-P1001", "2024-01-05", "1"));
			// APP1 has the saved patch, while DB1 has one with no published record.
			TestEnv.Sql("INSERT INTO ClientInfo VALUES('APP1','KB-U861-1-20240105-P1001','2024-02-05','SP');"
				+ "INSERT INTO ClientInfo VALUES('DB1','KB-U861-9-20240105-P1009','2024-02-05','SP')");
			// The patch file is placed in the backup folder itself, not in the warehouse.
			File.WriteAllText(TestEnv.BackupFolder + "/KB-U861-1-20240105-P1001.msi", "patch");

			new BackupHelper().Backup();

			// Single fails the test unless exactly one matching archive was written.
			string zip = Directory.GetFiles(TestEnv.BackupFolder, "spbackup_*.zip").Single();
			// Only APP1's patch is expected alongside spinfo.xml; DB1's P1009 is left out.
			Assert.Equal(new[] { "KB-U861-1-20240105-P1001.msi", "spinfo.xml" }, Entries(zip));
			Assert.Contains("KB-U861-1-20240105-P1001", File.ReadAllText(TestEnv.BackupFolder + "/spinfo.xml"));
		}

		[Fact]
		public void RestoreBringsBackStoreAndDatabase()
		{
			SPHandle h = new SPHandle();
			h.SPSave(SPHandleTests.SpInfo("KB-U861-1-20240105-P1001", "2024-01-05", "1"));
			Patch("KB-U861-1-20240105-P1001");
			new BackupHelper().BackupNewNew();

			// DeleteSpInfo takes the names already quoted, as a comma-separated list.
			h.DeleteSpInfo("'KB-U861-1-20240105-P1001'");
			File.Delete(TestEnv.Warehouse + "/KB-U861-1-20240105-P1001.msi");
			new BackupHelper().Restore(TestEnv.BackupFolder + "/backup");

			Assert.True(File.Exists(TestEnv.Warehouse + "/KB-U861-1-20240105-P1001.msi"));
			Assert.True(new SPHandle().IsInDb("KB-U861-1-20240105-P1001"));

			File.Delete(TestEnv.BackupFolder + "/backup/dbbackup.zip");
			// With the database archive gone, restore throws; StartsWith allows extra text after
			// the fixed message.
			Exception e = Assert.Throws<Exception>(() => new BackupHelper().Restore(TestEnv.BackupFolder + "/backup"));
			Assert.StartsWith("指定的文件夹不存在补丁配置信息备份文件!", e.Message);
		}
	}
}
