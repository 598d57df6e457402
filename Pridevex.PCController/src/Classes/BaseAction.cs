/*
 * Base for the form action classes: it keeps the ControllerManager passed in and a HAL reference
 * that subclasses may set.
 */
#region Using

using System.Windows.Forms;

using Pridevex.ZWave;
using Pridevex.PCController.Controllers;
using Pridevex.Framework;
using Pridevex.Framework.UI;
using Pridevex.Framework.UI.Controls;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL.Actions;

using WeifenLuo.WinFormsUI.Docking;

#endregion

namespace Pridevex.PCController.Classes
{
    public class BaseAction
    {
        private ControllerManager mControllerManager;
        private ActionsHAL mActionsHAL;

        internal ControllerManager ControllerManager
        {
            get { return mControllerManager; }
        }

        public BaseAction(ControllerManager controllerManager)
        {
            mControllerManager = controllerManager;
        }

        /// <summary>
        /// True only for the two controller library values, ControllerStaticLib and ControllerLib.
        /// </summary>
        public bool IsControllerLibrary(Libraries library)
        {
            return library == Libraries.ControllerStaticLib || library == Libraries.ControllerLib;
        }

        /// <summary>
        /// Null until a subclass assigns it; AssociationsFormActions sets it to its own HAL.
        /// </summary>
        public ActionsHAL ActionsHAL
        {
            get { return mActionsHAL; }
            set { mActionsHAL = value; }
        }

    }
}
