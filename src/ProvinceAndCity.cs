/*
 * Renders a province select and a city select from an embedded XML list, with client script that
 * refills the city options when the province changes. On postback it reports the chosen city value
 * as Text. Render loads the list into two index-aligned ArrayLists, writes the shared script once
 * per page, and then writes both selects with the options matching Text preselected. Only the city
 * select posts under UniqueID, so LoadPostData receives a province name followed by a city name
 * and raises TextChanged when this differs from the stored Text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI.Design.WebControls;
using System.Collections;
using System.Collections.Specialized;


namespace DalvaRix.Controls.Web
{
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:ProvinceAndCity runat=server></{0}:ProvinceAndCity>"),
    Designer(typeof(ControlsDesigner))
    ]
    public class ProvinceAndCity : System.Web.UI.WebControls.WebControl, IPostBackDataHandler
    {
        public event EventHandler TextChanged;

        /// <summary>
        /// Holds province names in parr and, at the same index in carr, the list of that province's
        /// city names; GetPandC fills both.
        /// </summary>
        ArrayList parr = new ArrayList();
        ArrayList carr = new ArrayList();

        [
        Bindable(true),
        Category("Appearance"),
        DefaultValue("")
        ]
        public string Text
        {
            get
            {
                // Returns null rather than an empty string when nothing is stored. A stored value
                // is the province name concatenated with the city name.
                if (ViewState["Text"] != null)
                {
                    return ViewState["Text"].ToString();
                }
                return null;
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        protected override void Render(HtmlTextWriter output)
        {
            GetPandC();

            // The empty script block is registered only as a marker, so a second control of this
            // type on the page skips this block and reuses the group array and redirectff.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("PandC_clientScript"))
            {
                output.WriteLine("<script language=\"JavaScript\">");
                // group[0] holds only the placeholder option, and group[i + 1] holds the cities of
                // province i. This matches the province select's indexes, because that select's
                // first option is its own placeholder.
                output.WriteLine("var groups=" + (parr.Count + 1) + ";");

                output.WriteLine("var group=new Array(groups);");

                output.WriteLine("for (i=0; i<groups; i++)");

                output.WriteLine("group[i]=new Array();");

                output.WriteLine("group[0][0]=new Option(\"请选择市\",\"\");");

                //init
                for (int i = 0; i < carr.Count; i++)
                {
                    ArrayList ar = (ArrayList)carr[i];

                    // The first option carries the province name as its value, while each city
                    // option uses province + city; for example, province A and city B give value
                    // AB.
                    output.WriteLine("group[" + (i + 1) + "][0]=new Option(\"请选择市\",\"" + parr[i] + "\");");

                    for (int j = 0; j < ar.Count; j++)
                    {
                        output.WriteLine("group[" + (i + 1) + "][" + (j + 1) + "]=new Option(\"" + ar[j] + "\",\"" + parr[i] + ar[j] + "\");");
                    }
                }

                // redirectff(x, obj) removes every option of obj except the first, copies group[x]
                // into it, and selects the first option.
                output.WriteLine("function redirectff(x,obj){");
                output.WriteLine("for (m=obj.options.length-1;m>0;m--)");
                output.WriteLine("obj.options[m]=null;");
                output.WriteLine("for (i=0;i<group[x].length;i++){");
                output.WriteLine("obj.options[i]=new Option(group[x][i].text,group[x][i].value);");
                output.WriteLine("obj.options[0].selected=true;");
                output.WriteLine("}}");
                output.WriteLine("</script>");
                //插入JS代码
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "PandC_clientScript", "");
            }


            // The province select's id and name are ID + "_p", so LoadPostData never reads it; its
            // onChange passes the selected index to redirectff together with the city select.
            output.Write("<select id=\"" + ID + "_p\" name=\"" + ID + "_p\" onChange=\"redirectff(this.options.selectedIndex,document.getElementById('" + ID + "'))\" ");
            if (CssClass != "")
            {
                output.Write(" class=\"" + CssClass + "\"");
            }
            output.Write(">");
            output.Write("<option>请选择省</option>");


            // psel ends as 1 + the index of the last province whose name occurs anywhere in Text,
            // or stays 0 when Text is null or matches none; it chooses which city list to prefill.
            int psel = 0;
            for (int i = 0; i < parr.Count; i++)
            {
                if (Text != null)
                {
                    if (Text.IndexOf(parr[i].ToString()) > -1)
                    {
                        output.Write("<option selected>" + parr[i].ToString() + "</option>");
                        psel = i + 1;
                    }
                    else
                    {
                        output.Write("<option>" + parr[i].ToString() + "</option>");
                    }
                }
                else
                {
                    output.Write("<option>" + parr[i].ToString() + "</option>");
                }
            }

            output.Write("</select>");

            
            output.Write("&nbsp;&nbsp;");
            // The city select is named with UniqueID, so its posted value arrives under
            // postDataKey in LoadPostData.
            output.Write("<select id=\"" + ID + "\" name=\"" + UniqueID + "\"" );
            if (CssClass != "")
            {
                output.Write(" class=\"" + CssClass + "\"");
            }
            output.Write(">");
            output.Write("<option value=\"\">请选择市</option>");
            if (psel > 0)
            {
                ArrayList ar = (ArrayList)carr[psel - 1];

                for (int j = 0; j < ar.Count; j++)
                {
                    // A city option is preselected only when Text equals province + city exactly.
                    output.Write("<option value=\"" + parr[psel - 1] + ar[j] + "\"" + (Text == parr[psel - 1].ToString() + ar[j] ? " selected" : "") + ">" + ar[j] + "</option>");
                }
            }
            output.Write("</select>");
        }

        /// <summary>
        /// Streams the embedded XML. A province start element opens a new city list, each city
        /// element adds its name attribute, and the province end element appends the list to carr,
        /// keeping carr aligned with parr. Entries are appended to the instance fields on every
        /// call.
        /// </summary>
        private void GetPandC()
        {
            ArrayList ccarr = new ArrayList();

            Assembly myAssembly = Assembly.GetExecutingAssembly();
            Stream stm = myAssembly.GetManifestResourceStream("DalvaRix.Controls.Web.ProvinceAndCity.xml");

            XmlTextReader xtr = new XmlTextReader(stm);
            // With a null XmlResolver, the reader does not resolve external references.
            xtr.XmlResolver = null;

            while (xtr.Read())
            {
                if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "province")
                {
                    parr.Add(xtr.GetAttribute("name"));
                    ccarr = new ArrayList();
                }


                if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "city")
                {
                    ccarr.Add(xtr.GetAttribute("name"));
                }

                if (xtr.NodeType == XmlNodeType.EndElement && xtr.Name == "province")
                {
                    carr.Add(ccarr);
                }
            }

            xtr.Close();
        }  


        public virtual void RaisePostDataChangedEvent()
        {
            OnTextChanged(EventArgs.Empty);
        }

        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        /// <summary>
        /// An unset Text (null) always counts as changed; returning true makes the page call
        /// RaisePostDataChangedEvent.
        /// </summary>
        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string oldText = this.Text;
            string newText = postCollection[postDataKey];
            if ((oldText == null) || !oldText.Equals(newText))
            {
                this.Text = newText;
                return true;
            }
            return false;
        }


    }
}
