/*
 * Drives the example's Default.aspx and a generated master-page variant through ExampleSite,
 * posting forms the way a browser would. Each test checks the rendered HTML, the text of the
 * Result element, and the embedded scripts, styles and images that the page links to. Submit and
 * most tests start from a fresh GET, so every post carries that page's own view state. Served and
 * AssertGif follow script, link and image URLs to confirm those resources are served. Nested
 * checks the controls inside a content placeholder, where their client ids and form names carry
 * container prefixes.
 */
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
        /// <summary>
        /// Posts a fresh GET of Default.aspx with the Submit button's pair ahead of the given
        /// fields, so the button's click handler runs. Post replaces any scraped input that has the
        /// same name as a given field.
        /// </summary>
        private static Response Submit(params string[] fields)
        {
            // Name then value, because Post reads fields two at a time.
            string[] click = { "Submit", "Submit" };
            return ExampleSite.Post(ExampleSite.Get("/Default.aspx"), click.Concat(fields).ToArray());
        }

        /// <summary>The body of the file that a tag of the page refers to (script src, link href) and that holds text.</summary>
        private static string Served(Response page, string tag, string attr, string text)
        {
            // Only tags with at least one attribute match, since the pattern needs a space after
            // the tag name.
            foreach (Match m in Regex.Matches(page.Body, "<" + tag + " [^>]*>"))
            {
                string url = ExampleSite.Attr(m.Value, attr);
                // A tag without the attribute is skipped rather than fetched.
                Response file = url == null ? null : ExampleSite.Get(url);
                // The first referenced file that answers 200 and contains the text wins; null
                // means no such file was found.
                if (file != null && file.Status == 200 && file.Body.Contains(text)) return file.Body;
            }
            return null;
        }

        /// <summary>GET of a page whose controls sit in a master page's content, a naming container.</summary>
        private static Response Nested()
        {
            // The GET forces the lazy host to start, which sets Dir and recreates the site folder
            // before anything is written into it.
            ExampleSite.Get("/Default.aspx");
            string master = Path.Combine(ExampleSite.Dir, "Nested.master");
            // Start deletes the site copy on each run, so these two files are written once per
            // run, on the first call.
            if (!File.Exists(master))
            {
                File.WriteAllText(master, "<%@ Master Language=\"C#\" %><html><head runat=\"server\"></head><body>"
                    + "<form runat=\"server\"><asp:ContentPlaceHolder ID=\"Main\" runat=\"server\" /></form></body></html>");
                // Page_Load fills Cal only when it is empty, so a posted value survives postback.
                // ShowLevel 1 on the area list is what the area test relies on to find provinces
                // without cities.
                File.WriteAllText(Path.Combine(ExampleSite.Dir, "Nested.aspx"), "<%@ Page Language=\"C#\" MasterPageFile=\"~/Nested.master\" %>"
                    + "<script runat=\"server\">void Page_Load(object s, EventArgs e) { if (Cal.Text == \"\") Cal.Text = \"2026-12-31\"; }</script>"
                    + "<asp:Content ContentPlaceHolderID=\"Main\" runat=\"server\"><dr:AreaDropList ID=\"AreaDropList1\" runat=\"server\" ShowLevel=\"1\" />"
                    + "<dr:ProvinceAndCity ID=\"PandC\" runat=\"server\" /><dr:PopCalendar ID=\"Cal\" runat=\"server\" />"
                    + "<asp:TextBox ID=\"Box\" runat=\"server\" /><dr:ControlTips ID=\"Tips\" runat=\"server\" ControlToBind=\"Box\" /></asp:Content>");
            }
            return ExampleSite.Get("/Nested.aspx");
        }

        /// <summary>
        /// Fails unless the URL answers 200 and the body starts with the six-byte GIF89a signature.
        /// </summary>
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
            // The served script must both define dropList and contain changelocation.
            Assert.Contains("dropList.prototype.changelocation", Served(page, "script", "src", "function dropList("));

            // The two select names carry the chosen values, and SText carries the matching texts
            // joined by commas.
            Response back = Submit("DropList1_kind", "4", "DropList1_item", "12", "SText", "Vegetable,Lamb's lettuce");
            Assert.Contains("DropList: 4,12 / Vegetable,Lamb's lettuce;", ExampleSite.TextOf(back, "Result"));
            Assert.Contains("DropList1_dl.add('Vegetable','0','4','true');", back.Body);
            Assert.Contains("DropList1_dl.add('Lamb\\u0027s lettuce','4','12','true');", back.Body);
            Assert.Contains("DropList1_dl.add('Fruit','0','1');", back.Body);
        }

        [Fact]
        public void AreaDropListListsTheAreasAndKeepsTheChosenOnes()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            // Each area row is added as text, parent code, own code; a province's parent is 86.
            Assert.Contains("AreaDropList1_DP1_dl.add('广东省','86','440000');", page.Body);
            Assert.Contains("AreaDropList1_DP1_dl.add('深圳市','440000','440300');", page.Body);
            Assert.Contains("AreaDropList1_DP1_dl.add('福田区','440300','440304');", page.Body);

            // The select names use underscores, while SText is posted under the control's
            // $-separated unique name.
            Response back = Submit("AreaDropList1_DP1_prov", "440000", "AreaDropList1_DP1_city", "440300",
                "AreaDropList1_DP1_county", "440304", "AreaDropList1$SText", "广东省,深圳市,福田区");
            Assert.Contains("AreaDropList: 440000,440300,440304 / 广东省,深圳市,福田区;", ExampleSite.TextOf(back, "Result"));

            // The nested page's list has ShowLevel 1, so a province appears but its city rows must
            // not.
            Response provinces = Nested();
            Assert.Contains("_DP1_dl.add('广东省','86','440000');", provinces.Body);
            Assert.DoesNotContain("'深圳市','440000','440300'", provinces.Body);
        }

        [Fact]
        public void ProvinceAndCityKeepsTheChosenCityAcrossPostbacks()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains("group[3][0]=new Option(\"请选择市\",\"广东\");", page.Body);
            Assert.Contains("group[3][2]=new Option(\"深圳\",\"广东深圳\");", page.Body);
            Assert.Contains("<option>江苏</option><option>浙江</option><option>广东</option>", page.Body);

            // PandC_p is the province select and PandC the city select; the posted city value
            // joins province and city.
            Response back = Submit("PandC_p", "广东", "PandC", "广东深圳");
            Assert.Contains("ProvinceAndCity: 广东深圳;", ExampleSite.TextOf(back, "Result"));

            // A second post with no fields only resubmits what the page rendered, so the city must
            // come back selected for Post to scrape it again.
            back = ExampleSite.Post(back, new[] { "Submit", "Submit" });
            Assert.Contains("ProvinceAndCity: 广东深圳;", ExampleSite.TextOf(back, "Result"));

            Response nested = Nested();
            // Inside the placeholder the select's name differs from its id, so the name is read
            // from the rendered tag.
            string city = ExampleSite.Attr(Regex.Match(nested.Body, "<select id=\"PandC\"[^>]*>").Value, "name");
            Assert.Contains("<option value=\"广东深圳\" selected>", ExampleSite.Post(nested, new[] { city, "广东深圳" }).Body);
        }

        [Fact]
        public void PopCalendarServesItsScriptAndIconAndReadsThePickedDate()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.NotNull(Served(page, "script", "src", "function popUpCalendar("));
            AssertGif(ExampleSite.Attr(Regex.Match(page.Body, "<img id=\"PopCalendar1_CImage1\"[^>]*>").Value, "src"));

            // Result shows the control's text, then its parsed date.
            Response back = Submit("PopCalendar1$hiddenField", "2026-12-13");
            Assert.Contains("PopCalendar: 2026-12-13 / 2026-12-13;", ExampleSite.TextOf(back, "Result"));

            // An unparsable value keeps its text, while the date falls back to DateTime.MinValue.
            back = Submit("PopCalendar1$CalendarText", "no date", "PopCalendar1$hiddenField", "no date");
            Assert.Contains("PopCalendar: no date / 0001-01-01;", ExampleSite.TextOf(back, "Result"));

            // The text box's name carries the container prefix; its value comes from the nested
            // page's Page_Load.
            Assert.Equal("2026-12-31", ExampleSite.Attr(Regex.Match(Nested().Body, "<input [^>]*Cal\\$CalendarText[^>]*>").Value, "value"));
        }

        [Fact]
        public void CalendarIconCallsItsScriptForTheBoundBoxAndServesItsFiles()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            // The third argument of funShowCalendar is the icon image's id, captured so the image
            // can be found and fetched.
            string icon = Regex.Match(page.Body, "funShowCalendar\\('','DateBox','([^']+)',5,6\\)").Groups[1].Value;
            Assert.NotEmpty(icon);
            AssertGif(ExampleSite.Attr(Regex.Match(page.Body, "<img [^>]*id=\"" + icon + "\"[^>]*>").Value, "src"));
            Assert.NotNull(Served(page, "script", "src", "function funShowCalendar("));
            // The stylesheet is identified by holding the #idCalendarBox rule.
            Assert.NotNull(Served(page, "link", "href", "#idCalendarBox"));
        }

        [Fact]
        public void ControlTipsBindsTheBoxToItsTipAndServesItsFiles()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            string box = Regex.Match(page.Body, "<input [^>]*id=\"DateBox\"[^>]*>").Value;
            // The box's focus handler names both the box and the tip div; the blur handler hides
            // that div.
            Assert.Equal("tipscontrolonfocus('DateBox','Tips_Tips1');", ExampleSite.Attr(box, "onfocus"));
            Assert.Equal("document.getElementById('Tips_Tips1').style.display='none';", ExampleSite.Attr(box, "onblur"));
            string tips = Regex.Match(page.Body, "<div id=\"Tips_Tips1\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Contains("<td class=\"TipsText\" colspan=\"3\">点击右边的图标选择日期</td>", tips);

            // The tip's inline background image and its img both have to be served as GIFs.
            AssertGif(Regex.Match(tips, "background-image:url\\('([^']*)'\\)").Groups[1].Value);
            AssertGif(ExampleSite.Attr(Regex.Match(tips, "<img [^>]*>").Value, "src"));
            Assert.NotNull(Served(page, "script", "src", "function tipscontrolonfocus("));
            Assert.NotNull(Served(page, "link", "href", ".TipsText"));

            string nestedBox = Regex.Match(Nested().Body, "<input [^>]*Main\\$Box[^>]*>").Value;
            // In the nested page the handler must use the box's real client id, which includes the
            // container prefix.
            Assert.Equal("tipscontrolonfocus('" + ExampleSite.Attr(nestedBox, "id") + "','Tips_Tips');", ExampleSite.Attr(nestedBox, "onfocus"));
        }

        [Fact]
        public void MyRepeaterShowsTheNameOfTheLinkPostedBack()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            Assert.Contains(">Zhang San</a>", page.Body);
            Assert.Contains(">Li Si</a>", page.Body);

            // Setting __EVENTTARGET to a row's link button mimics its postback; Post replaces the
            // scraped hidden field of that name. ctl01 is the row whose name the label must then
            // show.
            Response back = ExampleSite.Post(page, new[] { "__EVENTTARGET", "MyRepeater1$Panel1$Repeater1$ctl01$lkbutton" });
            Assert.Equal("选择项是：Li Si", ExampleSite.TextOf(back, "MyRepeater1_lb1"));
        }

        [Fact]
        public void WebFileUploadSavesAnAllowedFileOnly()
        {
            Response page = ExampleSite.Get("/Default.aspx");
            // Name and value of the upload button, so its click handler runs.
            string[] click = { "WebFileUpload1$Button1", "上传" };
            // A minimal GIF body, compared byte for byte with the saved file.
            byte[] gif = Encoding.ASCII.GetBytes("GIF89a\x01\x00\x01\x00\x00\x00\x00;");

            Response back = ExampleSite.Post(page, click, "dot.gif", gif);
            Assert.Equal("上传成功", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
            Assert.Equal(gif, File.ReadAllBytes(Path.Combine(ExampleSite.Dir, "upload", "dot.gif")));
            Assert.EndsWith("; WebFileUpload: ~/upload/dot.gif", ExampleSite.TextOf(back, "Result"));

            // The same bytes under an .exe name must be refused, left unsaved, and reported with
            // an empty path.
            back = ExampleSite.Post(page, click, "run.exe", gif);
            Assert.Equal("上传失败，格式或大小不允许", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
            Assert.False(File.Exists(Path.Combine(ExampleSite.Dir, "upload", "run.exe")));
            Assert.EndsWith("; WebFileUpload: ", ExampleSite.TextOf(back, "Result"));

            // With no file, Post still sends the upload part, with an empty filename and no bytes.
            back = ExampleSite.Post(page, click);
            Assert.Equal("上传失败，格式或大小不允许", ExampleSite.TextOf(back, "WebFileUpload1_Label1"));
        }
    }
}
