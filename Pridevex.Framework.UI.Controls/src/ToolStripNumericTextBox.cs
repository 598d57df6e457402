/*
 * Tool-strip text box that holds a decimal number. Key presses other than digits, backspace and
 * delete are swallowed with a beep unless Ctrl or Alt is held. Every text change is parsed into a
 * decimal and pushed through NumericValue, which raises NumericValueChanged when the value
 * differs. The text is then rewritten with a format string that FormatNumber builds from the
 * precision and from the scale for the current focus state. ib_NoChangeEvent guards OnTextChanged
 * against re-entry, since that method assigns Text itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    /// <summary>
    /// Numeric Textbox for the ToolstripMenuItem.
    /// </summary>
    public class ToolStripNumericTextBox : ToolStripTextBox
    {
        #region API stuff - helps to make a beep sound.

        /// <summary>
        /// Win32 MessageBeep; OnKeyPress calls it with 0 to sound a beep when it rejects a key.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool MessageBeep(Int32 type);

        #endregion

        #region Member Variables

        /// <summary>
        /// Total digit count used by FormatNumber: the integer placeholders are the precision minus
        /// the scale in effect, so precision 5 with scale 2 gives "##0.00".
        /// </summary>
        private int ii_Precision = 1;
        private int ii_ScaleOnLostFocus = 0;
        private bool ib_AllowNegative = true;
        /// <summary>
        /// Last decimal parsed by OnTextChanged; reset to zero when parsing fails.
        /// </summary>
        private decimal idec_InternalValue;
        private decimal idec_NumericValue;
        private int ii_ScaleOnFocus = 0;
        /// <summary>
        /// Set while OnTextChanged rewrites Text, so the nested TextChanged calls return at once.
        /// </summary>
        private bool ib_NoChangeEvent = false;
        private bool ib_ZeroIsValid = false;

        #endregion


        #region Public Properties

        [Category("Numeric settings")]
        public bool ZeroIsValid
        {
            set { ib_ZeroIsValid = value; }
            get { return ib_ZeroIsValid; }
        }

        [Category("Numeric settings")]
        public int NumericPrecision
        {
            set
            {
                // A negative precision is ignored without error.
                if (value < 0)
                    return;

                // Pulls the focus scale down to the new precision first; the scale setter accepts
                // it because the old, larger precision is still stored at that point.
                if (value < this.NumericScaleOnFocus)
                    this.NumericScaleOnFocus = value;

                ii_Precision = value;
            }
            get { return ii_Precision; }
        }

        [Category("Numeric settings")]
        [RefreshProperties(RefreshProperties.All)]
        public int NumericScaleOnFocus
        {
            set
            {
                if (value < 0)
                    return;

                // The scale must stay strictly below the precision so at least one integer digit
                // remains; out-of-range values are ignored without error.
                if (value >= NumericPrecision)
                    return;

                ii_ScaleOnFocus = value;

                if (ii_ScaleOnFocus > 0)
                {
                    // Resets the text to zero with the new number of decimals, e.g. scale 2 gives
                    // "0.00" where '.' is the separator; the assignment runs OnTextChanged.
                    Text = "0" + DecimalSeperator + new string(Convert.ToChar("0"), ii_ScaleOnFocus);
                }
                else
                {
                    Text = "0";
                }
            }
            get { return ii_ScaleOnFocus; }
        }

        [Category("Numeric settings")]
        [RefreshProperties(RefreshProperties.All)]
        public int NumericScaleOnLostFocus
        {
            set
            {
                if (value < 0)
                    return;

                if (value >= NumericPrecision)
                    return;
                ii_ScaleOnLostFocus = value;
            }
            get { return ii_ScaleOnLostFocus; }
        }


        private string DecimalSeperator
        {
            // Read from the current thread culture on each access.
            get { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator; }
        }

        private string GroupSeperator
        {
            get { return NumberFormatInfo.CurrentInfo.NumberGroupSeparator; }
        }

        [Category("Numeric settings")]
        public bool AllowNegative
        {
            set { ib_AllowNegative = value; }
            get { return ib_AllowNegative; }
        }

        [Category("Numeric settings")]
        [Bindable(true)]
        public object NumericValue
        {
            set
            {
                // DBNull or a boxed int zero resets both text and value to 0 and raises the event,
                // even when the value was already zero.
                if (value.Equals(DBNull.Value) || value.Equals(0))
                {
                    this.Text = Convert.ToString(0);
                    idec_NumericValue = Convert.ToDecimal(0);
                    OnNumericValueChanged(new EventArgs());
                }
                else if (!value.Equals(idec_NumericValue))
                {
                    // Assigning Text runs OnTextChanged; when this setter is called from there,
                    // ib_NoChangeEvent makes that nested call return at once.
                    this.Text = Convert.ToString(value);
                    idec_NumericValue = Convert.ToDecimal(value);
                    OnNumericValueChanged(new EventArgs());
                }
            }
            get { return idec_NumericValue; }
        }

        #endregion

        public ToolStripNumericTextBox()
        {
            // make sure that the alignment is right.
            TextAlign = ContentAlignment.TopRight;
            // The box begins with a parseable value.
            Text = "0";
        }

        #region Event Implementation

        // Events.
        public event EventHandler NumericValueChanged;

        /// <summary>
        /// Raise change value event.
        /// </summary>
        /// <param name="e">arguments</param>
        protected void OnNumericValueChanged(EventArgs e)
        {
            if (NumericValueChanged != null)
                NumericValueChanged(this, e);
        }

        #endregion

        #region Format Function
        /// <summary>
        /// Formatting the Number.
        /// </summary>
        protected string FormatNumber()
        {
            // Builds a .NET custom numeric format. Because characters are inserted at index 0, the
            // first one written, '0', ends up rightmost, so the integer part shows at least one
            // digit. '#' placeholders do not cap the width: a larger integer still prints in full.
            // Precision 4 with scale 0 gives "###0", so 12.4 shows as "12".
            StringBuilder sb = new StringBuilder();
            int i = 1;

            // set the scale for the focussed control.
            if (this.Focused)
            {
                for (i = 1; i <= ii_Precision - ii_ScaleOnFocus; i++)
                {
                    if (i == 1)
                    {
                        sb.Insert(0, '0');
                    }
                    else
                    {
                        sb.Insert(0, '#');
                    }
                }
                i = 1;

                if (ii_ScaleOnFocus > 0)
                {
                    // In a custom format '.' stands for the culture's decimal separator, so the
                    // output follows NumberFormatInfo even though '.' is written here.
                    sb.Append(".");
                    for (i = 1; i <= (ii_ScaleOnFocus); i++)
                        sb.Append('0');
                }
            }
            else
            {
                for (; i <= ii_Precision - ii_ScaleOnLostFocus; i++)
                {
                    if (i == 1)
                    {
                        sb.Insert(0, '0');
                    }
                    else
                    {
                        sb.Insert(0, '#');
                    }
                }
                // set handling for scale on lost focus
                i = 1;
                if (ii_ScaleOnLostFocus > 0)
                {
                    sb.Append(".");
                    for (; i <= ii_ScaleOnLostFocus; i++)
                        sb.Append('0');
                }
            }
            // Convert.ToDecimal parses with the current culture; OnTextChanged calls this only
            // after the same parse has succeeded.
            return Convert.ToDecimal(this.Text).ToString(sb.ToString());
        }
        #endregion

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            int i = 0;
            bool atDecimal = false;
            // Returns early while this method's own rewrite of Text is in progress.
            if (ib_NoChangeEvent || SelectionStart == -1)
                return;

            ib_NoChangeEvent = true;

            // Empty or blank text becomes "0"; the nested change event stops at the guard.
            if (string.Empty.Equals(this.Text.Trim()))
            {
                this.Text = "0";
            }

            // cannot have grouping character at the start of a number.
            if (this.Text.Substring(0, 1) == this.GroupSeperator)
            {
                this.Text = Text.Substring(1);
            }

            // get the select position.
            if (this.ii_ScaleOnFocus != 0)
            {
                if (this.SelectionStart == this.Text.IndexOf(this.DecimalSeperator))
                    atDecimal = true;
                else
                    i = this.SelectionStart;
            }
            else
                i = this.SelectionStart;

            // store the value in private members.

            try
            {
                // Setting NumericValue assigns Text and raises NumericValueChanged when the parsed
                // decimal differs from the stored one.
                idec_InternalValue = Convert.ToDecimal(this.Text);
                NumericValue = Convert.ToDecimal(this.Text);
            }
            catch (FormatException)
            {
                // Unparseable text resets to zero and skips formatting; the guard is cleared
                // before returning so later edits are processed.
                this.Text = "0";
                idec_InternalValue = new decimal(0);
                NumericValue = 0;
                ib_NoChangeEvent = false;
                return;
            }
            catch (OverflowException)
            {
                // Text too large for a decimal also falls back to zero.
                this.Text = "0";
                idec_InternalValue = new decimal(0);
                NumericValue = 0;
                ib_NoChangeEvent = false;
                return;
            }

            // format the string.
            if (this.Focused)
            {
                // FormatNumber checks Focused itself to pick the scale, so both branches make the
                // same call.
                this.Text = FormatNumber();
            }
            else
            {
                this.Text = FormatNumber();
            }

            // restore the cursor position
            if (this.ii_ScaleOnFocus != 0)
            {
                // The saved index is a character count, so the caret can shift when formatting
                // adds or removes characters before it.
                if (atDecimal)
                    this.SelectionStart = this.Text.IndexOf(this.DecimalSeperator);
                else
                    this.SelectionStart = i;
            }
            else
                this.SelectionStart = i;
            // Cleared last so the next user edit is handled.
            ib_NoChangeEvent = false;
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // just make sure not to allow any non-numeric key.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != (char)8 && e.KeyChar != (char)127 && ((Control.ModifierKeys & (Keys.Control | Keys.Alt)) == 0))
            {
                // Digits, backspace (8) and delete (127) pass. Any other character, including the
                // decimal separator and '-', is swallowed unless Ctrl or Alt is held, which lets
                // shortcuts through.
                e.Handled = true;
                MessageBeep(0);
            }
        }
    }
}
