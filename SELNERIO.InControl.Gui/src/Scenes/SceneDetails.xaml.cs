using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// The Scenes tab's detail pane for the selected scene: its settings (bound to the
    /// SceneProxy, which saves them), its triggers and conditions (service get/save/remove
    /// SceneTrigger and SceneCondition, edited in the SceneTrigger_* and SceneCondition_* windows),
    /// its steps, each edited by a SceneDevice, and the scene's actions (activate, edit steps,
    /// remote activation).
    /// </summary>
    public partial class SceneDetails : UserControl
    {
        public SceneDetails()
        {
            InitializeComponent();
        }

        private SceneProxy scene
        {
            get { return DataContext as SceneProxy; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden, not Collapsed, so the pane keeps its layout space while no scene is
            // selected.
            dpScene.Visibility = scene == null ? Visibility.Hidden : Visibility.Visible;
            // Both lists are reloaded on every change, including a change to null, so clearing the
            // selection empties them.
            loadSteps();
            loadTriggersAndConditions();
        }

        /// <summary>
        /// Reads the scene's triggers and conditions from the service again.
        /// </summary>
        public void loadTriggersAndConditions()
        {
            // The lists are cleared before loading, so a null scene or a failed call leaves them
            // empty rather than showing the previous scene's entries.
            lstTriggers.ItemsSource = null;
            lstConditions.ItemsSource = null;
            if (scene == null)
                return;
            try
            {
                WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
                lstTriggers.ItemsSource = proxy.getSceneTriggers(scene.sceneId);
                lstConditions.ItemsSource = proxy.getSceneConditions(scene.sceneId);
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the pane stays usable with empty lists.
                Logger.writeLog("Error loading scene triggers and conditions", ex);
            }
        }

        private void btnAddDeviceTrigger_Click(object sender, RoutedEventArgs e)
        {
            editTrigger(null, SceneTriggerType.DeviceTrigger);
        }

        private void btnAddTimeTrigger_Click(object sender, RoutedEventArgs e)
        {
            editTrigger(null, SceneTriggerType.TimeTrigger);
        }

        private void lstTriggers_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SceneTrigger trigger = lstTriggers.SelectedItem as SceneTrigger;
            if (trigger != null)
                editTrigger(trigger, trigger.triggerType);
        }

        /// <summary>
        /// Opens the trigger's window (a new trigger when trigger is null) and saves the trigger
        /// when the window is closed with OK.
        /// </summary>
        private void editTrigger(SceneTrigger trigger, SceneTriggerType type)
        {
            if (scene == null)
                return;
            SceneTrigger saved = null;
            if (type == SceneTriggerType.DeviceTrigger)
            {
                SceneTrigger_Device window = new SceneTrigger_Device();
                // A null trigger fails this test, so the window opens blank for a new device
                // trigger.
                if (trigger is SceneDeviceTrigger)
                {
                    window.sceneTrigger = (SceneDeviceTrigger)trigger;
                    rebind(window);
                }
                if (showDialogResult(window))
                    saved = window.sceneTrigger;
            }
            else
            {
                SceneTimeTrigger time = trigger as SceneTimeTrigger;
                // The stored time is passed to the constructor only when it has a value. Otherwise
                // the window starts with its own default.
                SceneTrigger_Time window = time != null && time.triggerTime.HasValue
                    ? new SceneTrigger_Time(time.triggerTime.Value.ToString())
                    : new SceneTrigger_Time();
                if (time != null)
                {
                    window.sceneTriggerId = time.sceneTriggerId;
                    window.triggerTimeType = time.triggerTimeType;
                    window.repeatIntervalType = time.repeatIntervalType;
                    // A missing repeat count is shown as 1.
                    window.repeatIntervalNumber = time.repeatIntervalNumber ?? 1;
                    window.offsetMinutes = time.offsetMinutes;
                    window.repeatStartDate = time.repeatStartDate;
                    window.triggerGroupNumber = time.groupNumber;
                    window.isDisabled = time.isDisabled;
                    window.randomOffset = time.randomOffset;
                    rebind(window);
                }
                if (showDialogResult(window))
                {
                    // A new object is built from the window's values rather than updating the
                    // listed one. An empty id marks a new trigger and gets a new Guid, while an
                    // edited trigger keeps its id.
                    saved = new SceneTimeTrigger
                    {
                        sceneTriggerId = window.sceneTriggerId == Guid.Empty ? Guid.NewGuid() : window.sceneTriggerId,
                        triggerType = SceneTriggerType.TimeTrigger,
                        triggerTime = window.selectedTimeValue,
                        triggerTimeType = window.triggerTimeType,
                        repeatIntervalType = window.repeatIntervalType,
                        repeatIntervalNumber = window.repeatIntervalNumber,
                        offsetMinutes = window.offsetMinutes,
                        repeatStartDate = window.repeatStartDate,
                        groupNumber = window.triggerGroupNumber,
                        isDisabled = window.isDisabled,
                        randomOffset = window.randomOffset
                    };
                }
            }
            // saved stays null after Cancel, so nothing is sent and the lists are not reloaded.
            if (saved != null)
            {
                WebServiceProxy.getHaServiceProxy().saveSceneTrigger(scene.sceneId, saved);
                loadTriggersAndConditions();
            }
        }

        private void btnRemoveTrigger_Click(object sender, RoutedEventArgs e)
        {
            SceneTrigger trigger = lstTriggers.SelectedItem as SceneTrigger;
            if (scene != null && trigger != null)
            {
                // The trigger is removed by its id, and then the lists are read again.
                WebServiceProxy.getHaServiceProxy().removeSceneTrigger(scene.sceneId, trigger.sceneTriggerId);
                loadTriggersAndConditions();
            }
        }

        private void btnAddDeviceCondition_Click(object sender, RoutedEventArgs e)
        {
            // New conditions get their id before the window opens, because the object is saved
            // exactly as the window leaves it.
            editCondition(new SceneConditionDevice { conditionID = Guid.NewGuid(), conditionType = SceneConditionType.CurrentTargetLevel });
        }

        private void btnAddTimeCondition_Click(object sender, RoutedEventArgs e)
        {
            editCondition(new SceneConditionTime { conditionID = Guid.NewGuid(), conditionType = SceneConditionType.TimeBefore });
        }

        private void btnAddDayCondition_Click(object sender, RoutedEventArgs e)
        {
            editCondition(new SceneConditionDayOfWeek { conditionID = Guid.NewGuid(), conditionType = SceneConditionType.DayOfWeek });
        }

        private void lstConditions_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SceneCondition condition = lstConditions.SelectedItem as SceneCondition;
            if (condition != null)
                editCondition(condition);
        }

        /// <summary>
        /// Opens the condition's window, which edits the condition in place, and saves it when the
        /// window is closed with OK.
        /// </summary>
        private void editCondition(SceneCondition condition)
        {
            if (scene == null)
                return;
            // A condition of any other type opens no window and is not saved.
            Window window = null;
            if (condition is SceneConditionDevice)
            {
                window = new SceneCondition_Device { condition = (SceneConditionDevice)condition };
            }
            else if (condition is SceneConditionTime)
            {
                window = new SceneCondition_Time { condition = (SceneConditionTime)condition };
            }
            else if (condition is SceneConditionDayOfWeek)
            {
                window = new SceneCondition_DayOfWeek { condition = (SceneConditionDayOfWeek)condition };
            }
            if (window == null)
                return;
            // The condition is assigned after the constructor has bound the window, so the window
            // must bind again to show it.
            rebind(window);
            if (showDialogResult(window))
            {
                WebServiceProxy.getHaServiceProxy().saveSceneCondition(scene.sceneId, condition);
            }
            // The lists are reloaded even after Cancel. The window edits the listed object in
            // place, and reading the lists again drops those unsaved changes.
            loadTriggersAndConditions();
        }

        private void btnRemoveCondition_Click(object sender, RoutedEventArgs e)
        {
            SceneCondition condition = lstConditions.SelectedItem as SceneCondition;
            if (scene != null && condition != null)
            {
                WebServiceProxy.getHaServiceProxy().removeSceneCondition(scene.sceneId, condition.conditionID);
                loadTriggersAndConditions();
            }
        }

        /// <summary>
        /// These windows bind to themselves in their constructor; values given after it are shown
        /// once the window binds again.
        /// </summary>
        private static void rebind(Window window)
        {
            // Assigning the same object again would not change DataContext, so the bindings would
            // not refresh. Clearing it first forces them to.
            window.DataContext = null;
            window.DataContext = window;
        }

        private bool showDialogResult(Window window)
        {
            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
            // ShowDialog returns bool?, and both false and null count as not confirmed.
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Reads the scene's steps from the service again.
        /// </summary>
        public void loadSteps()
        {
            try
            {
                // step_onOrderChanged works only when this source is an
                // ObservableCollection<SceneProxyDevice>.
                icSteps.ItemsSource = scene == null ? null : scene.sceneDevices;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error loading scene steps", ex);
                icSteps.ItemsSource = null;
            }
        }

        private void step_Loaded(object sender, RoutedEventArgs e)
        {
            // This handler must be wired only to SceneDevice controls, because any other sender
            // fails the cast.
            SceneDevice step = (SceneDevice)sender;
            // Loaded can fire more than once for the same control. Removing the handler first
            // keeps a single subscription, so one click never swaps twice.
            step.onOrderChanged -= step_onOrderChanged;
            step.onOrderChanged += step_onOrderChanged;
        }

        /// <summary>
        /// Moves a step one place: the step takes newOrder and the step that held newOrder takes
        /// the old place. A move past either end does nothing.
        /// </summary>
        private void step_onOrderChanged(Guid sceneDeviceId, int oldOrder, int newOrder, bool isMovingUp)
        {
            // Any other source type makes reordering do nothing.
            ObservableCollection<SceneProxyDevice> steps = icSteps.ItemsSource as ObservableCollection<SceneProxyDevice>;
            if (steps == null)
                return;
            // The moving step is excluded so it never swaps with itself. With steps 1, 2, 3,
            // moving step 3 up asks for 2: step 3 is saved as 2 and the former step 2 is saved as
            // 3.
            SceneProxyDevice other = steps.FirstOrDefault(s => s.commandOrder == newOrder && s.sceneDeviceId != sceneDeviceId);
            if (other == null)
                return;
            WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
            // The two orders are saved one after the other, in separate calls.
            proxy.saveSceneDeviceOrder(sceneDeviceId, newOrder);
            proxy.saveSceneDeviceOrder(other.sceneDeviceId, oldOrder);
            loadSteps();
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (scene != null)
                WebServiceProxy.activateScene(scene.sceneId);
        }

        private void showDialog(Window window)
        {
            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (scene != null)
            {
                showDialog(new EditScene(scene.sceneId));
                // Steps are reloaded once EditScene closes, whatever its result.
                loadSteps();
            }
        }

        private void btnRemoteActivation_Click(object sender, RoutedEventArgs e)
        {
            if (scene != null)
                showDialog(new SceneRemoteActivation(scene.sceneId));
        }
    }
}
