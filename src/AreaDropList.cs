/*
 * Builds a hierarchical area picker from an XML resource embedded in the assembly. The
 * AreaDataTable getter streams that XML into a three-column DataTable and keeps it in the
 * application cache. CreateChildControls hands that table, plus a level list from GetSelectItems,
 * to a single DropList child. ShowLevel decides both how many levels of rows the table holds and
 * how many lists are named, so the data and the lists stay in step. Text and SText read and write
 * straight through that child.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Xml;
using System.Reflection;
using System.IO;

namespace DalvaRix.Controls.Web
{

    [DefaultProperty("Text"), ToolboxData("<{0}:AreaDropList runat=server></{0}:AreaDropList>")]
    public class AreaDropList : CompositeControl
    {

        #region General Properties

        /// <summary>
        /// 需要显示等级
        /// 1、省
        /// 2、省市
        /// 3、省市区县
        /// </summary>
        [Browsable(false)]
        public int ShowLevel
        {
            get
            {
                // ShowLevel is kept in ViewState under a key prefixed with the control ID, so a
                // value set on first load survives postbacks. An unset value reads as 0, which
                // GetSelectItems and AreaDataTable both treat as all three levels.
                if (this.ViewState[this.ID + "ShowLevel"] != null)
                    return int.Parse(this.ViewState[this.ID + "ShowLevel"].ToString());
                return 0;
            }
            set
            {
                this.ViewState[this.ID + "ShowLevel"] = value;
            }
        }

        /// <summary>
        /// 是否使用Cookie
        /// </summary>
        [Category("DataTree"), Browsable(true), Description("是否使用Cookie")]
        public string UseCookie
        {
            get
            {
                // UseCookie is a string rather than a bool and reads as "true" when never set. Its
                // only use here is being copied to the child's UseCookie in CreateChildControls.
                if (this.ViewState[this.ID + "UseCookie"] != null)
                    return this.ViewState[this.ID + "UseCookie"].ToString();
                return "true";
            }
            set
            {
                this.ViewState[this.ID + "UseCookie"] = value;
            }
        }
        #endregion General Properties

        #region Child Controls Create

        /// <summary>
        /// 获取或设置控件的值
        /// </summary>
        public string Text
        {
            get
            {
                // Text works on the DropList found under ID "DP1", so it reflects whatever value
                // that child holds. The cast expects CreateChildControls to have added that child.
                DropList dp1 = (DropList)this.FindControl("DP1");
                return dp1.Text;
            }
            set
            {
                DropList dp1 = (DropList)this.FindControl("DP1");
                dp1.Text = value;
            }
        }

        /// <summary>
        /// 获取DropList的文本值
        /// </summary>
        public string SText
        {
            get
            {
                DropList dp1 = (DropList)this.FindControl("DP1");
                return dp1.SText;
            }
        }

        /// <summary>
        /// 重载重写父类的Controls属性，用于确保在生成子控件前重新装载
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                // EnsureChildControls here means any access to Controls builds the DropList first,
                // so _DP1 is set by the time Render uses it.
                this.EnsureChildControls();
                return base.Controls;
            }
        }

        private DropList _DP1;

        protected override void CreateChildControls()
        {
            // Clearing first keeps the collection to the one DropList if child creation runs
            // again.
            this.Controls.Clear();

            _DP1 = new DropList();
            _DP1.ID = "DP1";
            // Example: with ShowLevel 2, SelectItems is "prov,city" and AreaDataTable holds only
            // province and city rows, so the list names and the data levels match.
            _DP1.SelectItems = GetSelectItems();
            // These three field names must match the column names created in AreaDataTable;
            // changing either side alone breaks the link between the child and the table.
            _DP1.ParentField = "ParentArea";
            _DP1.ValueField = "PK_Area";
            _DP1.TextField = "AreaName";
            _DP1.TopParentValue = "86";
            _DP1.UseCookie = this.UseCookie;
            // Reading AreaDataTable here means the XML is parsed on the first creation for a given
            // ID and ShowLevel; later creations take the table from the cache.
            _DP1.ListDataTable = this.AreaDataTable;

            this.Controls.Add(_DP1);
        }
        #endregion Child Controls Create

        #region DataTable From XmlDocument
        /// <summary>
        /// 获取转换并缓存后的DataTable地区列表
        /// </summary>
        private DataTable AreaDataTable
        {
            get
            {
                DataTable dtArea = null;

                // The cache key uses the control ID and ShowLevel, so instances with the same ID
                // and ShowLevel, on any page, share one table built with the rows of that level.
                string cacheKey = this.ID + this.ShowLevel + "DropAreaDataTable";
                // On a miss the table is built and inserted. On a hit the stored instance is
                // returned, so every caller with the same key shares one DataTable object.
                if (GetCache(cacheKey) == null)
                {
                    dtArea = new DataTable();
                    #region DataTable Column
                    DataColumn dcPK = new DataColumn("PK_Area", System.Type.GetType("System.String"));
                    DataColumn dcParentID = new DataColumn("ParentArea", System.Type.GetType("System.String"));
                    DataColumn dcText = new DataColumn("AreaName", System.Type.GetType("System.String"));
                    // Columns are added as PK_Area, AreaName, ParentArea. The rows below set
                    // values by column name, so this order does not affect them.
                    dtArea.Columns.Add(dcPK);
                    dtArea.Columns.Add(dcText);
                    dtArea.Columns.Add(dcParentID);

                    #endregion DataTable Column

                    #region XmlDocument
                    //加载嵌入式资源XML文件
                    string resName = "DalvaRix.Controls.Web.Area.area.xml";
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    // The resource is looked up by its full manifest name, which must match the
                    // embedded file's name exactly.
                    Stream myStream = myAssembly.GetManifestResourceStream(resName);
                    XmlTextReader xtr = new XmlTextReader(myStream);

                    // country, prov and city hold the code of the most recently read element of
                    // each kind, so each row's parent is the last element of the level above read
                    // before it. Example: a province with code P1 followed by a nested city with
                    // code C1 gives the row PK_Area C1, ParentArea P1. This depends on child
                    // elements coming after their parent in document order.
                    string country = string.Empty;
                    string prov = string.Empty;
                    string city = string.Empty;
                    string county = string.Empty;
                    //将XML文件转换成DataTable
                    while (xtr.Read())
                    {
                        // Country elements add no row. Their code only becomes the ParentArea of
                        // the provinces that follow, so provinces are the top rows of the table.
                        if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "country")
                        {
                            country = xtr.GetAttribute("code");
                        }

                        if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "province")
                        {
                            prov = xtr.GetAttribute("code");

                            DataRow dr = dtArea.NewRow();
                            dr["PK_Area"] = prov;
                            dr["ParentArea"] = country;
                            dr["AreaName"] = xtr.GetAttribute("name");

                            dtArea.Rows.Add(dr); //绑定到表
                        }

                        // Level filter: ShowLevel 1 adds provinces only, 2 adds provinces and
                        // cities, and 0 or 3 and above add counties as well. A negative ShowLevel
                        // passes neither test, so only province rows are added.
                        if (this.ShowLevel == 0 || this.ShowLevel > 1)
                        {
                            if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "city")
                            {
                                city = xtr.GetAttribute("code");

                                DataRow dr = dtArea.NewRow();
                                dr["PK_Area"] = city;
                                dr["ParentArea"] = prov; //父级为Province
                                dr["AreaName"] = xtr.GetAttribute("name");

                                dtArea.Rows.Add(dr); //绑定到表
                            }

                            if (this.ShowLevel == 0 || this.ShowLevel > 2)
                            {
                                if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "county")
                                {
                                    county = xtr.GetAttribute("code");

                                    DataRow dr = dtArea.NewRow();
                                    dr["PK_Area"] = county;
                                    dr["ParentArea"] = city; //父级为City
                                    dr["AreaName"] = xtr.GetAttribute("name");

                                    dtArea.Rows.Add(dr); //绑定到表
                                }
                            }
                        }
                    }
                    xtr.Close();

                    #endregion XmlDocument

                    // The insert has no expiry or dependency, so the table stays until the runtime
                    // cache evicts it, and later XML changes are not picked up before then.
                    SetCache(cacheKey, dtArea);
                }
                else
                {
                    dtArea = (DataTable)GetCache(cacheKey);
                }

                return dtArea;
            }
        }
        #endregion DataTable From XmlDocument

        #region Render
        protected override void Render(HtmlTextWriter writer)
        {
            // Render skips the base WebControl output and writes only the child DropList, so no
            // outer tag or style of this control appears.
            _DP1.RenderControl(writer);
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write(this.Text);
        }
        #endregion Render

        #region Private Method

        /// <summary>
        /// 获取下拉列表选项
        /// 默认3级下拉列表为：省市区县
        /// 1、省
        /// 2、省市
        /// 3、省市区县
        /// </summary>
        /// <returns>返回具体下拉列表选项</returns>
        private string GetSelectItems()
        {
            //得到此控件从(省市区县)DropDownList
            string itemStr = "prov,city,county";

            string[] itemArr = itemStr.Split(',');
            string returnStr = string.Empty;
            if (itemArr.Length > 0)
            {
                // ShowLevel 0 or below returns the full list. Otherwise each level up to ShowLevel
                // appends a name and a comma. Example: ShowLevel 2 builds "prov,city,", and the
                // Substring step removes the trailing comma to give "prov,city". Any value above 3
                // gives the same result as 3.
                if (this.ShowLevel <= 0)  //得到所有等级
                {
                    returnStr = itemStr;
                }
                else
                {
                    if (this.ShowLevel > 0)
                    {
                        returnStr += itemArr[0] + ",";
                        if (this.ShowLevel > 1)
                        {
                            returnStr += itemArr[1] + ",";
                        }
                        if (this.ShowLevel > 2)
                        {
                            returnStr += itemArr[2] + ",";
                        }
                    }
                    if (returnStr != string.Empty) returnStr = returnStr.Substring(0, returnStr.Length - 1);
                }
            }
            return returnStr;
        }

        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <param name="CacheKey">缓存名称</param>
        /// <returns>对象</returns>
        private static object GetCache(string CacheKey)
        {
            // HttpRuntime.Cache is shared by every request in the application, so the cached table
            // is not per page or per user.
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            return objCache[CacheKey];
        }

        /// <summary>
        /// 把数据加入缓存
        /// </summary>
        /// <param name="CacheKey">缓存名称</param>
        /// <param name="objObject">对象数据</param>
        private static void SetCache(string CacheKey, object objObject)
        {
            System.Web.Caching.Cache objCache = HttpRuntime.Cache;
            objCache.Insert(CacheKey, objObject);
        }
        #endregion Private Method

    }
}
