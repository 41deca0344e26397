/*
 * Text box with a calendar image button. Settings live in ViewState under keys prefixed with
 * UniqueID and fall back to field defaults. CreateChildControls builds a TextBox and a HiddenField
 * and seeds both from the stored Text. Render writes them inside a div, followed by an image whose
 * click passes both elements and FormatDateTime to the popUpCalendar script registered in
 * OnPreRender. In read-only mode Text is read from the hidden field; otherwise it comes from the
 * text box.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DalvaRix.Controls.Web
{
    [Designer(typeof(PopCalendarDesigner)), DefaultProperty("Text"), ToolboxData("<{0}:PopCalendar runat=server></{0}:PopCalendar>")]
    public class PopCalendar : WebControl, INamingContainer
    {
        #region General Properties

        [DefaultValue("100"), Description("获取或设置输入框的宽度，默认为100px"), Localizable(true), Bindable(true), Category("PopCalendar")]
        public int TextBoxWidth
        {
            get
            {
                // Each property reads ViewState first and the field otherwise. The setters write
                // both, so the field covers only the current request while the ViewState copy
                // carries the value across postbacks. The default width of 100 becomes
                // Unit.Pixel(100) in CreateChildControls.
                if (this.ViewState[this.UniqueID + "TextBoxWidth"] == null)
                    return this._TextBoxWidth;
                else
                    return int.Parse(this.ViewState[this.UniqueID + "TextBoxWidth"].ToString());
            }
            set
            {
                this._TextBoxWidth = value;
                this.ViewState[this.UniqueID + "TextBoxWidth"] = value;
            }
        }

        [Localizable(true), Bindable(true), DefaultValue(""), Category("PopCalendar"), Description("获取或设置按钮图片，默认为自带资源文件")]
        public string CalendarImageUrl
        {
            get
            {
                if (this.ViewState[this.UniqueID + "CalendarImageUrl"] == null)
                    return _CalendarImageUrl;
                else
                    return this.ViewState[this.UniqueID + "CalendarImageUrl"].ToString();
            }
            set
            {
                _CalendarImageUrl = value;
                this.ViewState[this.UniqueID + "CalendarImageUrl"] = value;
            }
        }

        [Bindable(true), DefaultValue(""), Localizable(true), Description("获取或设置时间显示格式，默认为：yyyy-mm-dd"), Category("PopCalendar")]
        public string FormatDateTime
        {
            get
            {
                if (this.ViewState[this.UniqueID + "FormatDateTime"] == null)
                    return this._FormatDateTime;
                else
                    return this.ViewState[this.UniqueID + "FormatDateTime"].ToString();
            }
            set
            {
                this._FormatDateTime = value;
                this.ViewState[this.UniqueID + "FormatDateTime"] = value;
            }
        }
        private int _TextBoxWidth = 100;

        private string _FormatDateTime = "yyyy-mm-dd";

        [DefaultValue(true), Localizable(true), Description("获取或设置是否只可以选择输入，默认为true"), Bindable(true), Category("PopCalendar")]
        public bool ReadOnly
        {
            get
            {
                if (this.ViewState[this.UniqueID + "ReadOnly"] == null)
                    return this._ReadOnly;
                else
                    return bool.Parse(this.ViewState[this.UniqueID + "ReadOnly"].ToString());
            }
            set
            {
                this._ReadOnly = value;
                this.ViewState[this.UniqueID + "ReadOnly"] = value;
            }
        }
        private bool _ReadOnly = true;

        [Category("PopCalendar"), Description("获取或设置控件的值"), Localizable(true), Bindable(true)]
        public string Text
        {
            get
            {
                // EnsureChildControls runs first so both children exist. Which child is read
                // depends on ReadOnly at the moment of the call.
                this.EnsureChildControls();
                if (this.ReadOnly == true)
                    return this.hiddenField.Value;
                else
                    return this.textBox.Text;
            }
            set
            {
                // The value is kept in ViewState, which the children copy during
                // CreateChildControls; children already built take it here.
                this.ViewState[this.UniqueID + "Text"] = value;
                if (this.ChildControlsCreated)
                {
                    textBox.Text = value;
                    hiddenField.Value = value;
                }
            }
        }

        private string _CalendarImageUrl = string.Empty;
        #endregion General Properties

        #region Child Controls Create

        private TextBox textBox;

        private HiddenField hiddenField;
        /// <summary>
        /// 重载重写父类的Controls属性，用于确保在生成子控件前重新装载
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                this.EnsureChildControls();
                return base.Controls;
            }
        }

        /// <summary>
        /// 向页面输出Html
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            #region Html
            //只读设置
            if (this.ReadOnly == true)
            {
                // A read-only TextBox does not take its posted value back, so the box is refilled
                // from the hidden field before rendering. This keeps the shown text equal to the
                // value Text returns.
                textBox.Text = hiddenField.Value;
            }

            writer.WriteLine("<!-- PopCalendar Start -->");
            writer.WriteLine("<!-- Copyright 2008-2010 DalvaRix (www.vendor.example) -->");
            // The outer div takes this control's ClientID, and the inner divs and the image add
            // suffixes to it.
            writer.WriteLine("<div id=\"" + this.ClientID + "\">");
            writer.WriteLine("<div id=\"" + this.ClientID + "_TextBox\" style=\"float:left;\">");
            textBox.RenderControl(writer);
            hiddenField.RenderControl(writer);

            writer.WriteLine("</div>");
            writer.WriteLine("<div id=\"" + this.ClientID + "_Icon\" style=\"float:left;\">");
            // The children's ClientIDs are read at render time, so they carry this naming
            // container's prefix and stay distinct when several calendars share a page.
            writer.WriteLine("<img id=\"" + this.ClientID + "_CImage1\" style=\"cursor:pointer;\" onclick=\"popUpCalendar(this,document.getElementById('"
                        + this.textBox.ClientID + "'),document.getElementById('" + this.hiddenField.ClientID + "'),'" + this.FormatDateTime + "')\" src=\"" + this.MyCalendarImageUrl + "\" />");
            writer.WriteLine("</div>");
            writer.WriteLine("</div>");
            writer.WriteLine("<!-- PopCalendar End -->");
            #endregion Html
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // RegisterClientScriptResource keys on type and resource name, so several calendars on
            // one page emit the script only once.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "DalvaRix.Controls.Web.PopCalendar.js");

        }

        /// <summary>
        /// 添加子控件
        /// </summary>
        protected override void CreateChildControls()
        {
            #region TextBox
            textBox = new TextBox();
            textBox.ID = "CalendarText";
            // ReadOnly is copied into the box only here. Changing it after the children exist
            // still switches which child Text reads, but leaves the box's own ReadOnly unchanged.
            textBox.ReadOnly = this.ReadOnly;
            // Both children start from the same stored Text, so they agree until postback data or
            // client script changes one of them.
            if (this.ViewState[this.UniqueID + "Text"] != null)
                textBox.Text = this.ViewState[this.UniqueID + "Text"].ToString();

            textBox.Width = Unit.Pixel(this.TextBoxWidth);
            this.Controls.Add(textBox);
            #endregion

            #region Hidden Value

            hiddenField = new HiddenField();
            hiddenField.ID = "hiddenField";

            if (this.ViewState[this.UniqueID + "Text"] != null)
                hiddenField.Value = this.ViewState[this.UniqueID + "Text"].ToString();
            this.Controls.Add(hiddenField);
            #endregion
        }
        #endregion Child Controls Create

        #region Method
        /// <summary>
        /// 返回TextBox
        /// </summary>
        /// <returns></returns>
        public string GetText()
        {
            // Behaves like the Text getter.
            return this.Text;
        }

        /// <summary>
        /// 设置TextBox
        /// </summary>
        /// <param name="value"></param>
        public void SetTextBox(string value)
        {
            // Behaves like the Text setter.
            this.Text = value;
        }

        /// <summary>
        /// 返回TextBox值的DateTime类型
        /// </summary>
        /// <returns>DateTime类TextBox值</returns>
        public DateTime GetDateTime()
        {
            // Convert.ToDateTime parses with the current culture; FormatDateTime is only passed to
            // the client script and plays no part here.
            try
            {
                // Reads Text, so in read-only mode the date comes from the hidden field. Any value
                // that cannot be parsed gives DateTime.MinValue.
                return Convert.ToDateTime(this.Text);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        private string MyCalendarImageUrl
        {
            get
            {
                // A blank or whitespace-only CalendarImageUrl falls back to the image embedded as
                // a web resource.
                if (CalendarImageUrl.Trim() == string.Empty)
                {
                    return this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.PopCalendar.gif");
                }
                else
                {
                    return CalendarImageUrl;
                }
            }
        }
        #endregion Method
    }
}
