/*
 * Shows a tip bubble while another control has focus. OnPreRender finds the control named by
 * ControlToBind and sets its onfocus and onblur attributes to show and hide a hidden div. It also
 * sizes the bubble from the text length and registers the stylesheet and script resources. Render
 * writes that div as a table holding the tip image, the background images and Text. The handlers
 * are assigned rather than appended, so any onfocus or onblur set on the bound control earlier is
 * replaced.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DalvaRix.Controls.Web
{
    [ToolboxData("<{0}:ControlTips runat=server></{0}:ControlTips>")]
    [Description("弹出信息提示框")]
    [DefaultProperty("Text")]
    public class ControlTips : WebControl, INamingContainer
    {
        private string _Text = "这里显示提示信息";

        /// <summary>
        /// 提示信息文本
        /// </summary>
        [Description("提示信息文本")]
        [DefaultValue("这里显示提示信息")]
        [Bindable(true)]
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        /// <summary>
        /// 获得图片地址
        /// </summary>
        private string TipsImageUrl
        {
            get { return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.ControlTips.gif"); }
        }

        /// <summary>
        /// 获得背景图片
        /// </summary>
        private string TipsBackGroundImageUrl
        {
            get { return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.ControlTipsLine.gif"); }
        }

        private string _ControlToBind;
        /// <summary>
        /// 绑定到的控件
        /// </summary>
        [Description("绑定到的控件")]
        [DefaultValue("")]
        [Bindable(true)]
        public string ControlToBind
        {
            get { return _ControlToBind; }
            set { _ControlToBind = value; }
        }
        private System.Web.UI.Control _BoundControl;

        public Control BoundControl()
        {
            if (_ControlToBind == null)
            {
                return null;
            }

            // The lookup is cached and repeated only when the cached control's ID differs from
            // ControlToBind, and the search runs in Parent's naming container. It returns null
            // when ControlToBind is unset or when nothing matches.
            if ((_BoundControl == null) || (_BoundControl.ID != _ControlToBind))
            {
                _BoundControl = Parent.FindControl(ControlToBind);
            }

            return _BoundControl;
        }
        private string _tblWidth;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Calling BoundControl() fills _BoundControl, which the cast then uses. WebControl and
            // HtmlControl are separate branches, so a control of neither kind, or no control at
            // all, gets no handlers.
            if (BoundControl() is WebControl)
            {
                //获得当前控件
                WebControl boundControl = (WebControl)_BoundControl;

                // The ClientID is passed, so the script finds the element inside a naming
                // container too. The bubble's element ID is "Tips_" plus this control's ID.
                boundControl.Attributes["onfocus"] = "tipscontrolonfocus('" + boundControl.ClientID + "','Tips_" + this.ID + "');";

                // The blur handler hides the bubble directly through its element ID, without
                // calling the registered script.
                boundControl.Attributes["onblur"] = "document.getElementById('Tips_" + this.ID + "').style.display='none';";

            }
            if (BoundControl() is HtmlControl)
            {
                HtmlControl boundControl = (HtmlControl)_BoundControl;
                boundControl.Attributes["onfocus"] = "tipscontrolonfocus('" + boundControl.ClientID + "','Tips_" + this.ID + "');";
                boundControl.Attributes["onblur"] = "document.getElementById('Tips_" + this.ID + "').style.display='none';";
            }


            //设置tbl的宽度与文本长度相关
            _tblWidth = Convert.ToString(this.Text.Length * 11) + "px";

            //添加CSS样式
            String csslink = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.ControlTips.css");
            System.Web.UI.HtmlControls.HtmlLink cssLink = new System.Web.UI.HtmlControls.HtmlLink();
            cssLink.Href = csslink;
            cssLink.Attributes.Add("rel", "stylesheet");
            cssLink.Attributes.Add("type", "text/css");
            // A new link is added to the head on each PreRender, once per tip control. The script
            // goes through RegisterClientScriptResource, which keys on type and name, so it is
            // emitted only once per page.
            this.Page.Header.Controls.Add(cssLink);

            //自动提示脚本
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "DalvaRix.Controls.Web.ControlTips.js");
        }

        /// <summary>
        /// 输出控件Html
        /// </summary>
        /// <param name="output"></param>
        protected override void Render(HtmlTextWriter output)
        {
            // Render writes all the markup itself, so the WebControl outer tag and any style set
            // on this control are not output. The div ID must match the "Tips_" ID used in the
            // handlers.
            output.Write("<div id=\"Tips_" + this.ID + "\" style=\"display:none;z-index:1001;position:absolute;\" >\r\n");
            output.Write("<div style=\"z-index:1002; position:absolute;\">\r\n");

            // The width is set in OnPreRender at 11 pixels per character of Text; the default
            // eight-character text gives "88px".
            output.Write("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" id=\"TblTips_" + this.ID + "\" width=\"" + _tblWidth + "\">\r\n");
            output.Write("<tr>\r\n");
            output.Write("<td style=\"background-image:url('" + TipsBackGroundImageUrl + "');width:20px\"></td>\r\n");
            output.Write("<td><img src=\"" + TipsImageUrl + "\" alt=\"\" /></td>\r\n");
            output.Write("<td style=\"background-image:url('" + TipsBackGroundImageUrl + "');width:100%\"></td>\r\n");
            output.Write("</tr>\r\n");
            output.Write("<tr>\r\n");
            output.Write("<td class=\"TipsText\" colspan=\"3\">" + Text + "</td>\r\n");
            output.Write("</tr>\r\n");
            output.Write("</table>\r\n");
            output.Write("</div>\r\n");
            output.Write("</div>\r\n");
        }
    }

}
