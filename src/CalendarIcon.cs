/*
 * Renders a clickable calendar icon for another control named by ControlToBind. OnPreRender adds a
 * stylesheet link and a script tag, both from embedded resources, to the page head. RenderContents
 * writes the popup containers and an anchor whose click calls funShowCalendar with the bound
 * control's ClientID and this icon's ID. The page needs a server-side head, because both additions
 * go into Page.Header.
 */
using System;
using System.ComponentModel;
using System.Web.UI;

namespace DalvaRix.Controls.Web
{
    /// <summary>
    /// 日历图标控件
    /// </summary>
    [ToolboxData("<{0}:CalendarIcon runat=server></{0}:CalendarIcon>")]
    [DefaultProperty("Text")]
    public class CalendarIcon : System.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// 获取或设置绑定的ID编号
        /// </summary>
        public string IconID = Guid.NewGuid().ToString();

        #region Properties
        private string _ControlToBind;
        /// <summary>
        /// 要绑定到的控件
        /// </summary>
        [Description("要绑定到的控件")]
        public string ControlToBind
        {
            get { return _ControlToBind; }
            set { _ControlToBind = value; }
        }

        private string IconImageUrl//获取绑定图片链接地址
        {
            get { return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.CalendarIcon.gif"); }
        }

        private System.Web.UI.Control _BoundControl;
        private System.Web.UI.Control BoundControl
        {
            get
            {
                if (_ControlToBind == null)
                {
                    return null;
                }
                // The lookup is cached and redone only when ControlToBind no longer matches the
                // cached control's ID. FindControl on Parent searches Parent's naming container,
                // so the target must be reachable by ID from there.
                if ((_BoundControl == null) || (_BoundControl.ID != _ControlToBind))
                {
                    _BoundControl = Parent.FindControl(ControlToBind);
                }
                return _BoundControl;
            }
        }

        #endregion

        #region Method Defined
        /// <summary>
        /// 获取链接地址脚本函数
        /// </summary>
        /// <returns>日历控件脚本链接地址</returns>
        private string GetJsUrl()
        {
            return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.CalendarIcon.js");
        }
        #endregion

        #region Render

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string csslink = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.CalendarIcon.css");

            System.Web.UI.HtmlControls.HtmlLink cssLink = new System.Web.UI.HtmlControls.HtmlLink();
            cssLink.Href = csslink;
            cssLink.Attributes.Add("rel", "stylesheet");
            cssLink.Attributes.Add("type", "text/css");
            this.Page.Header.Controls.Add(cssLink);

            // Both head entries are added on every PreRender, once for each icon instance on the
            // page.
            this.Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + GetJsUrl() + "\" charset=\"gb2312\"></script>"));
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write("<div id=\"idCalendarBox\" style=\"BORDER-RIGHT: 2px outset; BORDER-TOP: 2px outset; DISPLAY: none; Z-INDEX: 1003; LEFT: 100px; BORDER-LEFT: 2px outset; BORDER-BOTTOM: 2px outset; POSITION: absolute; TOP: 100px\"></div>");
            output.Write("<iframe id=\"idCover\" frameborder=\"0\" style=\"display: none; Z-INDEX: 1; LEFT: 100px; POSITION: absolute; TOP: 100px\" src=\"_blank\"></iframe>");
            // IconID is a new Guid string for each control instance, so it changes on every
            // request. It is passed to funShowCalendar and also used as the img name and id, which
            // ties the click to its own image.
            output.Write("<a href=\"#\" onclick=\"funShowCalendar('','" + BoundControl.ClientID + "','" + this.IconID + "',5,6);return false;\">\r\n");
            output.Write("<img src=\"" + IconImageUrl + "\" name=\"" + this.IconID + "\" id=\"" + this.IconID + "\" border=\"0\" WIDTH=\"24\" HEIGHT=\"16\"></a>\r\n");
        }

        #endregion
    }
}
