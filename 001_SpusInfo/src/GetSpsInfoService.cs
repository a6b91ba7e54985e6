/*
 * Exposes two web methods that read a local authorization file from the common program files
 * folder, join its lines into one string, pass that string through the native CommDecode routine,
 * and split the result on '|'. The first field is treated as a service code and the second as a
 * validity period. GetLocalSps compares the caller's code with the first field and returns the
 * period as text, while GetLocalSpsDate parses the period into a DateTime. Both methods return
 * fixed values instead of throwing, and they log errors through Log4NetInfo.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Runtime.InteropServices;

namespace SpusInfo
{
    /// <summary>
    /// GetSpsInfoService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class GetSpsInfoService : System.Web.Services.WebService
    {
        /// <summary>
        /// 解密算法
        /// </summary>
        [DllImport("SecuComm.dll")]
        private static extern bool CommDecode(
            string cSrc,//输入串
            StringBuilder cTar//输出串
            );

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        /// <summary>
        /// 获取本机授权文件
        /// </summary>
        [WebMethod]
        public string GetLocalSps(string servicecode)
        {
            // Any exception here ends in the catch and yields "NotMatching", the same result as a
            // code mismatch. This includes a null decode result reaching Split, and a decoded
            // string with no '|' that makes spsstr[1] out of range.
            try
            {
                if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\spsinfo.dat"))
                {
                    string s = ReadDatFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\spsinfo.dat");

                    string readfile = DEcodeString(s);

                    string[] spsstr = readfile.Split('|');
                    string deservicecode = spsstr[0];
                    Log4NetInfo.DebugInfo("deservicecode :" + deservicecode);
                    string devalidperiod = spsstr[1];
                    Log4NetInfo.DebugInfo("devalidperiod :" + devalidperiod);
                    // The comparison is ordinal and case-sensitive, and a null servicecode throws
                    // here. For example, decoded "A1|P" with servicecode "A1" returns "P", while
                    // "a1" returns "NotMatching".
                    if (servicecode.Equals(deservicecode))
                    {
                        return devalidperiod;
                    }
                    else
                    {
                        return "NotMatching";
                    }
                }
                else
                {
                    return "AuthorizeFileNotExist";
                }

            }
            catch (Exception e)
            {
                Log4NetInfo.ErrorInfo("[GetSpsInfoService] - GetLocalSps() - catch exception :" + e.Message);

                return "NotMatching";
            }
        }

        /// <summary>
        /// 获取本机授权时间
        /// </summary>
        [WebMethod]
        public DateTime GetLocalSpsDate()
        {
            try
            {
                // This uses the same file read and decode as GetLocalSps, but the service code is
                // only logged and is never checked against anything.
                if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\spsinfo.dat"))
                {
                    string s = ReadDatFile(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\ufidaspus\css\spsinfo.dat");

                    string readfile = DEcodeString(s);

                    string[] spsstr = readfile.Split('|');
                    string deservicecode = spsstr[0];
                    Log4NetInfo.DebugInfo("deservicecode :" + deservicecode);
                    string devalidperiod = spsstr[1];
                    Log4NetInfo.DebugInfo("devalidperiod :" + devalidperiod);
                    // DateTime.Parse uses the server thread's current culture. Text it cannot
                    // parse throws, and the catch returns DateTime.MinValue, the same value as for
                    // a missing file.
                    return DateTime.Parse(devalidperiod);
                }
                else
                {
                    return DateTime.MinValue;
                }

            }
            catch (Exception e)
            {
                Log4NetInfo.ErrorInfo("[GetSpsInfoService] - GetLocalSpsDate() - catch exception :" + e.Message);

                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        private string DEcodeString(string sSrc)
        {
            // The output buffer has an initial capacity of 512 characters for the native call to
            // write into. The call's bool result is not read, so the caller only ever sees what
            // the buffer holds afterwards.
            System.Text.StringBuilder resultsb = new System.Text.StringBuilder(512);
            try
            {
                CommDecode(sSrc, resultsb);
                return resultsb.ToString();
            }
            catch (Exception e)
            {
                Log4NetInfo.ErrorInfo("[GetSpsInfoService] - DEcodeString() - catch exception :" + e.Message);
                // The null goes back to GetLocalSps or GetLocalSpsDate, where the following Split
                // throws and lands in that method's own catch.
                return null;
            }
        }

        /// <summary>
        /// 读取授权文件
        /// </summary>
        private string ReadDatFile(string path)
        {
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default))
                {
                    StringBuilder sb = new StringBuilder();
                    string aline;
                    // ReadLine drops line breaks, so a multi-line file is joined with no separator
                    // before decoding. On .NET Framework, Encoding.Default is the system ANSI code
                    // page.
                    while ((aline = sr.ReadLine()) != null)
                    {
                        sb.Append(aline);
                    }
                    sr.Close();
                    sr.Dispose();
                    return sb.ToString();
                }
            }
            catch (Exception e)
            {
                Log4NetInfo.ErrorInfo("[GetSpsInfoService] - ReadDatFile() - catch exception :" + e.Message);
                // Like a failed decode, this null makes the caller's Split throw, which is then
                // handled by the caller's catch.
                return null;
            }
        }
    }
}
