using System.Web.UI;

// Embedded scripts, styles and images that the controls ask WebResource.axd for
[assembly: WebResource("DalvaRix.Controls.Web.DropList.droplist.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.PopCalendar.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.PopCalendar.gif", "image/gif")]
