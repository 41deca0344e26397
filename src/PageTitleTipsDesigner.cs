/*
 * Supplies the design-time view for a control: a fixed 160 by 30 pixel dotted placeholder box with
 * a text label. Resizing is switched off in the designer.
 */
using System.Text;
using System.ComponentModel.Design;

namespace DalvaRix.Controls.Web
{
    public class PageTitleTipsDesigner : ControlsDesigner
    {
        public override string GetDesignTimeHtml()
        {
            System.Text.StringBuilder content = new System.Text.StringBuilder();
            content.AppendFormat("<span style=\"display:block; text-align:center; font-size:14px; font-family: Arial; background-color: #eeeeee; padding:2px; border: #cccccc dotted 2px; width:160px; height:30px;line-height:30px;\">PageTitleTips-JavaCript</span>");
            return content.ToString();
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
