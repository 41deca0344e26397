/*
 * Extends CheckBoxList with three views of the checked items: comma-joined values, comma-joined
 * texts, and a collection of the item objects. Each getter walks Items in order. Each setter only
 * checks items that match and never unchecks any that are already checked.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

namespace DalvaRix.Controls.Web
{
    [ToolboxData("<{0}:MyCheckBoxList runat=server></{0}:MyCheckBoxList>")]
    public class MyCheckBoxList : CheckBoxList
    {
        /// <summary>
        /// 获取或设置选中项的值,以半角逗号分隔
        /// </summary>
        [Browsable(true)]
        [Bindable(true)]
        [Description("获取或设置选中项的值,以半角逗号分隔")]
        public string SelectedValues
        {
            get
            {
                string returnStr = string.Empty;

                // Example: items with values A, B and C, with A and C checked, give "A,C". With
                // nothing checked, the result stays empty and the trim step is skipped.
                for (int i = 0; i <= this.Items.Count - 1; i++)
                {
                    if (this.Items[i].Selected == true)
                        returnStr += this.Items[i].Value + ",";
                }

                if (returnStr != string.Empty) returnStr = returnStr.Substring(0, returnStr.Length - 1);

                return returnStr;
            }

            set
            {
                // An empty string changes nothing. Each part of the split is compared exactly with
                // every item, so "B,X" checks B, ignores X and leaves A and C checked. A value
                // that itself contains a comma is split apart and cannot match.
                if (value != string.Empty)
                {
                    string[] strItems = value.Split(',');

                    for (int i = 0; i <= this.Items.Count - 1; i++)
                    {
                        for (int j = 0; j <= strItems.Length - 1; j++)
                        {
                            if (strItems[j] == this.Items[i].Value)
                            {
                                this.Items[i].Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置选中项的文本,以半角逗号分隔
        /// </summary>
        [Browsable(true)]
        [Bindable(true)]
        [Description("获取或设置选中项的文本,以半角逗号分隔")]
        public string SelectedTexts
        {
            get
            {
                string returnStr = string.Empty;

                for (int i = 0; i <= this.Items.Count - 1; i++)
                {
                    if (this.Items[i].Selected == true)
                        returnStr += this.Items[i].Text + ",";
                }

                if (returnStr != string.Empty) returnStr = returnStr.Substring(0, returnStr.Length - 1);

                return returnStr;
            }

            set
            {
                // Matching is on Text here, so all items sharing a listed text are checked
                // together.
                if (value != string.Empty)
                {
                    string[] strItems = value.Split(',');

                    for (int i = 0; i <= this.Items.Count - 1; i++)
                    {
                        for (int j = 0; j <= strItems.Length - 1; j++)
                        {
                            if (strItems[j] == this.Items[i].Text)
                            {
                                this.Items[i].Selected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取或设置选中项,返回ListItemCollection
        /// </summary>
        [Browsable(true)]
        [Bindable(true)]
        [Description("获取或设置选中项,返回ListItemCollection")]
        public ListItemCollection SelectedItems
        {
            get
            {
                // The new collection holds the same ListItem objects as Items, so changing a
                // returned item changes the list itself.
                ListItemCollection returnItems = new ListItemCollection();

                for (int i = 0; i <= this.Items.Count - 1; i++)
                {
                    if (this.Items[i].Selected == true) returnItems.Add(this.Items[i]);

                }

                return returnItems;
            }

            set
            {
                ListItemCollection values = value;

                for (int i = 0; i <= this.Items.Count - 1; i++)
                {
                    for (int j = 0; j <= values.Count - 1; j++)
                    {
                        // ListItem.Equals compares Value and Text, so items from another list, or
                        // newly built ones with the same Value and Text, count as matches.
                        if (this.Items[i].Equals(values[j]))
                        {
                            this.Items[i].Selected = true;
                        }
                    }
                }
            }
        }
    }
}
