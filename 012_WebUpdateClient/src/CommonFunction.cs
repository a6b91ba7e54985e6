/*
 * Reads single settings from UpdateConfig.xml in the application's startup folder: the request
 * type, which picks the proxy configuration and is sent to the update service, and the service
 * URL. Each call reloads the file from disk. A missing file or a missing element throws instead of
 * returning a default.
 */
using System.Windows.Forms;
using System.Xml;
namespace WebUpdateClient
{
    public class CommonFunction
    {
        public CommonFunction()
        {

        }
        public static string GetRequesType()
        {

            XmlDocument document = new XmlDocument();
            // With no resolver, external entities and DTD references in the config are not fetched
            // while the file loads.
            document.XmlResolver = null;

            document.Load(Application.StartupPath + "\\UpdateConfig.xml");
            XmlElement tempNode = (XmlElement)document.DocumentElement.SelectSingleNode("/configuration/requesttype");
            return tempNode.InnerText;
        }
        public static string GetRequestURL()
        {

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(Application.StartupPath + "\\UpdateConfig.xml");
            XmlElement tempNodeStartupPath = (XmlElement)document.DocumentElement.SelectSingleNode("/configuration/requesturl");

            LogManager.WriteLogFile("  获取请求的Web Services地址 " + tempNodeStartupPath.InnerText);

            return tempNodeStartupPath.InnerText;
        }
    }
}
