<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable kinds = new DataTable();
        kinds.Columns.Add("ID");
        kinds.Columns.Add("ParentID");
        kinds.Columns.Add("Name");
        kinds.Rows.Add("1", "0", "Fruit");
        kinds.Rows.Add("2", "1", "Apple");
        kinds.Rows.Add("3", "1", "Pear");
        kinds.Rows.Add("4", "0", "Vegetable");
        kinds.Rows.Add("5", "4", "Carrot");
        kinds.Rows.Add("6", "4", "Cabbage");
        kinds.Rows.Add("12", "4", "Lamb's lettuce");
        DropList1.ListDataTable = kinds;
        DropList1.SelectItems = "kind,item";
        DropList1.TextField = "Name";
        DropList1.ValueField = "ID";
        DropList1.ParentField = "ParentID";
        DropList1.TopParentValue = "0";

        if (!IsPostBack)
        {
            DataTable people = new DataTable();
            people.Columns.Add("Code");
            people.Columns.Add("Name");
            people.Rows.Add("01", "Zhang San");
            people.Rows.Add("02", "Li Si");
            people.Rows.Add("03", "Wang Wu");
            MyRepeater1.DataSource = people;
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            Result.Text = Server.HtmlEncode("DropList: " + DropList1.Text + " / " + DropList1.SText
                + "; AreaDropList: " + AreaDropList1.Text + " / " + AreaDropList1.SText
                + "; ProvinceAndCity: " + PandC.Text
                + "; PopCalendar: " + PopCalendar1.Text + " / " + PopCalendar1.GetDateTime().ToString("yyyy-MM-dd")
                + "; MyCheckBoxList: " + MyCheckBoxList1.SelectedValues + " / " + MyCheckBoxList1.SelectedTexts
                + "; WebFileUpload: " + WebFileUpload1.fileUrl);
        }
    }
</script>
<html>
<head runat="server"><meta http-equiv="Content-Type" content="text/html; charset=utf-8" /><title>DalvaRix.Controls.Web</title></head>
<body>
<form id="form1" runat="server">
<p>DropList: <dr:DropList ID="DropList1" runat="server" /></p>
<p>AreaDropList: <dr:AreaDropList ID="AreaDropList1" runat="server" /></p>
<p>ProvinceAndCity: <dr:ProvinceAndCity ID="PandC" runat="server" /></p>
<p>PopCalendar: <dr:PopCalendar ID="PopCalendar1" runat="server" /></p>
<div style="clear:both">CalendarIcon, ControlTips: <asp:TextBox ID="DateBox" runat="server" />
<dr:CalendarIcon ID="CalendarIcon1" runat="server" ControlToBind="DateBox" />
<dr:ControlTips ID="Tips1" runat="server" ControlToBind="DateBox" Text="点击右边的图标选择日期" /></div>
<p>MyCheckBoxList: <dr:MyCheckBoxList ID="MyCheckBoxList1" runat="server" RepeatLayout="Flow">
<asp:ListItem Value="a" Text="Apple" /><asp:ListItem Value="b" Text="Banana" /><asp:ListItem Value="c" Text="Cherry" />
</dr:MyCheckBoxList></p>
<p>MyRepeater: <dr:MyRepeater ID="MyRepeater1" runat="server" /></p>
<p>WebFileUpload: <dr:WebFileUpload ID="WebFileUpload1" runat="server" /></p>
<p><asp:Button ID="Submit" runat="server" Text="Submit" /></p>
<p><asp:Label ID="Result" runat="server" /></p>
</form>
</body>
</html>
