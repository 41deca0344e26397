/*
 * Composite control that shows a label above a panel holding a Repeater of link buttons, one per
 * row of a DataTable kept in ViewState. CreateChildControls builds the children and hooks
 * ItemCommand, and OnPreRender binds the repeater to DataSource on every request. Clicking a row's
 * button writes that row's Name into the label. PersonTemplate creates each row's button and fills
 * it from the Code and Name columns during data binding.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Drawing.Design;

namespace DalvaRix.Controls.Web
{
    [Designer(typeof(ControlsDesigner))]
    [ToolboxData("<{0}:MyRepeater runat=server></{0}:MyRepeater>")]
    [DefaultProperty("Text")]
    public class MyRepeater : CompositeControl
    {
        [DefaultValue(""), Category("Appearance"), Localizable(true)]
        [Bindable(true)]
        public string Text
        {
            get
            {
                string s = (string)ViewState["Text"];
                return ((s == null) ? String.Empty : s);
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        BasicPanel panel1;
        Repeater rp;
        Label lb1;

        /// <summary>
        /// 绑定数据源，数据源必须包含Code及Name列
        /// </summary>
        [Browsable(false), Bindable(true)]
        public DataTable DataSource
        {
            get
            {
                // The table is stored in ViewState under a key built from ClientID, so it is
                // serialized into the page and read back on postback.
                if (ViewState[this.ClientID + "DataSource"] != null)
                {
                    return (DataTable)ViewState[this.ClientID + "DataSource"];
                }
                return null;
            }
            set
            {
                ViewState[this.ClientID + "DataSource"] = value;
            }
        }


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
        /// 输出控件html
        /// </summary>
        /// <param name="output"></param>
        protected override void Render(HtmlTextWriter output)
        {
            lb1.RenderControl(output);
            panel1.RenderControl(output);
        }


        /// <summary>
        /// 预加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Binding here, after postback events, rebuilds the items on each request from
            // DataSource. The table must therefore have Code and Name columns for PersonTemplate's
            // lookups.
            rp.DataSource = this.DataSource;
            rp.DataBind();
        }

        /// <summary>
        /// 生成较控件
        /// </summary>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            CreateComponent();
            SetComponentEvent();
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        private void CreateComponent()
        {
            lb1 = new Label();
            panel1 = new BasicPanel();
            rp = new System.Web.UI.WebControls.Repeater();

            lb1.ID = "lb1";
            this.Controls.Add(lb1);
            panel1.ID = "Panel1";
            BasicPanel MyTemplateP = new BasicPanel();
            // A newly created Repeater has no ItemTemplate, so PersonTemplate is always used. The
            // extra instance created in MyTemplateP sits in the panel beside the repeater, outside
            // its items.
            if (rp.ItemTemplate == null)
                rp.ItemTemplate = new PersonTemplate("Code", "Name");
            rp.ItemTemplate.InstantiateIn(MyTemplateP); 
                 
            rp.ID = "Repeater1"; 
            panel1.Controls.Add(rp);
            panel1.Controls.Add(MyTemplateP);

            this.Controls.Add(panel1);
        }
        /// <summary>
        /// 添加控件的事件
        /// </summary>
        private void SetComponentEvent()
        {
            rp.ItemCommand += new RepeaterCommandEventHandler(lkbSelect_Click);
        }

        protected void lkbSelect_Click(object sender, RepeaterCommandEventArgs e)
        {
            // Header and footer items have index -1, so only data items respond, and only to the
            // SelectPerson command set by PersonTemplate. The button is found by its ID inside the
            // clicked item.
            if (e.Item.ItemIndex >= 0 && e.CommandName == "SelectPerson")
            {
                LinkButton lkb = e.Item.FindControl("lkbutton") as LinkButton;
                lb1.Text = "选择项是：" + lkb.Text;
            }

        }

    }

    class PersonTemplate : System.Web.UI.Control, ITemplate
    { 
        string _Code;
        string _Name;
        public PersonTemplate(string Code, string Name)
        {
            _Code = Code;
            _Name = Name;
        }

        void ITemplate.InstantiateIn(Control container)
        {
            LinkButton lb = new LinkButton();

            lb.ID = "lkbutton";
            lb.CommandName = "SelectPerson";
            lb.CausesValidation = false;

            lb.DataBinding += new EventHandler(LinkButtonBindData);
            container.Controls.Add(new LiteralControl("<br/>"));
            container.Controls.Add(lb);

        }

        private void LinkButtonBindData(object sender, EventArgs e)
        {
            LinkButton lb = sender as LinkButton;
            // The button's NamingContainer is the RepeaterItem, so "DataItem." plus the column
            // name reads that column from the row being bound. CommandArgument gets the Code value
            // and Text gets the Name value.
            lb.CommandArgument = DataBinder.Eval(lb.NamingContainer, "DataItem." + _Code).ToString();

            lb.Text = DataBinder.Eval(lb.NamingContainer, "DataItem." + _Name).ToString();
        }
    }
    /// <summary>
    /// BasicPanel adds nothing to Panel except INamingContainer, which makes it prefix its
    /// children's IDs.
    /// </summary>
    class BasicPanel : Panel, INamingContainer
    {

    }
}
