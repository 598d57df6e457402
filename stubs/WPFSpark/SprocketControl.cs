// Stand-in for WPFSpark's SprocketControl, the busy spinner: a plain indeterminate progress bar.
// 020 only sizes it and shows or hides it.
using System.Windows.Controls;

namespace WPFSpark
{
    public class SprocketControl : ProgressBar
    {
        public SprocketControl()
        {
            IsIndeterminate = true;
            MinHeight = 4;
        }
    }
}
