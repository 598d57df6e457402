/*
 * Renders a condition's display text as a row of text blocks inside spTextItems, with some blocks
 * acting as clickable fields. updateText splits displayTextRaw on '|'. Plain segments are shown as
 * they are. A segment starting with '*' becomes a field: its key is looked up for replacement
 * text, and device GUIDs are turned into device names. Clicking a field raises onEditStart with
 * that key, so the host window can edit the value. The host must call updateText again after the
 * data changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;using System.Windows.Input;
using System.Windows.Media;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Rules
{
    /// <summary>
    /// Interaction logic for ConditionalTextDisplayControl.xaml
    /// </summary>
    public partial class ConditionalTextDisplayControl : UserControl
    {
        /// <summary>
        /// Registered with a null default and no change callback, so setting conditionText does not
        /// redraw by itself: the text is rebuilt only when updateText runs, at Loaded or when the
        /// host calls it.
        /// </summary>
        public static readonly DependencyProperty conditionTextProperty =
            DependencyProperty.Register(
                name: "conditionText", // The code will refer to this dependency property by this property name.
                propertyType: typeof(ConditionText), // The type of the dependency property.
                ownerType: typeof(ConditionalTextDisplayControl), // The owner type for the dependency property
                typeMetadata: new FrameworkPropertyMetadata(null));

        public ConditionText conditionText
        {
            get { return (ConditionText)GetValue(conditionTextProperty); }
            set { SetValue(conditionTextProperty, value); }
        }
        public ConditionalTextDisplayControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            updateText();
        }
        /// <summary>
        /// dataKey is the field key stored in the clicked block's Tag. The mouse event args are
        /// passed on so handlers can find which list item was clicked from the pointer position.
        /// </summary>
        public delegate void OnEditStartEventHandler(object sender, string dataKey, ConditionText conditionText, MouseButtonEventArgs e);
        public event OnEditStartEventHandler onEditStart;

        public void updateText()
        {
            // Returning here leaves whatever blocks were already shown. A null displayTextRaw, by
            // contrast, clears the panel first and leaves it empty.
            if (conditionText == null)
            {
                return;
            }
            spTextItems.Children.Clear();
            if (conditionText.displayTextRaw == null)
                return;
            foreach (string s in conditionText.displayTextRaw.Split('|'))
            {                
                // Blank or whitespace-only segments are skipped, so "When||on" yields two blocks,
                // not three.
                if (s.Trim() != String.Empty)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.FontSize = 14;
                    textBlock.Text = s.Trim();
                    textBlock.TextWrapping = TextWrapping.Wrap;
                    textBlock.Margin = new Thickness(0, 0, 4, 0);
                    // The test runs on the untrimmed segment, so a leading space before '*' makes
                    // it plain text.
                    if (s.StartsWith("*"))
                    {
                        // Every '*' is stripped from the untrimmed segment, so "*device" gives the
                        // key "device".
                        string key = s.Replace("*", "");
                        textBlock.Text = conditionText.getReplacementText(key);
                        Guid deviceId = Guid.Empty;
                        // Device fields hold a GUID string. If parsing fails or getDevice returns
                        // null, the replacement text stays as shown. Each device field costs one
                        // proxy call per update.
                        if (conditionText.getFieldForKey(key).editType == RuleConditionTextEditType.DeviceSelection)
                            if (Guid.TryParse(textBlock.Text, out deviceId))
                            {
                                HaProxyDevice device = HaProxy.WebServiceProxy.getHaServiceProxy().getDevice(deviceId);
                                if (device != null)
                                {
                                    textBlock.Text = device.deviceName;
                                }
                            }
                        textBlock.Padding = new Thickness(3, 0, 3, 0);
                        textBlock.Background = new SolidColorBrush(Color.FromArgb(150, 9, 145, 180));
                        textBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        textBlock.Cursor = System.Windows.Input.Cursors.Hand;
                        textBlock.MouseDown += new MouseButtonEventHandler(field_MouseDown);
                        // The key kept in Tag is what field_MouseDown hands to onEditStart.
                        textBlock.Tag = key;
                    }
                    spTextItems.Children.Add(textBlock);
                }
            }
        }

        /// <summary>
        /// Does nothing when no handler is subscribed. It passes this control, not the TextBlock,
        /// as the sender.
        /// </summary>
        void field_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (onEditStart != null)
            {
                TextBlock textBlock = sender as TextBlock;
                if (textBlock != null)
                {
                    onEditStart(this, textBlock.Tag.ToString(), conditionText, e);
                }
            }
        }
    }
}
