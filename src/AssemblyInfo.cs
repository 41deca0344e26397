using System.Web.UI;

// Embedded scripts, styles and images that the controls ask WebResource.axd for
[assembly: WebResource("DalvaRix.Controls.Web.DropList.droplist.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.PopCalendar.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.PopCalendar.gif", "image/gif")]
[assembly: WebResource("DalvaRix.Controls.Web.CalendarIcon.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.CalendarIcon.css", "text/css")]
[assembly: WebResource("DalvaRix.Controls.Web.CalendarIcon.gif", "image/gif")]
[assembly: WebResource("DalvaRix.Controls.Web.ControlTips.js", "text/javascript")]
[assembly: WebResource("DalvaRix.Controls.Web.ControlTips.css", "text/css")]
[assembly: WebResource("DalvaRix.Controls.Web.ControlTips.gif", "image/gif")]
[assembly: WebResource("DalvaRix.Controls.Web.ControlTipsLine.gif", "image/gif")]
