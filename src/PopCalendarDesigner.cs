/*
 * Supplies a web control's design-time view: a grey dotted box of fixed width with the control's
 * ID centred, and resizing disabled.
 */
using System.Text;

namespace DalvaRix.Controls.Web
{
    public class PopCalendarDesigner : System.Web.UI.Design.ControlDesigner
    {
       
        /// <summary>
        /// 设计器说明
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            System.Web.UI.WebControls.WebControl PopCalendar = (System.Web.UI.WebControls.WebControl)Component;
            StringBuilder sb = new StringBuilder();
            // The box takes the control's Height, while its width stays fixed at 144px.
            sb.AppendFormat("<span style=\"display:block; align:center; valign:middle; font-size:small; font-family: Arial; background-color: #eeeeee; padding:2px; border: #cccccc dotted 2px; width:144px; height:{0};\"><center>{1}</center></span>", PopCalendar.Height, PopCalendar.ID);
            return sb.ToString();
        }

        public override bool AllowResize
        {
            get
            {
                return false;
            }
        }
    }
}
