/*
 * Label whose Text setter may be called from any thread: off the UI thread the assignment is
 * queued with BeginInvoke and applied later, so reading Text straight after setting it can still
 * return the old text.
 */
namespace Pridevex.Framework.UI.Controls
{
    public class ThreadSafeLabel : System.Windows.Forms.Label
    {
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                lock (this)
                {
                    SetText(value);
                }
            }
        }

        public delegate void SetTextDelegate(string value);
        private void SetText(string value)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetTextDelegate(SetText), value);
            }
            else
            {
                base.Text = value;
            }
        }
    }
}
