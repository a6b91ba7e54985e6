/*
 * Wraps SharpZipLib to build, extract, list and update flat zip archives: every entry is stored
 * and extracted under its bare file name, without directory parts. ZipFiles writes a new archive
 * as a stream, and UnZipFile reads entries back one after another. AddFiles edits an archive in
 * place through a ZipFile update, and AppendFiles calls it once the archive exists. The class
 * holds no state; each call opens and closes its own streams.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

namespace UFIDA.TelnoVo
{
    /// <summary>
    /// 压缩组件实用函数库
    /// </summary>
    public class SpusZipManager
    {
        #region 构造函数

        public SpusZipManager()
        {

        }

        #endregion

        #region 压缩

        /// <summary>
        /// 压缩多个文件,未采用事务机制
        /// </summary>
        /// <param name="sourceFile">被压缩的文件名数组（包括全路径）</param>
        /// <param name="zipedFile">压缩后的新文件名（包括全路径）</param>
        public void ZipFiles(string[] sourceFile, string zipedFile)
        {
            // Declared outside the try so the catch can close whichever streams were open when a
            // failure happened.
            ZipOutputStream zipOutputStream = null;
            FileStream fs = null;
            try
            {
                string[] filenames = sourceFile;
                //创建文件流
                FileStream fileStream = File.Create(zipedFile);
                //创建压缩文件流
                zipOutputStream = new ZipOutputStream(fileStream);
                //依次处理参数数组里的每一个文件
                foreach (string file in filenames)
                {
                    // A missing source throws after the archive is already created, leaving it
                    // partly written; the catch below closes the streams.
                    if (!File.Exists(file))
                    {
                        throw new Exception("没找到文件：" + file);
                    }
                    //创建一个压缩项，取路径的一部分作为在压缩包中的文件名，压缩项之间用目录分隔符相连
                    ZipEntry zipEntry = new ZipEntry(Path.GetFileName(file));
                    zipOutputStream.PutNextEntry(zipEntry);
                    //设置压缩等级
                    zipOutputStream.SetLevel(6);
                    //创建文件流，读取文件内容到压缩文件流
                    fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    // Copies in 10240-byte chunks until the running total reaches the file length:
                    // 25000 bytes are read as 10240, 10240 and 4520. An empty file writes a
                    // zero-length first chunk and skips the loop.
                    int count;
                    byte[] buffer = new byte[10240];
                    //写文件到压缩包中，一个一个文件处理直到压缩完毕
                    count = fs.Read(buffer, 0, buffer.Length);
                    zipOutputStream.Write(buffer, 0, count);
                    while (count < fs.Length)
                    {
                        int i = fs.Read(buffer, 0, buffer.Length);
                        zipOutputStream.Write(buffer, 0, i);
                        count += i;
                    }
                    fs.Close();
                }
                //关闭压缩流
                zipOutputStream.Finish();
                // Finish writes the zip central directory, which the archive needs before it can
                // be read back.
                zipOutputStream.Close();
            }
            catch (Exception e)
            {
                if (fs != null) fs.Close();
                if (zipOutputStream != null) zipOutputStream.Close();
                throw e;
            }
        }
        #endregion

        #region 解压
        /// <summary>
        /// 解压多个文件
        /// </summary>
        /// <param name="zipedFile">压缩后的新文件名（包括全路径）</param>
        /// <param name="testPath">解压后新文件所在的文件夹(相对路径)+"\\"</param>
        public void UnZipFile(string zipedFile, string testPath)
        {
            // Directory parts of entry names are dropped, so every file lands directly in
            // testPath, and a later entry with the same file name replaces an earlier one.
            ZipInputStream s = null;
            FileStream streamWriter = null;
            try
            {
                //目标目录是否存在，不存在则新建
                if (!Directory.Exists(testPath))
                {
                    Directory.CreateDirectory(testPath);
                }
                //打开压缩包，获取其中保存的文件
                s = new ZipInputStream(File.OpenRead(zipedFile));
                string filename = "";
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    //依次处理每一文件，直到处理完毕
                    filename = Path.GetFileName(theEntry.Name);
                    string newFile = testPath + @"\" + filename;
                    // An existing target file is deleted and created again rather than appended
                    // to.
                    if (File.Exists(newFile))
                    {
                        File.Delete(newFile);
                    }
                    // Directory entries have an empty file name and are skipped; for them newFile
                    // names testPath itself, which File.Exists reports as absent.
                    if (filename != "")
                    {
                        //创建解压目标文件
                        streamWriter = File.Create(newFile);
                        // Reads until the entry's data is used up and Read returns 0, so the entry
                        // size is never needed.
                        int size;
                        byte[] data = new byte[10240];
                        //写数据到目标解压文件中
                        size = s.Read(data, 0, data.Length);
                        while (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                            size = s.Read(data, 0, data.Length);
                        }
                        streamWriter.Close();
                    }
                }
                //关闭压缩文件流
                s.Close();
            }
            catch (Exception e)
            {
                if (streamWriter != null) streamWriter.Close();
                if (s != null) s.Close();
                throw e;
            }
        }
        /// <summary>
        /// 从压缩文件中解压特定文件到指定位置
        /// </summary>
        /// <param name="zipedFile">压缩后的新文件名（包括全路径）</param>
        /// <param name="testPath">解压后新文件所在的文件夹(相对路径)+"\\"</param>
        /// <param name="fileName">解压缩的文件名</param>
        public void UnZipFile(string zipedFile, string testPath, string fileName)
        {
            // Extracts every entry whose bare file name matches fileName. If none matches, nothing
            // is written and no error is raised.
            try
            {
                //目标目录是否存在，不存在则新建
                if (!Directory.Exists(testPath))
                {
                    Directory.CreateDirectory(testPath);
                }
                //打开压缩包，获取其中保存的文件
                ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile));
                string filename = "";
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    //依次处理每一文件，直到处理完毕
                    filename = Path.GetFileName(theEntry.Name);
                    string newFile = testPath + @"\" + filename;
                    // ToUpper on both sides makes the match ignore case, so "A.MSI" selects an
                    // entry named "a.msi".
                    if (fileName.ToUpper() != filename.ToUpper())
                    {
                        continue;
                    }
                    if (File.Exists(newFile))
                    {
                        File.Delete(newFile);
                    }
                    if (filename != "")
                    {
                        //创建解压目标文件
                        FileStream streamWriter = File.Create(newFile);
                        int size;
                        byte[] data = new byte[10240];
                        //写数据到目标解压文件中
                        size = s.Read(data, 0, data.Length);
                        while (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                            size = s.Read(data, 0, data.Length);
                        }
                        streamWriter.Close();
                    }
                }
                //关闭压缩文件流
                s.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion
        #region 查看文件

        /// <summary>
        /// 压缩包是否有文件
        /// </summary>
        /// <param name="zipedFile">压缩后的新文件名（包括全路径）</param>
        public string GetZipFiles(string zipedFile)
        {
            // Returns the bare entry names joined by commas, such as "a.msi,b.msi", or "" for an
            // archive with no entries. A directory entry adds an empty name between two commas.
            try
            {
                //打开压缩包，获取其中保存的文件
                ZipInputStream s = new ZipInputStream(File.OpenRead(zipedFile));
                string filename = "";
                string filelist = "";

                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    //依次处理每一文件，直到处理完毕
                    filename = Path.GetFileName(theEntry.Name);
                    filelist = filelist + "," + filename;
                }

                if (filelist.Length > 0)
                {
                    filelist = filelist.Substring(1);
                }

                //关闭压缩文件流
                s.Close();
                return filelist;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        #region 压缩（追加）

        /// <summary>
        /// 压缩（压到现有的文件当中）
        /// </summary>
        public void AppendFiles(string[] sourceFile, string zipedFile)
        {
            ZipOutputStream zipOutputStream = null;
            FileStream fs = null;
            try
            {
                //创建文件流
                FileStream fileStream;
                // Without an existing archive, this branch writes a new one the same way ZipFiles
                // does.
                if (File.Exists(zipedFile) == false)
                {
                    fileStream = File.Create(zipedFile);
                }
                else
                {
                    // An existing archive keeps its entries: the files are added to it in place,
                    // replacing entries of the same name.
                    foreach (string file in sourceFile)
                    {
                        // Every source is checked before AddFiles runs, so a missing file aborts
                        // with the archive unchanged; AddFiles alone would skip that file without
                        // error.
                        if (!File.Exists(file))
                        {
                            throw new Exception("没找到文件：" + file);
                        }
                    }
                    AddFiles(Array.ConvertAll(sourceFile, file => new FileInfo(file)), zipedFile, true);
                    return;
                }
                //创建压缩文件流
                zipOutputStream = new ZipOutputStream(fileStream);
                //依次处理参数数组里的每一个文件
                foreach (string file in sourceFile)
                {
                    if (!File.Exists(file))
                    {
                        throw new Exception("没找到文件：" + file);
                    }

                    //创建一个压缩项，取路径的一部分作为在压缩包中的文件名，压缩项之间用目录分隔符相连
                    ZipEntry zipEntry = new ZipEntry(Path.GetFileName(file));
                    zipOutputStream.PutNextEntry(zipEntry);
                    //设置压缩等级
                    zipOutputStream.SetLevel(6);
                    //创建文件流，读取文件内容到压缩文件流
                    fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    int count;
                    byte[] buffer = new byte[10240];
                    //写文件到压缩包中，一个一个文件处理直到压缩完毕
                    count = fs.Read(buffer, 0, buffer.Length);
                    zipOutputStream.Write(buffer, 0, count);
                    while (count < fs.Length)
                    {
                        int i = fs.Read(buffer, 0, buffer.Length);
                        zipOutputStream.Write(buffer, 0, i);
                        count += i;
                    }
                    fs.Close();
                }
                //关闭压缩流
                zipOutputStream.Finish();
                zipOutputStream.Close();
            }
            catch (Exception e)
            {
                if (fs != null) fs.Close();
                if (zipOutputStream != null) zipOutputStream.Close();
                throw e;
            }
        }

        #endregion

        #region 压缩（修改为增量备份）
        /// <summary>
        /// Opens the archive or creates it, then adds files under their bare names in one
        /// BeginUpdate/CommitUpdate batch. With overwrite false, a file is skipped when its
        /// lowercased name equals a lowercased entry name, so "A.MSI" is not added next to "a.msi".
        /// An entry stored under a folder path never matches a bare name. Files that do not exist
        /// are skipped without error.
        /// </summary>
        public void AddFiles(FileInfo[] sourceFiles, string zipFile, bool overwrite)
        {
            FileInfo zipInfo = new FileInfo(zipFile);

            ZipFile zipped = zipInfo.Exists ? new ZipFile(zipFile) : ZipFile.Create(zipFile);
            //获取zip原有所有文件名
            List<string> fileNames = new List<string>();
            if (!overwrite)
            {
                // Existing entry names are collected before the update begins; with overwrite true
                // the list stays empty and is never consulted.
                foreach (ZipEntry entry in zipped)
                {
                    fileNames.Add(entry.Name.ToLower());
                }
            }

            using (zipped)
            {
                try
                {
                    zipped.BeginUpdate();

                    foreach (FileInfo file in sourceFiles)
                    {
                        if (file.Exists)
                        {
                                    if (overwrite || !fileNames.Contains(file.Name.ToLower()))
                                        zipped.Add(file.FullName, file.Name);
                        }
                    }
                    // Changes reach the file only at CommitUpdate; Close and the using block then
                    // release the file handle.
                    if (zipped.IsUpdating)
                        zipped.CommitUpdate();
                    zipped.Close();
                }
                catch
                {
                    // AbortUpdate discards the pending changes, so the archive on disk keeps its
                    // previous entries. "throw;" rethrows the original exception with its stack
                    // trace.
                    if (zipped.IsUpdating)
                        zipped.AbortUpdate();
                    zipped.Close();
                    throw;
                }
            }
        }

        #endregion
    }
}
