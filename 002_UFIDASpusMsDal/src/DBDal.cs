/*
 * Reads and writes the patch database that SPHandle locates, through OLE DB. The connection string
 * is built once from SPHandle's database path, so every query here works on the same file SPHandle
 * uses. SaveClientInfo replaces all of one client's installed-patch rows. GetSPInfoFromDB runs one
 * query per QueryParams and turns each new row into an spinfo element. CommonFunc decides which
 * elements are kept and then filters the finished document against the installed list. Settings
 * and the server list are passed straight through from SPHandle.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Xml;
using UFIDA.TelnoVo.TelnoVoDbAccess;

namespace UFIDA.SpusMsDal
{
    /// <summary>
    /// 补丁服务的数据访问，读写与SPHandle相同的sp.mdb
    /// </summary>
    public class DBDal
    {
        private SPHandle handle = new SPHandle();
        private string ConnStr;

        public DBDal()
        {
            // The path is read only here, so a database moved later is not seen by an instance
            // that already exists.
            ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;Data Source=" + handle.GetSpDbPath();
        }

        /// <summary>
        /// 获取设置信息
        /// </summary>
        public string GetSettingInfo(string key)
        {
            return handle.GetSettingInfo(key);
        }

        /// <summary>
        /// 获取已注册的服务器，以|分隔
        /// </summary>
        public string GetServerListInfo()
        {
            // Joins SPHandle's server entries with '|'; an empty list gives an empty string.
            return string.Join("|", handle.GetServerListInfo());
        }

        /// <summary>
        /// 保存客户端已安装的补丁，替换该客户端原有的记录
        /// </summary>
        public void SaveClientInfo(string client, ArrayList spnames, ArrayList setuptimes, string clientType)
        {
            using (OleDbConnection conn = new OleDbConnection(ConnStr))
            {
                conn.Open();
                OleDbCommand cmd = conn.CreateCommand();
                // Deleting first makes the save a replacement: the client's old rows are gone
                // before any new row is written, and the same command object is then reused for
                // the inserts.
                cmd.CommandText = "DELETE FROM ClientInfo WHERE client=@client";
                cmd.Parameters.AddWithValue("@client", client);
                cmd.ExecuteNonQuery();

                cmd.CommandText = "INSERT INTO ClientInfo(client,spname,setuptime,clienttype) VALUES(@client,@spname,@setuptime,@clienttype)";
                // With no patches, one placeholder row stamped with the current time is written,
                // so the client still appears in ClientInfo.
                if (spnames.Count == 0)
                {
                    spnames = new ArrayList(new string[] { "该客户端没有安装补丁！" });
                    setuptimes = new ArrayList(new string[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                }
                for (int i = 0; i < spnames.Count; i++)
                {
                    // OLE DB binds parameters by position, so the list is cleared and refilled for
                    // each row in the same order as the VALUES clause.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@client", client);
                    cmd.Parameters.AddWithValue("@spname", spnames[i]);
                    // A missing setup time becomes an empty string and extra times are ignored;
                    // e.g. three names and two times give the third row ''.
                    cmd.Parameters.AddWithValue("@setuptime", i < setuptimes.Count ? setuptimes[i] : "");
                    cmd.Parameters.AddWithValue("@clienttype", clientType);
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// 根据查询条件获取已发布的补丁，去掉已安装的补丁
        /// </summary>
        public XmlDocument GetSPInfoFromDB(ArrayList querys, ArrayList installed, string httpAddr, string ftpAddr, string u8AppServer)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<splist/>");
            CommonFunc func = new CommonFunc();
            using (OleDbConnection conn = new OleDbConnection(ConnStr))
            {
                conn.Open();
                foreach (QueryParams query in querys)
                {
                    OleDbCommand cmd = conn.CreateCommand();
                    // Only rows with publishtype 11 are read. Product and version come from the
                    // current query and are bound by position in that order.
                    cmd.CommandText = "SELECT * FROM SPPublishInfo WHERE publishtype=11 AND productLine=@product AND version=@version";
                    cmd.Parameters.AddWithValue("@product", query.Product);
                    cmd.Parameters.AddWithValue("@version", query.Version);
                    DataSet ds = new DataSet();
                    new OleDbDataAdapter(cmd).Fill(ds);
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        string spname = row["spname"].ToString();
                        // A spname already added by an earlier query is skipped, so the first
                        // query that keeps a patch wins. Single quotes are removed only from the
                        // lookup text; the attribute keeps the name as read.
                        if (doc.DocumentElement.SelectSingleNode("spinfo[@spname='" + spname.Replace("'", "") + "']") != null)
                            continue;
                        XmlElement sp = doc.CreateElement("spinfo");
                        sp.SetAttribute("spid", row["spid"].ToString());
                        sp.SetAttribute("spname", spname);
                        sp.SetAttribute("productline", row["productLine"].ToString());
                        foreach (string column in new string[] { "version", "modules", "lang", "sptype", "installtype", "installsite", "ishotfix", "iscommon", "companyname" })
                            sp.SetAttribute(column, row[column].ToString());
                        string site = row["publishsite"].ToString();
                        // spurl holds two download locations joined by '|': the HTTP base plus the
                        // site, then the FTP base plus the site.
                        sp.SetAttribute("spurl", httpAddr + "/" + site + "|" + ftpAddr + "/" + site);
                        // DateTime values use the invariant culture, so the text does not depend
                        // on the server's locale; any other value falls back to ToString.
                        sp.SetAttribute("issuetime", row["publishtime"] is DateTime ? ((DateTime)row["publishtime"]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : row["publishtime"].ToString());
                        sp.SetAttribute("issuedesc", row["publishdesc"].ToString());
                        sp.SetAttribute("spstate", row["publishtype"].ToString());
                        foreach (string column in new string[] { "problemid", "problemdesc", "relysp" })
                            sp.SetAttribute(column, row[column].ToString());
                        // A row that CommonFunc rejects is not appended, so a later query can
                        // still add the same spname.
                        if (func.IsRequire(sp, query, installed))
                            doc.DocumentElement.AppendChild(sp);
                    }
                }
                conn.Close();
            }
            // This second pass works on the whole document after every query has run.
            func.GetOutInstalledSp(ref doc, installed);
            // The empty UnRead element is always the last child of splist, after all spinfo
            // elements.
            doc.DocumentElement.AppendChild(doc.CreateElement("UnRead"));
            return doc;
        }
    }
}
