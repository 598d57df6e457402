/*
 * A WPF dialog that edits one SceneDeviceTrigger by binding its controls to itself, with each
 * property reading or writing a field of that trigger. The boolean properties act as radio-style
 * choices: each one maps onto a pair of levelTriggerType and levelChangeTarget (0 with OnOff, 255
 * with OnOn), and each raises change notifications for its sibling properties so all bound
 * controls refresh together. The device list comes from the shared service proxy, grouped and
 * sorted by device name. On OK the dialog requires a device selection, then normalizes the trigger
 * type for door and motion sensors before closing with a true DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;
using System.ComponentModel;

namespace SELNERIO.InControl.Gui.Scenes
{
	/// <summary>
	/// Interaction logic for SceneTrigger_Device.xaml
	/// </summary>
	public partial class SceneTrigger_Device : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// The trigger being edited. The constructor creates a fresh one, and the sceneTrigger
		/// setter can swap in another without raising change notifications.
		/// </summary>
		private SELNERIO.HA.DeviceController.Common.SceneDeviceTrigger _sceneTrigger;


		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Bindings refresh only when the string passed here exactly matches a public property
		/// name.
		/// </summary>
		private void onPropertyChanged(String prop)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#region Public Properties

		public SceneDeviceTrigger sceneTrigger
		{
			get { return _sceneTrigger; }
			set { _sceneTrigger = value; }
		}

		public Guid sceneTriggerId
		{
			get { return _sceneTrigger.sceneTriggerId; }
			set { _sceneTrigger.sceneTriggerId = value; }
		}

		public int triggerGroupNumber
		{
			get { return _sceneTrigger.groupNumber; }
			set { _sceneTrigger.groupNumber = value; }
		}

		public int levelChangeTarget
		{
			get { return _sceneTrigger.levelChangeTarget; }
			set { _sceneTrigger.levelChangeTarget = value; }
		}

		/// <summary>
		/// Checked when the target is 0. Setting it true writes 0 with OnOff, and setting it false
		/// writes 255 with OnOn. Both checkbox names and levelChangeTarget are raised because all
		/// three derive from the same field.
		/// </summary>
		public Boolean chkNoMotion
		{
			get { return (_sceneTrigger.levelChangeTarget == 0); }
			set
			{
				if (value)
				{
					_sceneTrigger.levelChangeTarget = 0;
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOff;
				}
				else
				{
					_sceneTrigger.levelChangeTarget = 255;
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOn;
				}

				onPropertyChanged("chkMotionDetected");
				onPropertyChanged("chkNoMotion");
				onPropertyChanged("levelChangeTarget");
			}
		}

		/// <summary>
		/// Mirrors chkNoMotion with 255 paired with OnOn. A target such as 100 leaves both
		/// checkboxes false.
		/// </summary>
		public Boolean chkMotionDetected
		{
			get { return (_sceneTrigger.levelChangeTarget == 255); }
			set
			{
				if (value)
				{
					_sceneTrigger.levelChangeTarget = 255;
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOn;

				}
				else
				{
					_sceneTrigger.levelChangeTarget = 0;
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOff;
				}

				onPropertyChanged("chkMotionDetected");
				onPropertyChanged("chkNoMotion");
				onPropertyChanged("levelChangeTarget");
			}
		}

		public bool isDisabled
		{
			get
			{
				return _sceneTrigger.isDisabled;
			}
			set
			{
				_sceneTrigger.isDisabled = value;
			}
		}


		/// <summary>
		/// Only true changes the type, to SpecificLevel, and shows levelPanel. False just collapses
		/// the panel and keeps the current type. All four trigger names are raised so the radio
		/// buttons re-read their state.
		/// </summary>
		public bool triggerAtLevel
		{
			get
			{
				return (_sceneTrigger.levelTriggerType == LevelTriggerType.SpecificLevel);
			}
			set
			{
				if (value)
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.SpecificLevel;
					levelPanel.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					levelPanel.Visibility = System.Windows.Visibility.Collapsed;
				}
				onPropertyChanged("triggerAtLevel");
				onPropertyChanged("triggerOnOff");
				onPropertyChanged("triggerOnOn");
				onPropertyChanged("triggerOnAnyChange");
			}
		}

		/// <summary>
		/// True writes OnOff with target 0, and false writes OnOn with target 255. In both cases
		/// the level panel is collapsed.
		/// </summary>
		public bool triggerOnOff
		{
			get
			{
				return (_sceneTrigger.levelTriggerType == LevelTriggerType.OnOff);
			}
			set
			{
				if (value)
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOff;
					_sceneTrigger.levelChangeTarget = 0;
				}
				else
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOn;
					_sceneTrigger.levelChangeTarget = 255;

				}

				onPropertyChanged("triggerAtLevel");
				onPropertyChanged("triggerOnOff");
				onPropertyChanged("triggerOnOn");
				onPropertyChanged("triggerOnAnyChange");
				levelPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}


		public bool triggerOnOn
		{
			get
			{
				return (_sceneTrigger.levelTriggerType == LevelTriggerType.OnOn);
			}
			set
			{
				if (value)
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOn;
					_sceneTrigger.levelChangeTarget = 255;
				}
				else
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnOff;
					_sceneTrigger.levelChangeTarget = 0;
				}
				onPropertyChanged("triggerAtLevel");
				onPropertyChanged("triggerOnOff");
				onPropertyChanged("triggerOnOn");
				onPropertyChanged("triggerOnAnyChange");
				levelPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Only true changes the type, to OnChange, and it leaves levelChangeTarget as it was.
		/// </summary>
		public bool triggerOnAnyChange
		{
			get
			{
				return (_sceneTrigger.levelTriggerType == LevelTriggerType.OnChange);
			}
			set
			{
				if (value)
				{
					_sceneTrigger.levelTriggerType = LevelTriggerType.OnChange;
				}
				onPropertyChanged("triggerAtLevel");
				onPropertyChanged("triggerOnOff");
				onPropertyChanged("triggerOnOn");
				onPropertyChanged("triggerOnAnyChange");
				levelPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Each read searches the proxy's device list by the trigger's deviceId and returns null
		/// when nothing matches. The setter copies the id, type and name into the trigger. It also
		/// raises deviceType, which is derived from this property.
		/// </summary>
		public HaProxyDevice selectedDevice
		{
			get
			{
				return WebServiceProxy.getHaServiceProxy().devices.Where(d => d.deviceId == _sceneTrigger.deviceId).FirstOrDefault();
			}
			set
			{
				this._sceneTrigger.deviceId = value.deviceId;
				this._sceneTrigger.deviceType = value.deviceType;
				this._sceneTrigger.deviceName = value.deviceName;
				onPropertyChanged("selectedDevice");
				onPropertyChanged("deviceType");
			}

		}

		public DeviceType? deviceType
		{
			get
			{
				if (selectedDevice != null) return selectedDevice.deviceType; else return null;
			}
		}

		/// <summary>
		/// The default view is shared by every reader of the same collection. Grouping and sorting
		/// are therefore added only when absent, so repeated reads don't stack duplicate
		/// descriptions.
		/// </summary>
		public ICollectionView devices
		{
			get
			{
				ICollectionView view = CollectionViewSource.GetDefaultView(WebServiceProxy.getHaServiceProxy().devices);
				if (view.GroupDescriptions.Count == 0)
				{
					view.GroupDescriptions.Add(new PropertyGroupDescription("deviceName"));
				}
				if (view.SortDescriptions.Count == 0)
				{
					view.SortDescriptions.Add(new SortDescription("deviceName", ListSortDirection.Ascending));
				}

				return view;
			}
		}
		#endregion


		/// <summary>
		/// Starts with a new trigger: a fresh id, the Device trigger type and target 0. Setting
		/// DataContext to this makes the XAML bindings resolve against the properties above.
		/// </summary>
		public SceneTrigger_Device()
		{
			InitializeComponent();
			sceneTrigger = new SceneDeviceTrigger();
			sceneTrigger.sceneTriggerId = Guid.NewGuid();
			sceneTrigger.triggerType = SceneTriggerType.Device;
			sceneTrigger.levelChangeTarget = 0;
			
			this.DataContext = this;
		}


		/// <summary>
		/// The setters only adjust levelPanel when a value is written, so on load the panel is
		/// matched to the trigger's current type.
		/// </summary>
		private void Window_Loaded_1(object sender, RoutedEventArgs e)
		{
			if (triggerAtLevel)
			{
				levelPanel.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				levelPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// For door and motion sensors, the type is derived from the target: 0 gives OnOff, and any
		/// positive value, such as 128, gives OnOn. Other device types keep whatever type was
		/// chosen.
		/// </summary>
		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			if (cboDevices.SelectedItem is HaProxyDevice == false)
			{
				MessageBox.Show("Please select a valid device.", "Select Device", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			switch (sceneTrigger.deviceType)
			{
				case DeviceType.DoorOpenCloseSensor:
				case DeviceType.MotionSensor:
					if (sceneTrigger.levelChangeTarget == 0)
					{
						sceneTrigger.levelTriggerType = LevelTriggerType.OnOff;
					}
					else if (sceneTrigger.levelChangeTarget > 0)
					{
						sceneTrigger.levelTriggerType = LevelTriggerType.OnOn;
					}
					break;
			}

			this.DialogResult = true;
			this.Close();

		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();

		}

		private void cboDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}



	}
}
