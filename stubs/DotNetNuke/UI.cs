// Stand-in for DotNetNuke (the host program), not DotNetNuke itself: the label and text editor
// user controls, whose markup is controls/LabelControl.ascx and controls/TextEditor.ascx.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DotNetNuke.UI.UserControls
{
    public class LabelControl : UserControl
    {
        public string Text { get; set; }
        public string ControlName { get; set; }
    }

    public class TextEditor : UserControl
    {
        /// <summary>The editing box, created from TextEditor.ascx.</summary>
        public TextBox RichText;

        public string Text
        {
            get { return RichText.Text; }
            set { RichText.Text = value; }
        }
    }
}
