/*
 * Fetches a server address from a fixed remote HTTP endpoint and returns the text content of the
 * XML reply. GetSpusServerIp calls HttpGet, which sends a GET with a ten-second timeout and reads
 * the body as UTF-8. Request or parse errors are copied into the ref strErr and an empty string is
 * returned. Callers must check strErr to tell a failure apart from an empty reply.
 */
using System;
using System.Web;
using System.Web.Services;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;

namespace SpusInfo
{
    /// <summary>
    /// SpusAddressService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SpusAddressService : System.Web.Services.WebService
    {
        [WebMethod]
        public string GetSpusServerIp(ref string strErr)
        {
            try
            {
                string strResult = HttpGet("http://cloudapi.peldavik.example/ISD/Service/BoundAccountsService.svc/GetHostAddress", "", ref strErr);
                // HttpGet returns "" on failure after setting strErr, so a failed request and an
                // empty body both stop here with "".
                if (strResult.Length == 0)
                {
                    return "";
                }

                try
                {
                    XmlDocument xmldoc = new XmlDocument();
                    // A null XmlResolver stops LoadXml from fetching external DTDs or entities
                    // referenced by the reply.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(strResult);
                    // InnerText joins all text nodes, so a reply such as <string>h</string> yields
                    // "h", and several elements would have their texts concatenated.
                    return xmldoc.InnerText;
                }
                catch (Exception ex)
                {
                    // A parse failure is logged and reported in strErr, as request failures are.
                    strErr = ex.Message;
                    Log4NetInfo.ErrorInfo("[SpusInfoService]- GetSpusServerIp() - catch exception " + ex.Message);
                    return "";
                }
            }
            catch (Exception ex)
            {
                strErr = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// 创建GET方式的HTTP请求
        /// </summary>
        /// <param name="Url">The URL.</param>
        /// <param name="postDataStr">Post data string.</param>
        private string HttpGet(string Url, string postDataStr, ref string strErr)
        {
            try
            {
                // The '?' separator is added only when postDataStr is non-empty. GetSpusServerIp
                // passes "", so the URL is used unchanged.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";
                // Timeout is in milliseconds, so 10000 means ten seconds. A timeout throws a
                // WebException, which is caught below.
                request.Timeout = 10000;

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();

                return retString;
            }
            catch (Exception ex)
            {
                // strErr carries the exception message back through the ref parameter, and "" is
                // returned for GetSpusServerIp to pass on.
                strErr = ex.Message;
                Log4NetInfo.ErrorInfo("[SpusInfoService]- HttpGet() - catch exception " + strErr);
                return "";
            }
        }
    }
}
