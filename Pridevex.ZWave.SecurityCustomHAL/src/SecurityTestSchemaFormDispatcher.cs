using System;
using Pridevex.ZWave.SecurityCustomHAL.UI;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    /// <summary>
    /// Wires the security test schema window's events to the action handlers.
    /// </summary>
    public class SecurityTestSchemaFormDispatcher
    {
        /// <summary>
        /// Subscribes with +=, so calling Bind twice on the same form makes every handler run twice
        /// per event; nothing here unsubscribes. Neither form nor actions may be null.
        /// </summary>
        public void Bind(SecurityTestSchemaForm form, SecurityTestSchemaFormActions actions)
        {
            // Load is raised only on the first show, so a form that is already shown when Bind
            // runs never calls OnFormLoad.
            form.Load += new EventHandler(actions.OnFormLoad);
            form.UsePermanentNKCheckBox.CheckedChanged += new EventHandler(actions.OnUsePermanentNKCheckedChanged);
            form.PermanentNKTextBox.TextChanged += new EventHandler(actions.OnPermanentNKTextChanged);
            form.EnableCheckBox.CheckedChanged += new EventHandler(actions.OnEnableTestCheckedChanged);
            form.DisableAllTimersCheckBox.CheckedChanged += new EventHandler(actions.OnDisableAllTimersCheckedChanged);
            // NumericUpDown raises ValueChanged for programmatic Value assignments as well as user
            // edits, so these handlers also run when code sets the values.
            form.DelayKeyVerifyUpDown.ValueChanged += new EventHandler(actions.OnDelayKeyVerifyValueChanged);
            form.DelayNonceGetINUpDown.ValueChanged += new EventHandler(actions.OnDelayNonceGetINValueChanged);
            form.DelayNonceReportINUpDown.ValueChanged += new EventHandler(actions.OnDelayNonceReportINValueChanged);
            form.DelaySchemeReportUpDown.ValueChanged += new EventHandler(actions.OnDelaySchemeReportValueChanged);
            form.DelayNonceReportICUpDown.ValueChanged += new EventHandler(actions.OnDelayNonceReportICValueChanged);
            form.DelayKeySetUpDown.ValueChanged += new EventHandler(actions.OnDelayKeySetValueChanged);
            form.DelayNonceGetICUpDown.ValueChanged += new EventHandler(actions.OnDelayNonceGetICValueChanged);
            form.DelaySchemeGetUpDown.ValueChanged += new EventHandler(actions.OnDelaySchemeGetValueChanged);
            form.DelaySchemeInheritUpDown.ValueChanged += new EventHandler(actions.OnDelaySchemeInheritValueChanged);
            form.DelaySchemeReportASIUpDown.ValueChanged += new EventHandler(actions.OnDelaySchemeReportASIValueChanged);
            // TextChanged fires on every edit, so these handlers see each intermediate string,
            // which is often empty or incomplete.
            form.InvalidMACNKSTextBox.TextChanged += new EventHandler(actions.OnInvalidMACNKSTextChanged);
            form.InvalidNonceNKSTextBox.TextChanged += new EventHandler(actions.OnInvalidNonceNKSTextChanged);
            form.InvalidMACNKVTextBox.TextChanged += new EventHandler(actions.OnInvalidMACNKVTextChanged);
            form.InvalidNonceNKVTextBox.TextChanged += new EventHandler(actions.OnInvalidNonceNKVTextChanged);
            form.InvalidNKSTextBox.TextChanged += new EventHandler(actions.OnInvalidNKSTextChanged);
            form.InvalidNKVTextBox.TextChanged += new EventHandler(actions.OnInvalidNKVTextChanged);
            form.InvalidSchemeReportTextBox.TextChanged += new EventHandler(actions.OnInvalidSchemeReportChanged);
            form.InvalidSchemeGetTextBox.TextChanged += new EventHandler(actions.OnInvalidSchemeGetTextChanged);
            form.InvalidSchemeInheritTextBox.TextChanged += new EventHandler(actions.OnInvalidSchemeInheritTextChanged);
            // A RadioButton raises CheckedChanged both when it becomes checked and when it is
            // unchecked, so these handlers must read Checked rather than assume it turned on.
            // Radio buttons sharing a container uncheck each other automatically, so one click can
            // raise two of these events.
            form.DelayKeyVerifyRadioButton.CheckedChanged += new EventHandler(actions.OnDelayKeyVerifyCheckedChanged);
            form.DelayNonceGetINRadioButton.CheckedChanged += new EventHandler(actions.OnDelayNonceGetINCheckedChanged);
            form.DelaySchemeReportRadioButton.CheckedChanged += new EventHandler(actions.OnDelaySchemeReportCheckedChanged);
            form.DelayNonceReportINRadioButton.CheckedChanged += new EventHandler(actions.OnDelayNonceReportINCheckedChanged);
            form.InvalidMACNKVRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidMACNKVCheckedChanged);
            form.InvalidNonceNKVRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidNonceNKVCheckedChanged);
            form.DelayNonceReportICRadioButton.CheckedChanged += new EventHandler(actions.OnDelayNonceReportICCheckedChanged);
            form.DelayKeySetRadioButton.CheckedChanged += new EventHandler(actions.OnDelayKeySetCheckedChanged);
            form.DelaySchemeGetRadioButton.CheckedChanged += new EventHandler(actions.OnDelaySchemeGetCheckedChanged);
            form.DelayNonceGetICRadioButton.CheckedChanged += new EventHandler(actions.OnDelayNonceGetICCheckedChanged);
            form.InvalidMACNKSRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidMACNKSCheckedChanged);
            form.InvalidNonceNKSRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidNonceNKSCheckedChanged);
            form.IncludedNodeRadioButton.CheckedChanged += new EventHandler(actions.OnIncludedNodeCheckedChanged);
            form.IncludingControllerRadioButton.CheckedChanged += new EventHandler(actions.OnIncludingControllerCheckedChanged);
            form.InvalidNKSRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidNKSCheckedChanged);
            form.InvalidNKVRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidNKVCheckedChanged);
            form.DelaySchemeInheritRadioButton.CheckedChanged += new EventHandler(actions.OnDelaySchemeInheritCheckedChanged);
            form.InvalidSchemeReportRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidSchemeReportCheckedChanged);
            form.DelaySchemeReportASIRadioButton.CheckedChanged += new EventHandler(actions.OnDelaySchemeReportASICheckedChanged);
            form.InvalidSchemeGetRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidSchemeGetCheckedChanged);
            form.InvalidSchemeInheritRadioButton.CheckedChanged += new EventHandler(actions.OnInvalidSchemeInheritCheckedChanged);
        }
    }
}
