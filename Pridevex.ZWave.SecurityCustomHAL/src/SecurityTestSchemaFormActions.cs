/*
 * Keeps a security test form's controls and the application's Settings.Default in step. OnFormLoad
 * copies each stored setting into its control, and each change handler writes its control's new
 * value back into the matching setting. Most handlers only assign the setting and do not save it.
 * The permanent network key handlers also push a 16-byte key into the SecurityManager, store it
 * under the current controller's serial port, save all settings and reload keys. The
 * disable-timers handler forwards its flag to the SecurityManager straight away.
 */
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.SecurityCustomHAL.Properties;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.Framework;
using Pridevex.ZWave.SecurityCustomHAL.UI;
using System.Windows.Forms;
using System;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// Holds no reference to the form: every handler gets its control from sender, so one instance
    /// can serve any form that wires these methods to controls of the expected types.
    /// </summary>
    public class SecurityTestSchemaFormActions
    {
        /// <summary>
        /// Manager that receives the permanent network key and the disable-timers flag; only those
        /// handlers use it.
        /// </summary>
        SecurityManager mSecurityManager;

        /// <summary>
        /// The manager is stored as given and is first used when a key or timer handler runs.
        /// </summary>
        public SecurityTestSchemaFormActions(SecurityManager securityManager)
        {
            mSecurityManager = securityManager;
        }

        /// <summary>
        /// Sender must be a SecurityTestSchemaForm, or the cast throws InvalidCastException. If the
        /// change handlers are already attached, each assignment below can fire its handler, which
        /// writes the same value back. The checkbox handler on the next line can also apply and
        /// save the stored permanent key.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            SecurityTestSchemaForm securityTestSchemaForm = (SecurityTestSchemaForm)sender;

            securityTestSchemaForm.UsePermanentNKCheckBox.Checked = Settings.Default.UsePermanentNK;
            // Byte-array settings are shown as text through Tools.GetHex. The matching TextChanged
            // handlers turn the text back into bytes with Tools.FromHexString after removing
            // spaces.
            securityTestSchemaForm.PermanentNKTextBox.Text = Tools.GetHex(Settings.Default.PermanentNKValue);
            securityTestSchemaForm.EnableCheckBox.Checked = Settings.Default.SecurityTestEnabled;
            // NumericUpDown.Value is a decimal, and the int setting widens to it implicitly. A
            // stored value outside the control's Minimum and Maximum makes the setter throw
            // ArgumentOutOfRangeException.
            securityTestSchemaForm.DelayKeyVerifyUpDown.Value = Settings.Default.DelayKeyVerifyValue;
            securityTestSchemaForm.DelayNonceGetINUpDown.Value = Settings.Default.DelayNonceGetINValue;
            securityTestSchemaForm.DelayNonceReportINUpDown.Value = Settings.Default.DelayNonceReportINValue;
            // This control is bound to the setting DelaySchemeReportINValue, the same key that
            // OnDelaySchemeReportValueChanged writes.
            securityTestSchemaForm.DelaySchemeReportUpDown.Value = Settings.Default.DelaySchemeReportINValue;
            securityTestSchemaForm.DelayNonceReportICUpDown.Value = Settings.Default.DelayNonceReportICValue;
            securityTestSchemaForm.DelayKeySetUpDown.Value = Settings.Default.DelayKeySetValue;
            securityTestSchemaForm.DelayNonceGetICUpDown.Value = Settings.Default.DelayNonceGetICValue;
            securityTestSchemaForm.DelaySchemeGetUpDown.Value = Settings.Default.DelaySchemeGetValue;
            securityTestSchemaForm.DelaySchemeInheritUpDown.Value = Settings.Default.DelaySchemeInheritValue;
            securityTestSchemaForm.DelaySchemeReportASIUpDown.Value = Settings.Default.DelaySchemeReportASIValue;
            securityTestSchemaForm.InvalidMACNKSTextBox.Text = Tools.GetHex(Settings.Default.InvalidMACNKSValue);
            securityTestSchemaForm.InvalidNonceNKSTextBox.Text = Tools.GetHex(Settings.Default.InvalidNonceNKSValue);
            securityTestSchemaForm.InvalidMACNKVTextBox.Text = Tools.GetHex(Settings.Default.InvalidMACNKVValue);
            securityTestSchemaForm.InvalidNonceNKVTextBox.Text = Tools.GetHex(Settings.Default.InvalidNonceNKVValue);
            securityTestSchemaForm.InvalidNKSTextBox.Text = Tools.GetHex(Settings.Default.InvalidNKSValue);
            securityTestSchemaForm.InvalidNKVTextBox.Text = Tools.GetHex(Settings.Default.InvalidNKVValue);
            // Integer settings are shown as decimal text and read back with int.TryParse by their
            // TextChanged handlers.
            securityTestSchemaForm.InvalidSchemeReportTextBox.Text = Settings.Default.InvalidSchemeReportValue.ToString();
            securityTestSchemaForm.InvalidSchemeGetTextBox.Text = Settings.Default.InvalidSchemeGetValue.ToString();
            securityTestSchemaForm.InvalidSchemeInheritTextBox.Text = Settings.Default.InvalidSchemeInheritValue.ToString();
            // Where these radio buttons share a container with AutoCheck on, checking one clears
            // the others. So if several stored flags are true, the one assigned last stays
            // checked, and the unchecked ones may write false back through their handlers.
            securityTestSchemaForm.DelayKeyVerifyRadioButton.Checked = Settings.Default.DelayKeyVerify;
            securityTestSchemaForm.DelayNonceGetINRadioButton.Checked = Settings.Default.DelayNonceGetIN;
            securityTestSchemaForm.DelaySchemeReportRadioButton.Checked = Settings.Default.DelaySchemeReport;
            securityTestSchemaForm.DelayNonceReportINRadioButton.Checked = Settings.Default.DelayNonceReportIN;
            securityTestSchemaForm.InvalidMACNKVRadioButton.Checked = Settings.Default.InvalidMACNKV;
            securityTestSchemaForm.InvalidNonceNKVRadioButton.Checked = Settings.Default.InvalidNonceNKV;
            securityTestSchemaForm.DelayNonceReportICRadioButton.Checked = Settings.Default.DelayNonceReportIC;
            securityTestSchemaForm.DelayKeySetRadioButton.Checked = Settings.Default.DelayKeySet;
            securityTestSchemaForm.DelaySchemeGetRadioButton.Checked = Settings.Default.DelaySchemeGet;
            securityTestSchemaForm.DelayNonceGetICRadioButton.Checked = Settings.Default.DelayNonceGetIC;
            securityTestSchemaForm.InvalidMACNKSRadioButton.Checked = Settings.Default.InvalidMACNKS;
            securityTestSchemaForm.InvalidNonceNKSRadioButton.Checked = Settings.Default.InvalidNonceNKS;
            securityTestSchemaForm.IncludedNodeRadioButton.Checked = Settings.Default.IncludedNode;
            securityTestSchemaForm.IncludingControllerRadioButton.Checked = Settings.Default.IncludingController;
            securityTestSchemaForm.InvalidNKSRadioButton.Checked = Settings.Default.InvalidNKS;
            securityTestSchemaForm.InvalidNKVRadioButton.Checked = Settings.Default.InvalidNKV;
            securityTestSchemaForm.DelaySchemeInheritRadioButton.Checked = Settings.Default.DelaySchemeInherit;
            securityTestSchemaForm.InvalidSchemeReportRadioButton.Checked = Settings.Default.InvalidSchemeReport;
            securityTestSchemaForm.DelaySchemeReportASIRadioButton.Checked = Settings.Default.DelaySchemeReportASI;
            securityTestSchemaForm.InvalidSchemeGetRadioButton.Checked = Settings.Default.InvalidSchemeGet;
            securityTestSchemaForm.InvalidSchemeInheritRadioButton.Checked = Settings.Default.InvalidSchemeInherit;
            securityTestSchemaForm.DisableAllTimersCheckBox.Checked = Settings.Default.SecurityDisableAllTimers;
        }

        /// <summary>
        /// Unchecking only clears the flag; the manager keeps whatever key it already has.
        /// </summary>
        public void OnUsePermanentNKCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.UsePermanentNK = (sender as CheckBox).Checked;
            // The key is applied only when the flag is on and the stored key is exactly 16 bytes.
            // A null or shorter or longer array changes nothing else.
            if (Settings.Default.UsePermanentNK && Settings.Default.PermanentNKValue != null && Settings.Default.PermanentNKValue.Length == 16)
            {
                // The manager's key must be set first, because the StoreData call reads it back
                // from mSecurityManager.NetworkKey. CurrentController must implement IController,
                // or the cast throws.
                mSecurityManager.NetworkKey = Settings.Default.PermanentNKValue;
                // The key is stored under CurrentController's serial port.
                Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, ((IController)mSecurityManager.CurrentController).SerialPort, mSecurityManager.NetworkKey);
                // Saves every pending setting, including delay, hex and flag values that other
                // handlers assigned without saving.
                Settings.Default.Save();
                // LoadKeys is called only after the new key has been assigned, stored per port and
                // saved.
                mSecurityManager.LoadKeys();
            }
        }

        /// <summary>
        /// Spaces are removed before the length check, so "0102 0304" becomes "01020304" (8 digits)
        /// and is parsed into 4 bytes. Those 4 bytes fail the 16-byte check below. An odd digit
        /// count leaves the previous PermanentNKValue unchanged.
        /// </summary>
        public void OnPermanentNKTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.PermanentNKValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
            // This runs even when the text was not parsed, so an earlier 16-byte value can be
            // re-applied and saved again. With the flag on, each edit that yields 32 hex digits
            // stores and saves the key again.
            if (Settings.Default.UsePermanentNK && Settings.Default.PermanentNKValue != null && Settings.Default.PermanentNKValue.Length == 16)
            {
                mSecurityManager.NetworkKey = Settings.Default.PermanentNKValue;
                Settings.Default.NetworkKey = StoragePerPort.StoreData(Settings.Default.NetworkKey, ((IController)mSecurityManager.CurrentController).SerialPort, mSecurityManager.NetworkKey);
                Settings.Default.Save();
                mSecurityManager.LoadKeys();
            }
        }

        /// <summary>
        /// Only the setting changes; nothing is forwarded to the manager.
        /// </summary>
        public void OnEnableTestCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.SecurityTestEnabled = (sender as CheckBox).Checked;
        }

        /// <summary>
        /// Unlike most handlers here, this one applies the new flag to the manager straight away,
        /// without waiting for a save.
        /// </summary>
        public void OnDisableAllTimersCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.SecurityDisableAllTimers = (sender as CheckBox).Checked;
            mSecurityManager.DisableAllTimers = Settings.Default.SecurityDisableAllTimers;
        }

        /// <summary>
        /// The (int) cast drops any fraction, so 12.7 becomes 12. The value is only assigned; it
        /// reaches storage when a later Save runs, such as in the key handlers.
        /// </summary>
        public void OnDelayKeyVerifyValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayKeyVerifyValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelayNonceGetINValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceGetINValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelayNonceReportINValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceReportINValue = (int)(sender as NumericUpDown).Value;
        }

        /// <summary>
        /// Writes DelaySchemeReportINValue, the key that OnFormLoad reads for this control.
        /// </summary>
        public void OnDelaySchemeReportValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeReportINValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelayNonceReportICValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceReportICValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelayKeySetValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayKeySetValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelayNonceGetICValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceGetICValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelaySchemeGetValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeGetValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelaySchemeInheritValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeInheritValue = (int)(sender as NumericUpDown).Value;
        }

        public void OnDelaySchemeReportASIValueChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeReportASIValue = (int)(sender as NumericUpDown).Value;
        }

        /// <summary>
        /// Same rule as the permanent key: "AB C" strips to "ABC", an odd length, so the old value
        /// stays. "AB CD" strips to "ABCD" and is passed to FromHexString. No length check is made
        /// here.
        /// </summary>
        public void OnInvalidMACNKSTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidMACNKSValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Even digit count after removing spaces replaces the stored bytes; an odd count keeps the
        /// previous value.
        /// </summary>
        public void OnInvalidNonceNKSTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidNonceNKSValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        public void OnInvalidMACNKVTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidMACNKVValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        public void OnInvalidNonceNKVTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidNonceNKVValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Same even-length hex rule as the other byte-array fields.
        /// </summary>
        public void OnInvalidNKSTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidNKSValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        public void OnInvalidNKVTextChanged(object sender, EventArgs e)
        {
            if ((sender as TextBox).Text.Replace(" ", "").Length % 2 == 0)
            {
                Settings.Default.InvalidNKVValue = Tools.FromHexString((sender as TextBox).Text.Replace(" ", ""));
            }
        }

        /// <summary>
        /// Any text int.TryParse rejects, including an empty box or "12a", stores 0. With the
        /// default number style, surrounding whitespace is accepted, so " 7 " stores 7.
        /// </summary>
        public void OnInvalidSchemeReportChanged(object sender, EventArgs e)
        {
            int parsed;
            if(int.TryParse((sender as TextBox).Text, out parsed))
                Settings.Default.InvalidSchemeReportValue = parsed;
            else
                Settings.Default.InvalidSchemeReportValue = 0;
        }

        /// <summary>
        /// Same parse rule: rejected text stores 0 rather than keeping the previous value.
        /// </summary>
        public void OnInvalidSchemeGetTextChanged(object sender, EventArgs e)
        {
            int parsed;
            if(int.TryParse((sender as TextBox).Text, out parsed))
                Settings.Default.InvalidSchemeGetValue = parsed;
            else
                Settings.Default.InvalidSchemeGetValue = 0;
        }

        /// <summary>
        /// Same parse rule: rejected text stores 0 rather than keeping the previous value.
        /// </summary>
        public void OnInvalidSchemeInheritTextChanged(object sender, EventArgs e)
        {
            int parsed;
            if(int.TryParse((sender as TextBox).Text, out parsed))
                Settings.Default.InvalidSchemeInheritValue = parsed;
            else
                Settings.Default.InvalidSchemeInheritValue = 0;
        }

        /// <summary>
        /// CheckedChanged fires on both checking and unchecking, so each flag follows its own
        /// button. When a sibling in the same group is checked, this flag becomes false.
        /// </summary>
        public void OnDelayKeyVerifyCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayKeyVerify = (sender as RadioButton).Checked;
        }

        public void OnDelayNonceGetINCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceGetIN = (sender as RadioButton).Checked;
        }

        public void OnDelaySchemeReportCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeReport = (sender as RadioButton).Checked;
        }

        public void OnDelayNonceReportINCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceReportIN = (sender as RadioButton).Checked;
        }

        public void OnInvalidMACNKVCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidMACNKV = (sender as RadioButton).Checked;
        }

        public void OnInvalidNonceNKVCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidNonceNKV = (sender as RadioButton).Checked;
        }

        public void OnDelayNonceReportICCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceReportIC = (sender as RadioButton).Checked;
        }

        public void OnDelayKeySetCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayKeySet = (sender as RadioButton).Checked;
        }

        public void OnDelaySchemeGetCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeGet = (sender as RadioButton).Checked;
        }

        public void OnDelayNonceGetICCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelayNonceGetIC = (sender as RadioButton).Checked;
        }

        public void OnInvalidMACNKSCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidMACNKS = (sender as RadioButton).Checked;
        }

        public void OnInvalidNonceNKSCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidNonceNKS = (sender as RadioButton).Checked;
        }

        /// <summary>
        /// Same pattern as the other radio handlers: the setting mirrors only this button's Checked
        /// state.
        /// </summary>
        public void OnIncludedNodeCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.IncludedNode = (sender as RadioButton).Checked;
        }

        public void OnIncludingControllerCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.IncludingController = (sender as RadioButton).Checked;
        }

        public void OnInvalidNKSCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidNKS = (sender as RadioButton).Checked;
        }

        public void OnInvalidNKVCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidNKV = (sender as RadioButton).Checked;
        }

        public void OnDelaySchemeInheritCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeInherit = (sender as RadioButton).Checked;
        }

        /// <summary>
        /// Same pattern: the flag mirrors this button's state and is not saved here.
        /// </summary>
        public void OnInvalidSchemeReportCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidSchemeReport = (sender as RadioButton).Checked;
        }

        public void OnDelaySchemeReportASICheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.DelaySchemeReportASI = (sender as RadioButton).Checked;
        }

        public void OnInvalidSchemeGetCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidSchemeGet = (sender as RadioButton).Checked;
        }

        /// <summary>
        /// Last of the flag handlers; like the others, it only assigns the setting and leaves
        /// persisting to a later Save.
        /// </summary>
        public void OnInvalidSchemeInheritCheckedChanged(object sender, EventArgs e)
        {
            Settings.Default.InvalidSchemeInherit = (sender as RadioButton).Checked;
        }
    }
}
