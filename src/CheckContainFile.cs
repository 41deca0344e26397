/*
 * Offers two static lookups over a page's head controls that report whether a stylesheet link or a
 * script reference with a given URL is already present. Each scans Page.Header.Controls in order
 * and stops at the first match.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;

namespace DalvaRix.Controls.Web
{
    /// <summary>
    /// 检查页面是否包含链接文件
    /// </summary>
    internal class CheckContainFile
    {
        /// <summary>
        /// 检查当前页面是否存在AppendStyle
        /// </summary>
        /// <param name="cssUrl"></param>
        /// <returns></returns>
        public static bool CheckContainStyle(string cssUrl, Page page)
        {
            bool exist = false;
            ControlCollection controls = page.Header.Controls;
            for (int i = 0; i <= controls.Count - 1; i++)
            {
                // Only controls whose exact runtime type is HtmlLink are counted, and Href must
                // equal cssUrl exactly, case included.
                if (controls[i].GetType() == typeof(HtmlLink))
                {
                    HtmlLink link = (HtmlLink)controls[i];
                    if (link.Href == cssUrl)
                    {
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }

        /// <summary>
        /// 检查当前页面是否存在AppendJsFile
        /// </summary>
        /// <param name="jsUrl"></param>
        /// <returns></returns>
        public static bool CheckContainJsFile(string jsUrl, Page page)
        {
            bool exist = false;
            ControlCollection controls = page.Header.Controls;
            for (int i = 0; i <= controls.Count - 1; i++)
            {
                if (controls[i].GetType() == typeof(LiteralControl))
                {
                    LiteralControl link = (LiteralControl)controls[i];
                    // This is a substring test on the literal's text, so any LiteralControl that
                    // contains jsUrl anywhere, such as a full script tag, counts as a match.
                    if (link.Text.IndexOf(jsUrl) != -1 )
                    {
                        exist = true;
                        break;
                    }
                }
            }
            return exist;
        }
    }
}
