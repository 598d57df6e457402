using System.Windows.Forms;

namespace Pridevex.PCController.Interfaces
{
    /// <summary>
    /// A view of the main window (a dockable form) with the form that holds it and where it docks.
    /// </summary>
    public interface IView
    {
        Form ViewContainer { get; }

        DockStyle DockStyle { get; set; }
    }
}
