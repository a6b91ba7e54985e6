/*
 * Checks that a patch name has five hyphen-separated parts with a numeric third part, then pulls
 * out that part. On success, VarifySpName hands back the sequence text through its out message,
 * and GetSequenceFromName parses that text.
 */
using System;


using System.Data.SqlClient;



namespace UFIDA.TelnoVo.TelnoVoDbAccess

{
	/// <summary>

	/// SeqenceHandle 的摘要说明。

	/// 用于验证补丁名是否符合规范

	/// </summary>

	public class SequenceHandle

	{

		public SequenceHandle()

		{

		}



		/// <summary>

		/// 校验补丁包名称：

		/// 格式：KB-产品版本-序列-日期-问题号

		/// </summary>

		/// <param name="spName"></param>

		/// <param name="Msg"></param>

		/// <returns></returns>

		public bool VarifySpName(string spName,out string Msg)

		{

			string[] part;

			int a;

			Msg="";

			spName=spName.Trim();



			if(spName.Length==0)

			{

				Msg="补丁名称为空！";

				return false;

			}

			//格式：KB-产品版本-序列-日期-问题号


			part=spName.Split('-');

			// A name with extra hyphens inside any part fails here. For example, "KB-A-007-D-42"
			// splits into exactly five parts.
			if(part.Length!=5)

			{

				Msg="补丁名称"+spName+"格式不对！正确的格式：\r\nKB-产品版本-序号-日期-问题号";

				return false;

			}



			try

			{

				// Convert.ToInt32 throws on non-digits or overflow, and the catch below turns that
				// into false.
				a=Convert.ToInt32(part[2]);

				Msg=part[2];

				return true;



			}

			catch{

				Msg="序列号中包含非法的字符！序列号必须为数值型。";

				return false;

			}



		}



		public int GetSequenceFromName(string spName)

		{

			// Stays -1 when the name fails validation.
			int a=-1;

			string Msg="";



			if(this.VarifySpName(spName,out Msg))

			{

				// For "KB-A-007-D-42", Msg is "007", so the result is 7.
				a=Convert.ToInt32(Msg);	

			}

			return a;

		}



		
	}
}
