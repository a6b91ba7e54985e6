/*
 * Decides whether a patch entry should be offered for loading, where the entry is an XML element
 * whose attributes describe it. It does this by matching those attributes against pipe-separated
 * filter strings held in a QueryParams. It also removes already-installed patches from a patch
 * document by name. IsRequire checks the hotfix flag first, then install site, modules, language,
 * SP type and install priority in that order, and returns false at the first filter with no match.
 * GetOutInstalledSp edits the passed document in place, while QueryParams and HotFixParams only
 * carry values.
 */
using System;
using System.Xml;
using System.Collections;

namespace UFIDA.SpusMsDal
{
    /// <summary>
    /// 公用工具库
    /// </summary>
    public class CommonFunc
    {
        /// <summary>
        /// Split turns this into a one-character separator array, so every filter string is read as
        /// tokens such as "A|B|C".
        /// </summary>
        string splitFlag = "|";

        #region 读取XML文件

        /// <summary>
        /// 判断选定的补丁是否需要加载
        /// </summary>
        /// <returns>bool</returns>
        public bool IsRequire(XmlElement spNode,QueryParams param,ArrayList patchList)
        {
            // spid is reused below to hold each attribute in turn. XmlElement.GetAttribute returns
            // an empty string for a missing attribute, so a missing attribute matches no non-empty
            // token.
            string spid = (spNode as XmlElement).GetAttribute("spid");

            // A hotfix entry bypasses every filter below and is accepted at once.
            if ((spNode as XmlElement).GetAttribute("ishotfix") == "1")              
                return true;

            //判断站点
            spid = (spNode as XmlElement).GetAttribute("installsite");
            bool bln = false;
            // Empty tokens from doubled or trailing separators are skipped, so an empty
            // Installsite matches nothing and the method returns false. A null filter property
            // throws when Split is called.
            string[] aryInstallsite = param.Installsite.Split(splitFlag.ToCharArray());
            foreach (string s in aryInstallsite)
            {
                if (s != "")
                {
                    //优先打开后台补丁
                    if (s == "2" || s == "3")
                    {
                        // Tokens 2 and 3 accept the entry immediately, bypassing the module,
                        // language, type and priority filters. Other tokens only pass it on to
                        // those filters, so order matters. With Installsite "2|1" and attribute
                        // "12" the method returns true here. With "1|2", token 1 matches first,
                        // the loop breaks and the later filters still apply.
                        if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                        {
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Matching is a case-insensitive substring test on the trimmed attribute,
                        // so token "1" also matches an attribute value "10".
                        if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                        {
                            bln = true;

                            break;
                        }
                    }
                }
            }
            if (!bln)
            {
                return false;
            }
            //判断模块
            spid = (spNode as XmlElement).GetAttribute("modules");
            bln = false;
            string[] aryModule;
            // "*" accepts every module, but only when it is the whole filter string, not one token
            // among others.
            if (param.Modules.Equals("*"))
            {
                bln = true;
            }
            else
            {
               aryModule = param.Modules.Split(splitFlag.ToCharArray());
               foreach (string s in aryModule)
               {
                   if (s != "")
                   {
                       if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                       {
                           bln = true;
                           break;
                       }
                   }
               }
            }
            if (!bln)
            {
                return false;
            }
            //判断语言
            spid = (spNode as XmlElement).GetAttribute("lang");
            bln = false;
            // Same whole-string wildcard rule as for modules.
            if (param.Lang.Equals("*"))
            {
                bln = true;
            }
            else
             {
                 string[] aryLang = param.Lang.Split(splitFlag.ToCharArray());
                 foreach (string s in aryLang)
                 {
                     if (s != "")
                     {
                         if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                         {
                             bln = true;
                             break;
                         }
                     }
                 }
             }
            if (!bln)
            {
                return false;
            }
            //判断SP类型
            spid = (spNode as XmlElement).GetAttribute("sptype");
            bln = false;
            // Unlike modules and language, SP type and install priority have no "*" wildcard; each
            // needs one of its tokens to appear in the attribute.
            string[] arySptype = param.Sptype.Split(splitFlag.ToCharArray());
            foreach (string s in arySptype)
            {
                if (s != "")
                {
                    if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                    {
                        bln = true;
                        break;
                    }
                }
            }
            if (!bln)
            {
                return false;
            }
            //判断安装优先级
            spid = (spNode as XmlElement).GetAttribute("installtype");
            bln = false;
            string[] arySppriority = param.Sppriority.Split(splitFlag.ToCharArray());
            foreach (string s in arySppriority)
            {
                if (s != "")
                {
                    if (spid.Trim().ToUpper().IndexOf(s.ToUpper()) != -1)
                    {
                        bln = true;
                        break;
                    }
                }
            }
            if (!bln)
            {
                return false;
            }

            // Reached only when the site, module, language, type and priority filters have all
            // matched.
            return true;
        }

        /// <summary>
        /// 从一个完整的XmlDocument中去掉已安装的SP
        /// </summary>
        /// <returns>void</returns>
        public void GetOutInstalledSp(ref XmlDocument doc,ArrayList patchList)
        {
            XmlNode newNode = doc.DocumentElement;
            // Count is re-read on every pass, so the bound shrinks as children are removed.
            for (int i = 0; i < newNode.ChildNodes.Count; i ++ )
            {
                XmlNode spNode = newNode.ChildNodes[i] as XmlNode;
                foreach (string s in patchList)
                {
                    // Names compare trimmed and lower-cased. A child without an spname attribute,
                    // or a non-element child whose Attributes is null, makes this line throw. Each
                    // patchList item is cast to string by the foreach.
                    if (((XmlNode)spNode.Attributes["spname"]).Value.Trim().ToLower() == s.Trim().ToLower())
                    {
                        newNode.RemoveChild(spNode);
                        // After RemoveChild the following siblings shift down one index; stepping
                        // i back makes the loop revisit this index instead of skipping the next
                        // node.
                        i --;
                        break;
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 查询SQL的参数
    /// </summary>
    public class QueryParams
    {
        #region internal fields

        /// <summary>
        /// Each field backs one public property, with no validation or defaults beyond null.
        /// </summary>
        private string _product;
        private string _version;
        private string _modules;
        private string _lang;
        private string _sptype;
        private string _sppriority;
        private string _iscommon;
        private string _companyname;
        /// <summary>
        /// Pipe-separated site tokens read by IsRequire, where tokens 2 and 3 accept an entry
        /// outright.
        /// </summary>
        private string _installsite;

        #endregion

        #region public properties
        /// <summary>
        /// 安装站点
        /// </summary>
        public string Installsite
        {
            get { return _installsite; }
            set { _installsite = value; }
        }
        /// <summary>
        /// 公司名称
        /// </summary>
        public string Companyname
        {
            get { return _companyname; }
            set { _companyname = value; }
        }
        /// <summary>
        /// 公共或专有
        /// </summary>
        public string Iscommon
        {
            get { return _iscommon; }
            set { _iscommon = value; }
        }
        /// <summary>
        /// SP优先级
        /// </summary>
        public string Sppriority
        {
            get { return _sppriority; }
            set { _sppriority = value; }
        }
        /// <summary>
        /// SP类型(功能型、数据型)
        /// </summary>
        public string Sptype
        {
            get { return _sptype; }
            set { _sptype = value; }
        }
        /// <summary>
        /// 语言
        /// </summary>
        public string Lang
        {
            get { return _lang; }
            set { _lang = value; }
        }
        /// <summary>
        /// 产品
        /// </summary>
        public string Product
        {
            get { return _product; }
            set { _product = value; }
        }
        /// <summary>
        /// 版本（DAL支持的）
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        /// <summary>
        /// 模块
        /// </summary>
        public string Modules
        {
            get { return _modules; }
            set { _modules = value; }
        }
        #endregion
    }

    /// <summary>
    /// Carries product, version and a last-time value as get/set properties with no checks.
    /// </summary>
    public class HotFixParams
    {
        #region internal fields

        private string _product;
        private string _version;
        private DateTime _lasttime;

        #endregion

        #region public properties

        /// <summary>
        /// 产品
        /// </summary>
        public string Product
        {
            get { return _product; }
            set { _product = value; }
        }
        /// <summary>
        /// 版本（DAL支持的）
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        /// <summary>
        /// As a DateTime field, this holds DateTime.MinValue until it is set.
        /// </summary>
        public DateTime Lasttime
        {
            get { return _lasttime; }
            set { _lasttime = value; }
        }

        #endregion
    }
}
