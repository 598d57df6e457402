using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;

namespace Pridevex.PCController.Interfaces
{
    /// <summary>
    /// Binds a view's controls to the actions when the view opens, and drops them when it closes.
    /// </summary>
    public interface IViewDispatcher
    {
        void Bind(IView view, ActionCollection actions, DocumentModel documentModel);

        void Drop(IView view, ActionCollection actions, DocumentModel documentModel);
    }
}
