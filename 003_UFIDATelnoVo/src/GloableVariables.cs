/*
 * Static state shared by the configuration window and its pages, plus a check that a string holds
 * only digits.
 */
using System.Xml;

namespace UFIDA.TelnoVo
{
	/// <summary>
	/// 配置窗体和各配置页面共用的变量
	/// </summary>
	public static class GloableVariables
	{
		//配置窗体是否已经打开
		public static bool isActive=false;
		//配置窗体是否正在初始化
		public static bool isFirst=true;
		//内存中的配置文件SpusConfig.xml
		public static XmlDocument ConfigDom=null;

		/// <summary>
		/// 字符串是否全部由数字组成，空字符串也算
		/// </summary>
		public static bool IsNumber(string str)
		{
			// char.IsDigit accepts any Unicode decimal digit, not only 0-9, and a null string
			// throws here.
			foreach(char c in str)
			{
				if(!char.IsDigit(c))
					return false;
			}
			return true;
		}
	}
}
