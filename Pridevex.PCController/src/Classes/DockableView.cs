using Pridevex.PCController.Interfaces;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
namespace Pridevex.PCController.Classes
{
    /// <summary>
    /// Represents the  dockable view.
    /// </summary>
    public class DockableView : DockContent, IView
    {
        #region Properties

        /// <summary>
        /// Gets the view container reference.
        /// </summary>
        public Form ViewContainer
        {
            get { return this; }
        }

        #region Fields

        /// <summary>
        /// This field is public, so it can be set directly without going through the DockStyle
        /// property.
        /// </summary>
        public DockStyle mDockStyle = DockStyle.None;
        #endregion Fields

        /// <summary>
        /// Gets or sets the dock style.
        /// </summary>
        public DockStyle DockStyle
        {
            get { return mDockStyle; }
            set { mDockStyle = value; }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Raises the Layout event.
        /// </summary>
        /// <param name="levent">A LayoutEventArgs that contains the event data</param>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Only a layout of this view itself records its dock position. Left is the only state
            // that is mapped, and other states keep the last value.
            if (levent.AffectedControl is DockableView)
            {
                if (DockState == DockState.DockLeft)
                    DockStyle = DockStyle.Left;
                else
                {
                    return;
                }
            }
        }
        #endregion Methods
    }
}
