/*
 * Edits the advanced timing options of one scene device action: start level, start and level
 * delays, abort-if-different, and the device's no-command flag. The constructor copies these from
 * the NodeActionDTO and SceneProxyDevice into its own properties, so bindings edit copies. Only OK
 * saves them to the service and writes them back to the passed objects; closing any other way
 * leaves both unchanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for AdvancedOptions.xaml
    /// </summary>
    public partial class AdvancedOptions : Window
    {
        private bool _setStartLevel;
        private int _startLevel;
        private int _startDelay;
        private int _levelDelay;

        public SELNERIO.Common.NodeActionDTO nodeAction { get; set; }
        private Guid sceneId { get; set; }
        private Guid sceneDeviceId { get; set; }
        private SELNERIO.InControl.Gui.HaProxy.SceneProxyDevice device { get; set; }

        public bool setStartLevel
        {
            get { return this._setStartLevel; }
            set { this._setStartLevel = value; }
        }

        public int startLevel
        {
            get { return this._startLevel; }
            set { this._startLevel = value; }
        }

        public int startDelay
        {
            get { return this._startDelay; }
            set { this._startDelay = value; }
        }

        public int levelDelay
        {
            get { return this._levelDelay; }
            set { this._levelDelay = value; }
        }

        public bool noCommand  { get; set; }
        public bool abortIfDifferent  { get; set; }

        /// <summary>
        /// DataContext is assigned before InitializeComponent; the bound properties are already
        /// filled by then.
        /// </summary>
        public AdvancedOptions(SELNERIO.Common.NodeActionDTO nodeAction, SELNERIO.InControl.Gui.HaProxy.SceneProxyDevice proxyDevice)
        {
            this.nodeAction = nodeAction;
            this.setStartLevel = nodeAction.setStartValue;
            this.startLevel = nodeAction.startValue;
            this.startDelay = nodeAction.startDelay;
            // levelDelay maps to milliSecondTimeSpan and startLevel to startValue; btnOk_Click
            // writes them back the same way.
            this.levelDelay = nodeAction.milliSecondTimeSpan;
            // noCommand lives on the scene device rather than the node action and is saved by a
            // separate service call.
            this.noCommand = proxyDevice.noCommand;
            this.abortIfDifferent = nodeAction.abortIfDifferent;
            this.sceneId = proxyDevice.sceneId;
            this.sceneDeviceId = proxyDevice.sceneDeviceId;
            this.device = proxyDevice;
            this.DataContext = this;
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The service save runs first; if it throws, none of the local objects have been
            // changed yet.
            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.saveAdvancedSceneOptions(this.nodeAction.nodeActionId, this.setStartLevel, this.startLevel, this.startDelay, this.levelDelay, this.abortIfDifferent);
            this.nodeAction.startValue = this.startLevel;
            this.nodeAction.startDelay = this.startDelay;
            this.nodeAction.milliSecondTimeSpan = this.levelDelay;
            this.nodeAction.setStartValue = this.setStartLevel;
            this.nodeAction.abortIfDifferent = this.abortIfDifferent;
            this.device.noCommand = this.noCommand;
            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.setSceneDeviceNoCommand(this.sceneId, this.sceneDeviceId, this.noCommand);

            // No DialogResult is set, so a caller using ShowDialog gets false back even after the
            // save.
            this.Close();

            return;
  
        }

        private void Grid_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                SELNERIO.InControl.Gui.Util.launchBrowser("http://docs.example/home/advanced-scene-options");
            }
        }
    }
}
