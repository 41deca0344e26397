using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DalvaRix.Controls.Web.Tests
{
    /// <summary>Each control's job on the example's Default.aspx, run as ASP.NET runs it.</summary>
    public class ExamplePageTests
    {
        private static Response Submit(params string[] fields)
        {
            string[] click = { "Submit", "Submit" };
            return ExampleSite.Post(ExampleSite.Get("/Default.aspx"), click.Concat(fields).ToArray());
        }

        /// <summary>The body of the file that a tag of the page refers to (script src, link href) and that holds text.</summary>
        private static string Served(Response page, string tag, string attr, string text)
        {
            foreach (Match m in Regex.Matches(page.Body, "<" + tag + " [^>]*>"))
            {
                string url = ExampleSite.Attr(m.Value, attr);
                Response file = url == null ? null : ExampleSite.Get(url);
                if (file != null && file.Status == 200 && file.Body.Contains(text)) return file.Body;
            }
            return null;
        }

        private static void AssertGif(string src)
        {
            Response image = ExampleSite.Get(src);
            Assert.Equal(200, image.Status);
            Assert.Equal("GIF89a", Encoding.ASCII.GetString(image.Bytes, 0, 6));
        }

        [Fact]
        public void DropListKeepsThePostedValuesAndTexts()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains("dropList.prototype.changelocation", Served(page, "script", "src", "function dropList("));

            Response back = Submit("DropList1_kind", "1", "DropList1_item", "2", "SText", "Fruit,Apple");
            Assert.Contains("DropList: 1,2 / Fruit,Apple;", ExampleSite.TextOf(back, "Result"));
            Assert.Contains("DropList1_dl.add('Fruit','0','1','true');", back.Body);
            Assert.Contains("DropList1_dl.add('Apple','1','2','true');", back.Body);
            Assert.Contains("DropList1_dl.add('Pear','1','3');", back.Body);
        }

        [Fact]
        public void AreaDropListListsTheAreasAndKeepsTheChosenOnes()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains("AreaDropList1_DP1_dl.add('广东省','86','440000');", page.Body);
            Assert.Contains("AreaDropList1_DP1_dl.add('深圳市','440000','440300');", page.Body);
            Assert.Contains("AreaDropList1_DP1_dl.add('福田区','440300','440304');", page.Body);

            Response back = Submit("AreaDropList1_DP1_prov", "440000", "AreaDropList1_DP1_city", "440300",
                "AreaDropList1_DP1_county", "440304", "AreaDropList1$SText", "广东省,深圳市,福田区");
            Assert.Contains("AreaDropList: 440000,440300,440304 / 广东省,深圳市,福田区;", ExampleSite.TextOf(back, "Result"));
        }

        [Fact]
        public void ProvinceAndCityKeepsTheChosenCityAcrossPostbacks()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains("group[3][0]=new Option(\"请选择市\",\"广东\");", page.Body);
            Assert.Contains("group[3][2]=new Option(\"深圳\",\"广东深圳\");", page.Body);
            Assert.Contains("<option>江苏</option><option>浙江</option><option>广东</option>", page.Body);

            Response back = Submit("PandC_p", "广东", "PandC", "广东深圳");
            Assert.Contains("ProvinceAndCity: 广东深圳;", ExampleSite.TextOf(back, "Result"));

            back = ExampleSite.Post(back, new[] { "Submit", "Submit" });
            Assert.Contains("ProvinceAndCity: 广东深圳;", ExampleSite.TextOf(back, "Result"));
        }

        [Fact]
        public void PopCalendarServesItsScriptAndIconAndReadsThePickedDate()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.NotNull(Served(page, "script", "src", "function popUpCalendar("));
            AssertGif(ExampleSite.Attr(Regex.Match(page.Body, "<img id=\"PopCalendar1_CImage1\"[^>]*>").Value, "src"));

            Response back = Submit("PopCalendar1$CalendarText", "2026-12-13", "PopCalendar1$hiddenField", "2026-12-13");
            Assert.Contains("PopCalendar: 2026-12-13 / 2026-12-13;", ExampleSite.TextOf(back, "Result"));

            back = Submit("PopCalendar1$CalendarText", "no date", "PopCalendar1$hiddenField", "no date");
            Assert.Contains("PopCalendar: no date / 0001-01-01;", ExampleSite.TextOf(back, "Result"));
        }

        [Fact]
        public void CalendarIconCallsItsScriptForTheBoundBoxAndServesItsFiles()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            string icon = Regex.Match(page.Body, "funShowCalendar\\('','DateBox','([^']+)',5,6\\)").Groups[1].Value;
            Assert.NotEmpty(icon);
            AssertGif(ExampleSite.Attr(Regex.Match(page.Body, "<img [^>]*id=\"" + icon + "\"[^>]*>").Value, "src"));
            Assert.NotNull(Served(page, "script", "src", "function funShowCalendar("));
            Assert.NotNull(Served(page, "link", "href", "#idCalendarBox"));
        }

        [Fact]
        public void ControlTipsBindsTheBoxToItsTipAndServesItsFiles()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            string box = Regex.Match(page.Body, "<input [^>]*id=\"DateBox\"[^>]*>").Value;
            Assert.Equal("tipscontrolonfocus('DateBox','Tips_Tips1');", ExampleSite.Attr(box, "onfocus"));
            Assert.Equal("document.getElementById('Tips_Tips1').style.display='none';", ExampleSite.Attr(box, "onblur"));
            string tips = Regex.Match(page.Body, "<div id=\"Tips_Tips1\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Contains("<td class=\"TipsText\" colspan=\"3\">点击右边的图标选择日期</td>", tips);

            AssertGif(Regex.Match(tips, "background-image:url\\('([^']*)'\\)").Groups[1].Value);
            AssertGif(ExampleSite.Attr(Regex.Match(tips, "<img [^>]*>").Value, "src"));
            Assert.NotNull(Served(page, "script", "src", "function tipscontrolonfocus("));
            Assert.NotNull(Served(page, "link", "href", ".TipsText"));
        }

        [Fact]
        public void MyRepeaterShowsTheNameOfTheLinkPostedBack()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains(">Zhang San</a>", page.Body);
            Assert.Contains(">Li Si</a>", page.Body);

            Response back = ExampleSite.Post(page, new[] { "__EVENTTARGET", "MyRepeater1$Panel1$Repeater1$ctl01$lkbutton" });
            Assert.Equal("选择项是：Li Si", ExampleSite.TextOf(back, "MyRepeater1_lb1"));
        }

        [Fact]
        public void WebFileUploadSavesAnAllowedFileOnly()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            string[] click = { "WebFileUpload1$Button1", "上传" };
            byte[] gif = Encoding.ASCII.GetBytes("GIF89a\x01\x00\x01\x00\x00\x00\x00;");

            Response back = ExampleSite.Post(page, click, "dot.gif", gif);
            Assert.Equal("上传成功", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
            Assert.Equal(gif, File.ReadAllBytes(Path.Combine(ExampleSite.Dir, "upload", "dot.gif")));

            back = ExampleSite.Post(page, click, "run.exe", gif);
            Assert.Equal("上传失败，格式或大小不允许", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
            Assert.False(File.Exists(Path.Combine(ExampleSite.Dir, "upload", "run.exe")));

            back = ExampleSite.Post(page, click);
            Assert.Equal("上传失败，格式或大小不允许", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
        }
    }
}
