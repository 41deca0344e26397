/*
 * Renders a chain of HTML select elements that a client-side dropList script links into a
 * cascading list, and maps the user's choices back into server properties on postback. During
 * prerender the script file is added to the page header. Render then writes a hidden field, one
 * dropList.add call per data row, one select per name in SelectItems, and a function that copies
 * the chosen option texts into the hidden field. On postback LoadPostData rebuilds Text from each
 * select's posted value and SText from the hidden field, and a change of Text raises TextChanged.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Data;

namespace DalvaRix.Controls.Web
{
    /// <summary>
    ///级联下拉列表控件
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:DropList runat=server></{0}:DropList>")
    ]
    public class DropList : System.Web.UI.WebControls.WebControl, IPostBackDataHandler
    {
        /// <summary>
        /// Rows supplying the text, parent and value columns for every option. This is a plain
        /// field, not ViewState, so it must be assigned on each request that renders, because
        /// RenderControls reads its Rows directly.
        /// </summary>
        private DataTable _ListDataTable;//数据
        /// <summary>
        /// Hidden field that the generated SetDropListText function fills with the comma-joined
        /// texts of the selected options; LoadPostData reads it back into SText.
        /// </summary>
        private HiddenField _SText;

        public event EventHandler TextChanged;

        #region 属性
        /// <summary>
        /// Creating child controls on first access guarantees that _SText exists before Render or
        /// LoadPostData touch it.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        /// <summary>
        /// 数据列表
        /// </summary>
        [Category("DropList")]
        [Browsable(false)]
        [Description("数据列表")]
        public DataTable ListDataTable
        {
            get
            {
                return this._ListDataTable;
            }
            set
            {
                this._ListDataTable = value;
            }
        }

        /// <summary>
        /// 下拉列表框列表，用“,”分割
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("下拉列表框列表，用“,”分割")]
        public string SelectItems
        {
            get
            {
                // ViewState keys are prefixed with the control ID, so with ID "dl1" this entry is
                // stored as "dl1SelectItems"; every property below follows the same pattern.
                if (this.ViewState[this.ID + "SelectItems"] != null)
                {
                    return this.ViewState[this.ID + "SelectItems"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "SelectItems"] = value;
            }
        }

        /// <summary>
        /// 显示文本字段，多个用 | 隔开
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("显示文本字段，多个用 | 隔开")]
        public string TextField
        {
            get
            {
                if (this.ViewState[this.ID + "TextField"] != null)
                {
                    return this.ViewState[this.ID + "TextField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "TextField"] = value;
            }
        }

        /// <summary>
        /// 数据项目值字段，多个用 | 隔开
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("数据项目值字段，多个用 | 隔开")]
        public string ValueField
        {
            get
            {
                if (this.ViewState[this.ID + "ValueField"] != null)
                {
                    return this.ViewState[this.ID + "ValueField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "ValueField"] = value;
            }
        }

        /// <summary>
        /// 父字段关联字段，一般为主键
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("父字段关联字段，一般为主键")]
        public string ParentField
        {
            get
            {
                if (this.ViewState[this.ID + "ParentField"] != null)
                {
                    return this.ViewState[this.ID + "ParentField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "ParentField"] = value;
            }
        }

        /// <summary>
        /// 主键
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("主键")]
        public string PKField
        {
            get
            {
                if (this.ViewState[this.ID + "PKField"] != null)
                {
                    return this.ViewState[this.ID + "PKField"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "PKField"] = value;
            }
        }

        /// <summary>
        /// 最上级下拉列表字段
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("最上级下拉列表字段")]
        public string TopParentValue
        {
            get
            {
                if (this.ViewState[this.ID + "TopParentValue"] != null)
                {
                    return this.ViewState[this.ID + "TopParentValue"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "TopParentValue"] = value;
            }
        }

        /// <summary>
        /// 是否使用Cookie
        /// </summary>
        [Browsable(true)]
        [Category("DropList")]
        [Description("是否使用Cookie")]
        public string UseCookie
        {
            get
            {
                // Kept as a string and written unquoted into the dropList constructor call, so it
                // must be a JavaScript expression such as true or false; an unset value yields
                // "true".
                if (this.ViewState[this.ID + "UseCookie"] != null)
                {
                    return this.ViewState[this.ID + "UseCookie"].ToString();
                }
                else
                {
                    return "true";
                }
            }
            set
            {
                this.ViewState[this.ID + "UseCookie"] = value;
            }
        }

        /// <summary>
        /// 获取选中项的值
        /// </summary>
        [Browsable(false)]
        [Category("DropList")]
        [Description("获取选中项的值")]
        public string Text
        {
            get
            {
                // Comma-separated values of the chosen options, one for each select that posted a
                // non-empty value. LoadPostData rebuilds it, and RenderControls uses it to mark
                // rows as selected.
                if (this.ViewState[this.ID + "Text"] != null)
                {
                    return this.ViewState[this.ID + "Text"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "Text"] = value;
            }
        }

        /// <summary>
        /// 获取选中项的文本
        /// </summary>
        [Browsable(false)]
        [Category("DropList")]
        [Description("获取选中项的文本")]
        public string SText
        {
            get
            {
                // Comma-separated display texts of the selected options, as copied into the hidden
                // field on the client.
                if (this.ViewState[this.ID + "SText"] != null)
                {
                    return this.ViewState[this.ID + "SText"].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this.ViewState[this.ID + "SText"] = value;
            }
        }

        private string JsUrl
        {
            get
            {
                // The web resource URL of the embedded droplist.js is computed once and then
                // cached in ViewState.
                if (this.ViewState[this.ID + "JsUrl"] == null || this.ViewState[this.ID + "JsUrl"].ToString() == string.Empty)
                {
                    this.ViewState[this.ID + "JsUrl"] = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "DalvaRix.Controls.Web.DropList.droplist.js");
                }
                return this.ViewState[this.ID + "JsUrl"].ToString();
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Writes the hidden field first, then the selects and their setup scripts, then the
        /// SetDropListText function their onChange handlers call; base rendering is not used, so no
        /// outer tag is written.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            //注意添加顺序
            _SText.RenderControl(output);
            RenderControls(output);
            RenderScript(output);
        }

        /// <summary>
        /// The script include is added here because the page header must already contain it when
        /// the header is rendered, which happens before this control renders.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RenderScript();
        }

        protected override void CreateChildControls()
        {
            this.Controls.Clear();

            _SText = new System.Web.UI.WebControls.HiddenField();
            // The fixed ID is the basis of the ClientID used by the client function and of the
            // UniqueID read in LoadPostData.
            _SText.ID = "SText";
            this.Controls.Add(_SText);
        }

        private void RenderScript()
        {
            // Adds the script tag only when CheckContainFile.CheckContainJsFile does not report
            // the URL, so several DropLists on one page share one include; the page needs a
            // server-side header.
            if (!CheckContainFile.CheckContainJsFile(this.JsUrl, this.Page))
            {
                this.Page.Header.Controls.Add(new LiteralControl("<script type=\"text/javascript\" src=\"" + this.JsUrl + "\" charset=\"gb2312\"></script>"));
            }
        }

        /// <summary>
        /// Emits, in order, the dropList constructor, the add calls, the select elements and
        /// finally initcontrol, so the client object holds all rows before the selects are
        /// initialised.
        /// </summary>
        private void RenderControls(HtmlTextWriter output)
        {
            // Split always returns at least one element, so an empty SelectItems still produces
            // one select whose id is ClientID + "_".
            string[] selectitemlist = this.SelectItems.Split(',');
            string itemstring = string.Empty;

            string[] shlist = Text.Split(',');//保存的gselect是用,分隔的
            string selection = string.Empty;

            if (selectitemlist.Length > 0)
            {
                for (int i = 0; i <= selectitemlist.Length - 1; i++)
                {
                    // Prefixing keeps select ids unique per control: ClientID "dl1" and
                    // SelectItems "prov,city" give "dl1_prov" and "dl1_city", and itemstring
                    // becomes "dl1_prov,dl1_city" once the trailing comma is cut.
                    selectitemlist[i] = this.ClientID + "_" + selectitemlist[i];
                }

                for (int i = 0; i <= selectitemlist.Length - 1; i++)
                {
                    itemstring = itemstring + selectitemlist[i] + ",";
                }
                itemstring = itemstring.Substring(0, itemstring.Length - 1);
            }
            output.Write("<script type=\"text/javascript\">\r\n");
            // The client object lives in a global named ClientID + "_dl", which the onChange
            // handlers and the initcontrol call refer to.
            output.Write(this.ClientID + "_dl = new dropList('" + this.ClientID + "_dl','" + this.ClientID + "','" + itemstring + "','" + TopParentValue + "'," + UseCookie + ");\r\n");

            if (shlist.Length > 0)
            {
                for (int i = 0; i <= shlist.Length - 1; i++)
                {
                    // Builds selection with a leading comma; for example, Text "3,15" gives
                    // ",3,15", and the comma added below lets whole values be matched.
                    selection = selection + "," + shlist[i];
                }
            }
            if (ListDataTable.Rows.Count > 0)
            {
                for (int i = 0; i <= ListDataTable.Rows.Count - 1; i++)
                {
                    // Searching ",3,15," for ",value," finds 15 but not 1 or 5. Only rows whose
                    // value appears in Text receive the extra 'true' argument.
                    if ((selection + ",").IndexOf("," + ListDataTable.Rows[i][ValueField].ToString() + ",") > -1)
                    {
                        // JavaScriptStringEncode keeps quotes and backslashes in the data from
                        // ending the single-quoted script literals.
                        output.Write(this.ClientID + "_dl.add('" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][TextField].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][ParentField].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][ValueField].ToString()) + "','true');\r\n");
                    }
                    else
                    {
                        output.Write(this.ClientID + "_dl.add('" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][TextField].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][ParentField].ToString()) + "','" + HttpUtility.JavaScriptStringEncode(ListDataTable.Rows[i][ValueField].ToString()) + "');\r\n");
                    }
                }
            }

            output.Write("</script>\r\n");

            int selectcounts = selectitemlist.Length;
            if (selectcounts > 0)
            {
                for (int i = 0; i <= selectcounts - 1; i++)
                {
                    string child = "";
                    if (i < selectcounts - 1)
                    {
                        // Each select's onChange passes its own id and the next select's id to
                        // changelocation; the last select passes an empty child id.
                        child = selectitemlist[i + 1];
                    }
                    else
                    {
                        child = "";
                    }

                    // The name equals the id, so posted values arrive under the ClientID-based
                    // keys that LoadPostData reads.
                    output.Write(
            "<select id=\"" + selectitemlist[i] + "\" name=\"" + selectitemlist[i] + "\" onChange=\"" + this.ClientID + "_dl.changelocation('" + selectitemlist[i] + "','" + child + "');SetDropListText_" + this.ClientID + "();\" ></select>\r\n");
                }
            }
            //控制这几个装载顺序。
            output.Write("<script type='text/javascript'>\r\n");
            output.Write(this.ClientID + "_dl.initcontrol();\r\n");
            output.Write("</script>\r\n");

            // This empty input puts the control's UniqueID into the posted form, which is how the
            // page finds this control and calls LoadPostData.
            output.Write("<input type='hidden' name='" + this.UniqueID + "'>");

        }

        /// <summary>
        /// Generates SetDropListText_ plus ClientID, which joins the selected option text of every
        /// select with commas and stores the result in the hidden field.
        /// </summary>
        private void RenderScript(HtmlTextWriter output)
        {
            output.WriteLine("<script type=\"text/javascript\">");
            output.WriteLine("function SetDropListText_" + this.ClientID + "(){");

            string[] selectitemlist = this.SelectItems.Split(',');
            StringBuilder sbl = new StringBuilder();
            if (selectitemlist.Length > 0)
            {
                for (int i = 0; i <= selectitemlist.Length - 1; i++)
                {
                    selectitemlist[i] = this.ClientID + "_" + selectitemlist[i];
                    sbl.Append("document.getElementById(\"" + selectitemlist[i] + "\").options[document.getElementById(\"" + selectitemlist[i] + "\").selectedIndex].text");
                    sbl.Append("+\",\"+");
                }
            }
            string val = sbl.ToString();
            // Each iteration appends the five-character separator +","+, and cutting five
            // characters removes the last one. Split always yields an element, so the builder is
            // never empty here.
            val = val.Substring(0, val.Length - 5);
            output.WriteLine("document.getElementById(\"" + _SText.ClientID + "\").value=" + val + ";");
            output.WriteLine("}");
            output.WriteLine("</script>");
        }
        #endregion

        #region IPostBackDataHandler 成员  实现TextChanged事件

        /// <summary>
        /// The page calls this only after LoadPostData returned true, that is, when Text changed.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
            this.OnTextChanged(EventArgs.Empty);
        }

        protected void OnTextChanged(EventArgs e)
        {
            if (this.TextChanged != null)
                this.TextChanged(this, e);
        }

        /// <summary>
        /// Reads each select's value posted under ClientID + "_" + name and joins them with commas;
        /// for example, posted 3 and 15 give "3,15". SText is updated silently, and only a change
        /// of Text returns true.
        /// </summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string oldText = this.Text;
            string oldSText = this.SText;
            string newText = string.Empty;
            string newSText = string.Empty;

            string[] selectitemlist = this.SelectItems.Split(',');

            StringBuilder sbl = new StringBuilder();
            if (selectitemlist.Length > 0)
            {
                for (int i = 0; i <= selectitemlist.Length - 1; i++)
                {
                    string val = postCollection[this.ClientID + "_" + selectitemlist[i]];

                    // Empty values, such as a level left unselected, are skipped, so Text can hold
                    // fewer entries than there are selects.
                    if (val != string.Empty)
                    {
                        sbl.Append(val).Append(",");
                    }
                }
            }
            newText = sbl.ToString();

            // Ensures _SText exists so that its UniqueID can be used as the post key.
            EnsureChildControls();
            newSText = postCollection[_SText.UniqueID];

            if (newText != string.Empty)
            {
                // Drops the trailing comma left by the loop.
                newText = newText.Substring(0, newText.Length - 1);
            }

            if (oldSText == null || !oldSText.Equals(newSText))
            {
                this.SText = newSText;
            }

            if (oldText == null || !oldText.Equals(newText))
            {
                this.Text = newText;
                return true;
            }
            return false;
        }
        #endregion

    }

    /// <summary>
    /// 解析控件类
    /// </summary>
    public class ControlsDesigner : ControlDesigner
    {
        /// <summary>
        /// Design-time placeholder: a fixed-size grey dotted box showing only the control's ID.
        /// ProvinceAndCity and WebFileUpload use it through their Designer attribute.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            Control dropList = (Control)Component;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<span style=\"display:block; text-align:center; font-size:14px; font-family: Arial; background-color: #eeeeee; padding:2px; border: #cccccc dotted 2px; width:160px; height:30px;line-height:30px;\">{0}</span>", dropList.ID);
            return sb.ToString();
        }

        /// <summary>
        /// False keeps the designer from offering resize handles for the placeholder.
        /// </summary>
        public override bool AllowResize
        {
            get
            {
                return false;
            }
        }

    }
}
