/*
 * Connects an EncryptDecryptForm to an EncryptDecryptFormActions instance and disconnects it
 * again. Bind attaches the load, button click and text box validating events to the matching
 * handlers. Drop removes exactly the same set.
 */
using System;
using Pridevex.ZWave.SecurityCustomHAL.UI;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class EncryptDecryptFormDispatcher
    {
        /// <summary>
        /// Both nonce boxes share the 8-byte handler. The three free-length message boxes share the
        /// handler that only normalises formatting.
        /// </summary>
        public void Bind(EncryptDecryptForm form, EncryptDecryptFormActions actions)
        {
            form.Load += new EventHandler(actions.OnFormLoad);
            form.EncryptedButton.Click += new EventHandler(actions.OnEncryptedButtonClick);
            form.DecryptButton.Click += new EventHandler(actions.OnDecryptButtonClick);
            form.SendButton.Click += new EventHandler(actions.OnSendButtonClick);
            form.SecurityKeyTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.On16BytesValidating);
            form.ExternalNonceTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.On8BytesValidating);
            form.InternalNonceTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.On8BytesValidating);
            form.DecryptedMsgTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
            form.EncryptedMsgTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
            form.SendMessageTextBox.Validating += new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
        }

        /// <summary>
        /// Removal works with freshly created delegates because delegates compare equal when they
        /// have the same target and method. Drop therefore has to receive the same actions instance
        /// that was passed to Bind, or nothing is detached.
        /// </summary>
        public void Drop(EncryptDecryptForm form, EncryptDecryptFormActions actions)
        {
            form.Load -= new EventHandler(actions.OnFormLoad);
            form.EncryptedButton.Click -= new EventHandler(actions.OnEncryptedButtonClick);
            form.DecryptButton.Click -= new EventHandler(actions.OnDecryptButtonClick);
            form.SendButton.Click -= new EventHandler(actions.OnSendButtonClick);
            form.SecurityKeyTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.On16BytesValidating);
            form.ExternalNonceTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.On8BytesValidating);
            form.InternalNonceTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.On8BytesValidating);
            form.DecryptedMsgTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
            form.EncryptedMsgTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
            form.SendMessageTextBox.Validating -= new System.ComponentModel.CancelEventHandler(actions.OnManyBytesValidating);
        }
    }
}
