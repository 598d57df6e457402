// Stand-in for the toolkit's TimePicker (xmlns http://schemas.xceed.com/wpf/xaml/toolkit), as 020's
// TimeEntry and SceneCondition_Time use it: a box that holds a time of day in Value, shows it as a
// short time, reads a typed time back on Enter or when focus leaves, and steps a minute with Up/Down.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class TimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onValueChanged));

        /// <summary>
        /// The time picked; only its time of day is edited, the date part is kept.
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void onValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimePicker)d).showValue();
        }

        private void showValue()
        {
            Text = Value.HasValue ? Value.Value.ToString("t", CultureInfo.CurrentCulture) : "";
        }

        /// <summary>
        /// Reads the typed text as a time of day. Empty text clears Value; text that is no time
        /// puts the last value back.
        /// </summary>
        public void commitText()
        {
            DateTime parsed;
            if (String.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out parsed))
                Value = (Value ?? DateTime.Today).Date + parsed.TimeOfDay;
            showValue();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            commitText();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                commitText();
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                commitText();
                Value = (Value ?? DateTime.Today).AddMinutes(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
