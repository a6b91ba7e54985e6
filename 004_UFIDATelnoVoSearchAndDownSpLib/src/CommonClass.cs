/*
 * Provides one static helper that ends the Windows Forms application, but only when it is passed
 * zero.
 */
using System.Windows.Forms;
using System.Net.Sockets;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using UFIDA.U8.Pub.WebFileLoader;
using UFIDA.U8.Pub.UFWebDownloader;

namespace UFIDA.TelnoVo.SearchAndDownSpLib
{
	public class CommonClass
	{
		public CommonClass()
		{
		}

		public static void AppExit(int flag)
		{
			if (flag == 0)
			{
				Application.Exit();
			}
		}
	}
}
