using System.IO;
using System.Text;
using Xunit;

namespace DalvaRix.Controls.Web.Tests
{
    /// <summary>Each control's job on the example's Default.aspx, run as ASP.NET runs it.</summary>
    public class ExamplePageTests
    {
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
