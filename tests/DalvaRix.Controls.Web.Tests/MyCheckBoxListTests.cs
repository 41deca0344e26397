/*
 * Checks how MyCheckBoxList's SelectedValues, SelectedTexts and SelectedItems setters check items,
 * and how the getters read them back, using a fresh three-item list for each setter so earlier
 * checks do not leak.
 */
using System.Web.UI.WebControls;
using DalvaRix.Controls.Web;
using Xunit;

namespace DalvaRix.Controls.Web.Tests
{
    public class MyCheckBoxListTests
    {
        private static MyCheckBoxList NewList()
        {
            MyCheckBoxList list = new MyCheckBoxList();
            list.Items.Add(new ListItem("Apple", "a"));
            list.Items.Add(new ListItem("Banana", "b"));
            list.Items.Add(new ListItem("Cherry", "c"));
            return list;
        }

        [Fact]
        public void SelectedValuesTextsAndItemsCheckTheMatchingItems()
        {
            MyCheckBoxList list = NewList();
            list.SelectedValues = "a,c";
            Assert.Equal("a,c", list.SelectedValues);
            Assert.Equal("Apple,Cherry", list.SelectedTexts);

            // An empty value string leaves the earlier checks in place instead of clearing them.
            list.SelectedValues = "";
            Assert.Equal("a,c", list.SelectedValues);

            list = NewList();
            list.SelectedTexts = "Banana";
            Assert.Equal("b", list.SelectedValues);

            list = NewList();
            ListItemCollection wanted = new ListItemCollection();
            wanted.Add(new ListItem("Cherry", "c"));
            // Items are matched against the list's own items, so exactly one entry comes back.
            list.SelectedItems = wanted;
            Assert.Equal("c", list.SelectedValues);
            Assert.Single(list.SelectedItems);
        }
    }
}
