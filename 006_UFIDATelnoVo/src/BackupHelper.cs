/*
 * Backs up and restores patch packages and their configuration database, using SPHandle for paths
 * and lookups, SpusZipManager for archives and LogManager for logging. The older Backup path
 * collects patch names per application server, writes their publish info as spinfo.xml and zips
 * the .msi files together with it into an archive named by timestamp. The incremental paths write
 * a fixed spbackup.zip for the storage folder and a fixed dbbackup.zip for the database file, both
 * under a "backup" subfolder of the backup path. Restore expects exactly those two archive names
 * in the folder it is given. Each method creates its own SPHandle and SpusZipManager, so calls
 * share nothing but the file system.
 */
namespace UFIDA.TelnoVo
{
    using System;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.IO;
    using UFIDA.TelnoVo.TelnoVoDbAccess;

	/// <summary>
	/// SPBackup 的实现类。
	/// </summary>
    public class BackupHelper
    {
        public BackupHelper()
        {
        }
        #region 自己调自己的公共方法
        /// <summary>
        /// 备份的公共方法
        /// </summary>
        public void Backup(string[] serverList)
        {
            try
            {
                string reFileName = "spinfo.xml";
                SPHandle spHandle = new SPHandle();
                string fileBackupPath = spHandle.GetSpBackupPath();
                // Three accumulators are built in one pass and each is trimmed differently below:
                // pfSpName as "|a|b" of patch names, sSpName as ",'a','b'" for a quoted name list,
                // and pSpName as "path\a.msi|path\b.msi|" with a trailing separator.
                string pSpName = "";
                string sSpName = "";
                string pfSpName = "";
                ClientInfoData spAllInfo;

                // Empty server names are skipped, so the {""} fallback from the parameterless
                // overload backs up nothing.
                foreach (string serverName in serverList)
                {
                    if (serverName.Length > 0)
                    {
                        spAllInfo = new ClientInfoData();
                        spAllInfo = spHandle.GetClientInfo(serverName);
                        // Each ClientInfo row contributes one patch name; a server with no rows
                        // adds nothing to the three lists.
                        int count = spAllInfo.Tables["ClientInfo"].Rows.Count;
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                string spName = spAllInfo.Tables["ClientInfo"].Rows[i]["spname"].ToString().Trim();
                                pfSpName = pfSpName + "|" + spName;
                                string fileStr = "";
                                //file文件名
                                fileStr = string.Format(fileBackupPath + @"\{0}.msi", spAllInfo.Tables["ClientInfo"].Rows[i]["spname"].ToString().Trim());
                                sSpName = sSpName + ",'" + spName + "'";
                                pSpName = pSpName + fileStr + "|";
                            }
                        }
                    }
                }
                // Runs only when at least one patch name was found across all servers; otherwise
                // neither spinfo.xml nor an archive is written.
                if (pSpName != "")
                {
                    // Drops the leading comma, so ",'a','b'" becomes "'a','b'".
                    sSpName = sSpName.Substring(1);
                    // Because pSpName ends with "|", two paths split into three elements with an
                    // empty last one, and that slot is reused below for the spinfo.xml path.
                    string[] backUpFileName = pSpName.Split('|');
                    string[] spName = pfSpName.Split('|');
                    spAllInfo = new ClientInfoData();
                    spAllInfo = spHandle.GetClientInfo(pfSpName.Substring(1).Split('|'));
                    DataSet spPublishInfo = new DataSet();
                    // The publish info for the quoted name list must come back with at least one
                    // table, otherwise the method throws before any archive is created.
                    spPublishInfo = spHandle.GetSpPublishInfo(sSpName);
                    if (spPublishInfo != null && spPublishInfo.Tables.Count >= 1)
                    {
                        // WriteSchema stores the table schema in spinfo.xml along with the rows,
                        // so the data can be read back with its column types.
                        spPublishInfo.WriteXml(fileBackupPath + "\\" + reFileName, System.Data.XmlWriteMode.WriteSchema);
                    }
                    else
                    {
                        throw new Exception("获取补丁信息是出错！");
                    }
                    // Fills the empty trailing slot, so for patches a and b the list becomes
                    // a.msi, b.msi and spinfo.xml, all zipped into one archive.
                    backUpFileName[backUpFileName.Length - 1] = fileBackupPath + "\\" + reFileName;

                    //开始备份
                    string zipFileName = fileBackupPath + "\\" + DateTime.Now.ToString("'spbackup_'yyyyMMddHHmmss'.zip'");
                    // The name uses the 24-hour "HH" format, so only a run in the same second gets
                    // the same name, and the earlier archive is then deleted.
                    if (File.Exists(zipFileName))
                        File.Delete(zipFileName);
                    // ZipFiles throws as soon as a listed .msi file is not found in the backup
                    // path.
                    SpusZipManager zipManager = new SpusZipManager();
                    zipManager.ZipFiles(backUpFileName, zipFileName);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Builds the server list from GetServerListInfo. It keeps only entries that contain "(APP"
        /// after at least one character and cuts each at its first "(": "SRV1(APP)" gives "SRV1",
        /// while "(APP)x" and "SRV2(DB)" are dropped.
        /// </summary>
        public void Backup()
        {
            try
            {
                SPHandle spHandle = new SPHandle();
                string[] tempNameInfo = spHandle.GetServerListInfo();
                string tempServerName = "";
                // Defaults to a single empty name, so when no entry matches, Backup(string[])
                // still runs but finds no servers.
                string[] tempnameList = new string[] { "" };
                string serverNameString = "";
                foreach (string name in tempNameInfo)
                {
                    if (name.Length > 0)
                    {
                        if (name.IndexOf("(APP") > 0)
                            serverNameString = serverNameString + '|' + name.Substring(0, name.IndexOf("("));
                    }
                }
                if (serverNameString.Length > 0)
                {
                    // Removes the leading "|" before the string is split into names.
                    serverNameString = serverNameString.Substring(1);

                    tempnameList = serverNameString.Split('|');
                }
                Backup(tempnameList);
            }
            catch (Exception e)
            {
                throw e;
            }

        }
        #endregion

        #region 增量备份的改造（存储区和数据库分开）
        /// <summary>
        /// Incremental backup. Storage-folder files are merged into spbackup.zip by file name, and
        /// the database file is zipped into dbbackup.zip again on every call.
        /// </summary>
        public void BackupNew()
        {
            // Declared outside the try so the finally block can remove the extraction folder
            // whether or not the merge succeeded. It stays empty when nothing is extracted, and
            // Directory.Exists("") returns false.
            string tempFolder = "";

            try
            {
                SPHandle spHandle = new SPHandle();
                string spbackuppath = spHandle.GetSpBackupPath();

                // Each folder is created on demand. The storage folder is created even when it
                // would be empty, so GetFiles below returns an empty array rather than throwing.
                if (!Directory.Exists(spbackuppath))
                    Directory.CreateDirectory(spbackuppath);

                spbackuppath = Path.Combine(spbackuppath, "backup");
                if (!Directory.Exists(spbackuppath))
                    Directory.CreateDirectory(spbackuppath);

                string spPath = spHandle.GetSpStoragePath();
                if (!Directory.Exists(spPath))
                    Directory.CreateDirectory(spPath);

                string spDbPath = spHandle.GetSpDbPath();

                string zipSpFile = Path.Combine(spbackuppath, "spbackup.zip");
                string zipDBFile = Path.Combine(spbackuppath, "dbbackup.zip");

                LogManager.WriteLogFile("TelnoVoSpBackup:ZipSpFile:" + zipDBFile);
                LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:" + zipDBFile);

                // Stays {""} unless one of the branches below fills it.
                string[] sourcefiles = new string[] { "" };
                string[] dfiles = new string[] { spDbPath };

                SpusZipManager zipManager = new SpusZipManager();
                DirectoryInfo spFolder = new DirectoryInfo(spPath);
                FileInfo[] sourceFiles = spFolder.GetFiles();

                string targetfiles = "";
                string targetfilesname = "";
                string sourceFilesString = "";

                // targetfilesname becomes "|a|b" and sourceFilesString "S\a|S\b|". Both are built
                // in the same order, so index i of either split refers to the same file.
                foreach (FileInfo file in sourceFiles)
                {
                    targetfilesname += "|" + file.Name;
                    sourceFilesString += file.FullName + "|";
                }

                string tempfilename = "";
                string temptargetfilename = "";
                // With an empty storage folder the storage archive is left as it is, and only the
                // database is zipped.
                if (targetfilesname.Length > 0)
                {
                    if (File.Exists(zipSpFile))
                    {
                        FileInfo backfile = new FileInfo(zipSpFile);
                        // A zero-length archive is treated as if there were no previous backup: it
                        // is deleted and every storage file is backed up afresh.
                        if (backfile.Length == 0)
                        {
                            //重新完整备份
                            //清空
                            File.Delete(zipSpFile);
                            sourcefiles = sourceFilesString.Substring(0, sourceFilesString.Length - 1).Split('|');
                        }
                        else
                        {
                            LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:开始解压缩sp");
                            //解压缩原有文件
                            tempFolder = spbackuppath + "\\" + Guid.NewGuid().ToString().Replace("-", "");
                            if (!Directory.Exists(tempFolder))
                            {
                                Directory.CreateDirectory(tempFolder);
                                zipManager.UnZipFile(zipSpFile, tempFolder);
                            }
                            LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:删除原有备份");

                            //清空
                            File.Delete(zipSpFile);
                            // Both archives are deleted only after the old storage entries have
                            // been extracted to the temporary folder. The database archive is
                            // rebuilt at the end in any case.
                            File.Delete(zipDBFile);
                            LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:排除已经备份的补丁");
                            //获取已备份补丁，排除相关补丁
                            DirectoryInfo backupFolder = new DirectoryInfo(tempFolder);
                            FileInfo[] backupFiles = backupFolder.GetFiles();

                            foreach (FileInfo file in backupFiles)
                            {
                                tempfilename += "|" + file.Name;
                                temptargetfilename += file.FullName + "|";
                            }

                            //过滤重复数据
                            string[] strSource = targetfilesname.Substring(1).Split('|');
                            // strSource holds bare names and strTarget the matching full paths,
                            // aligned by index. For example, storage {a.msi, b.msi} with a.msi
                            // already backed up gives targetfiles "S\b.msi|".
                            string[] strTarget = sourceFilesString.Substring(0, sourceFilesString.Length - 1).Split('|');

                            for (int i = 0; i < strSource.Length; i++)
                            {
                                // Matches whole names, ignoring case, against "|name1|name2|", so
                                // "a" does not count as backed up because "ab" is.
                                if ((tempfilename + "|").IndexOf("|" + strSource[i] + "|", StringComparison.CurrentCultureIgnoreCase) < 0)
                                {
                                    targetfiles += strTarget[i] + "|";
                                }
                            }
                            LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:组织最终的补丁文件");
                            //备份补丁（原有备份中没有文件时跳过）
                            if (tempfilename.Length > 0)
                            {
                                // Every previously backed-up file from the temporary folder is
                                // added back, so the rebuilt archive holds the old entries plus
                                // the new files. For a name present in both places, the extracted
                                // old copy is used rather than the storage copy.
                                string[] backupSource = tempfilename.Substring(1).Split('|');
                                string[] backupTarget = temptargetfilename.Substring(0, temptargetfilename.Length - 1).Split('|');
                                for (int i = 0; i < backupSource.Length; i++)
                                {
                                    targetfiles += backupTarget[i] + "|";
                                }
                            }

                            if (targetfiles.Length > 0)
                            {
                                // Drops the trailing "|" so that the split yields no empty path.
                                targetfiles = targetfiles.Substring(0, targetfiles.Length - 1);
                                sourcefiles = targetfiles.Split('|');
                            }
                        }
                    }
                    else
                    {
                        // With no previous archive, every storage file is backed up.
                        targetfiles = sourceFilesString.Substring(0, sourceFilesString.Length - 1);
                        sourcefiles = targetfiles.Split('|');
                    }

                    LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:开始压缩sp");
                    //压缩存储区
                    zipManager.ZipFiles(sourcefiles, zipSpFile);
                }
                // Runs whether or not the storage archive was touched. ZipFiles recreates the
                // archive, so it holds only the current database file.
                LogManager.WriteLogFile("TelnoVoSpBackup:ZipDBFile:开始压缩db");
                //压缩数据库
                zipManager.ZipFiles(dfiles, zipDBFile);

            }
            catch (Exception e)
            {
                LogManager.WriteLogFile("BackupHelper.cs" + e.ToString());
                throw e;
            }
            finally
            {
                // Runs after both success and failure. UnZipFile drops entry paths, so the folder
                // holds only flat files; deleting them empties it before the folder itself is
                // removed.
                if (Directory.Exists(tempFolder))
                {
                    //删除temp缓存文件
                    DirectoryInfo tempFolderInfo = new DirectoryInfo(tempFolder);
                    foreach (FileInfo file in tempFolderInfo.GetFiles())
                    {
                        file.Delete();
                    }

                    tempFolderInfo.Delete();
                }
            }
        }

        /// <summary>
        /// Uses the same folders and archive names as BackupNew, but updates both archives in place
        /// through AddFiles. Storage files whose names are already in spbackup.zip are skipped,
        /// while the database file is always written.
        /// </summary>
        public void BackupNewNew()
        {
            try
            {
                SPHandle spHandle = new SPHandle();
                string spbackuppath = spHandle.GetSpBackupPath();

                if (!Directory.Exists(spbackuppath))
                    Directory.CreateDirectory(spbackuppath);

                spbackuppath = Path.Combine(spbackuppath, "backup");
                if (!Directory.Exists(spbackuppath))
                    Directory.CreateDirectory(spbackuppath);

                string spPath = spHandle.GetSpStoragePath();
                if (!Directory.Exists(spPath))
                    Directory.CreateDirectory(spPath);

                string spDbPath = spHandle.GetSpDbPath();

                string zipSpFile = Path.Combine(spbackuppath, "spbackup.zip");
                string zipDBFile = Path.Combine(spbackuppath, "dbbackup.zip");

                SpusZipManager zipManager = new SpusZipManager();
                DirectoryInfo spFolder = new DirectoryInfo(spPath);
                FileInfo[] sourceFiles = spFolder.GetFiles();
                //备份存储区
                zipManager.AddFiles(sourceFiles, zipSpFile, false);
                //备份数据库
                zipManager.AddFiles(new FileInfo[] { new FileInfo(spDbPath)}, zipDBFile, true);
            }
            catch (Exception e)
            {
                LogManager.WriteLogFile("BackupHelper.cs" + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// Rewrites only dbbackup.zip from the current database file and leaves the storage archive
        /// untouched.
        /// </summary>
        public void BackupDB()
        {
            try
            {
                // Reports entry both to an attached debugger and to the log file.
                OutputDebugString("BackupHelper.BackupDB:进入。");

                LogManager.WriteLogFile("BackupHelper.BackupDB:进入。");

                SPHandle spHandle = new SPHandle();
                string spbackuppath = spHandle.GetSpBackupPath();
                if (!Directory.Exists(spbackuppath))
                {
                    Directory.CreateDirectory(spbackuppath);
                }

                spbackuppath += "\\backup";
                if (!Directory.Exists(spbackuppath))
                {
                    Directory.CreateDirectory(spbackuppath);
                }

                string spDbPath = spHandle.GetSpDbPath();
                string zipDBFile = spbackuppath + "\\dbbackup.zip";
                if (File.Exists(zipDBFile))
                {
                    FileInfo fileInfo = new FileInfo(zipDBFile);
                    if (fileInfo.Length == 0)
                    {
                        File.Delete(zipDBFile);
                    }
                }

                string[] dfiles = new string[]{spDbPath};
                SpusZipManager zipManager = new SpusZipManager();
                //备份数据库
                zipManager.ZipFiles(dfiles, zipDBFile);
            }
            catch (Exception e)
            {
                LogManager.WriteLogFile("BackupHelper.BackupDB:" + e.ToString());
                OutputDebugString("BackupHelper.BackupDB:" + e.Message + ">>>" + e.StackTrace);
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Expects the layout BackupNew writes. Both archives are checked before anything changes,
        /// so a missing one aborts without touching storage or the database.
        /// </summary>
        public void Restore(string backupFolder)
        {
            try
            {
                if (!Directory.Exists(backupFolder))
                {
                    throw new Exception(string.Format("指定的备份文件夹不存在!\n{0}",backupFolder));
                }

                DirectoryInfo folderInfo = new DirectoryInfo(backupFolder);

                string zipSpFile = folderInfo.FullName+"\\spbackup.zip";
                if (!File.Exists(zipSpFile))
                {
                    throw new Exception(string.Format("指定的文件夹不存在补丁备份文件!\n{0}", zipSpFile));
                }

                string zipDBFile = folderInfo.FullName+"\\dbbackup.zip";
                if (!File.Exists(zipDBFile))
                {
                    throw new Exception(string.Format("指定的文件夹不存在补丁配置信息备份文件!\n{0}", zipDBFile));
                }

                SPHandle spHandle = new SPHandle();

                //准备还原

                SpusZipManager zipManager = new SpusZipManager();

                string spPath = spHandle.GetSpStoragePath();
                string spDbFileName = spHandle.GetSpDbPath();//含文件名
                // The database archive holds only a bare file name, so it is extracted into the
                // folder of the current database file.
                string spDbPath = new FileInfo(spDbFileName).DirectoryName;

                // Storage files with the same name as an archive entry are replaced; files not in
                // the archive stay.
                zipManager.UnZipFile(zipSpFile, spPath);

                // The current database is first copied to name.<yyyyMMddHHmmss>.bak, so it
                // survives if extraction fails. File.Copy without overwrite throws if that name
                // already exists.
                File.Copy(spDbFileName, spDbFileName + DateTime.Now.ToString("'.'yyyyMMddHHmmss'.bak'"));
                File.Delete(spDbFileName);

                zipManager.UnZipFile(zipDBFile, spDbPath);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Windows API函数
        /// </summary>
        [DllImport("kernel32", EntryPoint="OutputDebugString")]			
        public static extern void OutputDebugString(string lpOutputString);	
    }
}
