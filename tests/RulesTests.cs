/*
 * Checks two rule sets: patch-name validation and sequence parsing in SequenceHandle, and the
 * subscription match in CommonFunc.IsRequire. Patch and Query build a patch element and a
 * subscription from attribute values. Subscription lists are written as values that each end with
 * '|', and '*' stands for any value.
 */
using System.Collections;
using System.Xml;
using UFIDA.SpusMsDal;
using UFIDA.TelnoVo.TelnoVoDbAccess;
using Xunit;

namespace Spus.Tests
{
	public class RulesTests
	{
		[Fact]
		public void PatchNameRuleKbVersionSequenceDateProblem()
		{
			SequenceHandle handle = new SequenceHandle();
			string msg;
			// Surrounding spaces are accepted, and on success msg carries the sequence field, here
			// 12.
			Assert.True(handle.VarifySpName(" KB-U861-12-20240101-P001 ", out msg));
			Assert.Equal("12", msg);
			Assert.Equal(12, handle.GetSequenceFromName("KB-U861-12-20240101-P001"));

			// A non-numeric sequence fails validation, and parsing the same name gives -1.
			Assert.False(handle.VarifySpName("KB-U861-1a-20240101-P001", out msg));
			Assert.Equal("序列号中包含非法的字符！序列号必须为数值型。", msg);
			Assert.Equal(-1, handle.GetSequenceFromName("KB-U861-1a-20240101-P001"));

			// A name without its final problem part fails, and the message starts with the name
			// itself.
			Assert.False(handle.VarifySpName("KB-U861-12-20240101", out msg));
			Assert.StartsWith("补丁名称KB-U861-12-20240101格式不对！", msg);

			Assert.False(handle.VarifySpName("  ", out msg));
			Assert.Equal("补丁名称为空！", msg);
		}

		static XmlElement Patch(string site, string modules, string lang, string sptype, string installtype, string hotfix)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<spinfo spid='1' spname='KB-U861-1-20240101-P1'/>");
			XmlElement e = doc.DocumentElement;
			e.SetAttribute("installsite", site);
			e.SetAttribute("modules", modules);
			e.SetAttribute("lang", lang);
			e.SetAttribute("sptype", sptype);
			e.SetAttribute("installtype", installtype);
			e.SetAttribute("ishotfix", hotfix);
			return e;
		}

		static QueryParams Query(string site, string modules, string lang, string sptype, string priority)
		{
			QueryParams q = new QueryParams();
			q.Installsite = site;
			q.Modules = modules;
			q.Lang = lang;
			q.Sptype = sptype;
			q.Sppriority = priority;
			return q;
		}

		[Fact]
		public void ServerMatchesPatchToSubscription()
		{
			CommonFunc f = new CommonFunc();
			ArrayList none = new ArrayList();
			// The subscription's lower-case zh-cn must match the patch's zh-CN, so the language
			// compare ignores case.
			QueryParams sub = Query("1|", "GL|AR|", "zh-cn|", "1|", "2|");

			Assert.True(f.IsRequire(Patch("1", "GL", "zh-CN", "1", "2", "0"), sub, none));
			// '*' for modules and language lets a FA patch through a subscription that would
			// otherwise name modules.
			Assert.True(f.IsRequire(Patch("1", "FA", "zh-CN", "1", "2", "0"), Query("1|", "*", "*", "1|", "2|"), none));
			// site
			Assert.False(f.IsRequire(Patch("4", "GL", "zh-CN", "1", "2", "0"), sub, none));
			// module, language, type, priority
			Assert.False(f.IsRequire(Patch("1", "FA", "zh-CN", "1", "2", "0"), sub, none));
			Assert.False(f.IsRequire(Patch("1", "GL", "en-US", "1", "2", "0"), sub, none));
			Assert.False(f.IsRequire(Patch("1", "GL", "zh-CN", "2", "2", "0"), sub, none));
			Assert.False(f.IsRequire(Patch("1", "GL", "zh-CN", "1", "1", "0"), sub, none));
			// a database or application-server patch passes on its site alone
			Assert.True(f.IsRequire(Patch("23", "FA", "en-US", "2", "1", "0"), Query("2|", "GL|", "zh-cn|", "1|", "2|"), none));
			// a hotfix always passes
			Assert.True(f.IsRequire(Patch("4", "FA", "en-US", "2", "1", "1"), sub, none));
		}
	}
}
