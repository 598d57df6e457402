/*
 * Handles the events of the encrypt/decrypt/send form. The form's text boxes are parsed as
 * space-separated hex and passed to the shared SecurityManager, either to encrypt or decrypt a
 * payload with a given key and nonce pair, or to send a frame to the first selected node.
 * EncryptDecryptFormDispatcher attaches these handlers to a form. Each button handler does nothing
 * until the manager exists and reports IsInitialized. The validating handlers normalise the boxes'
 * text so the button handlers receive well-formed hex.
 */
using System;
using System.Text;
using Pridevex.ZWave.SecurityCustomHAL.UI;
using System.Windows.Forms;
using System.ComponentModel;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.Framework;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.SecurityCustomHAL
{
    public class EncryptDecryptFormActions
    {
        #region Consts

        protected const TransmitOptions TX_OPTIONS = TransmitOptions.ACK |
                                                     TransmitOptions.AutoRoute |
                                                     TransmitOptions.Explore;
        #endregion

        #region Members

        private LogManager mLogManager;
        private SecurityManager mSecurityManager;
        /// <summary>
        /// Supplies the selected-node callback that picks the send target.
        /// </summary>
        private EntryPointHAL mEntryPointHAL;

        #endregion

        #region Constructor

        public EncryptDecryptFormActions(EntryPointHAL entryPointHAL, LogManager logManager, SecurityManager securityManager)
        {
            mEntryPointHAL = entryPointHAL;
            mLogManager = logManager;
            mSecurityManager = securityManager;
        }

        #endregion

        #region Helper

        /// <summary>
        /// Button handlers receive the button, not the form, so the containing form is looked up.
        /// Returns null when the sender is not a control or its form is not an EncryptDecryptForm.
        /// </summary>
        private EncryptDecryptForm GetForm(object sender)
        {
            if (sender is Control)
            {
                return (sender as Control).FindForm() as EncryptDecryptForm;
            }

            return null;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Here the sender is the form itself. The key box is seeded with 16 bytes and both nonce
        /// boxes with 8 bytes, the same lengths the validating handlers enforce.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            EncryptDecryptForm form = sender as EncryptDecryptForm;
            if (form != null)
            {
                form.SecurityKeyTextBox.Text = Tools.GetHex(new byte[16]);
                form.ExternalNonceTextBox.Text = Tools.GetHex(new byte[8]);
                form.InternalNonceTextBox.Text = Tools.GetHex(new byte[8]);
            }
        }

        public void OnSendButtonClick(object sender, EventArgs e)
        {
            if (mSecurityManager != null && mSecurityManager.IsInitialized)
            {
                EncryptDecryptForm form = GetForm(sender);
                if (form != null)
                {
                    try
                    {
                        // The frame is capped at twice the entered value, in bytes. For example, a
                        // max frame of 10 with 25 bytes entered sends only the first 20 bytes. A
                        // value of 0 yields an empty frame. Parse or send failures land in the
                        // catch below and are only written to debug diagnostics.
                        byte maxFrame = Tools.GetByte(form.MaxFrameTextBox.Text.Trim());
                        byte[] data = Tools.FromHexString(form.SendMessageTextBox.Text.Replace(" ", ""));
                        byte[] frame = data;
                        if (frame != null && frame.Length > maxFrame * 2)
                        {
                            frame = new byte[maxFrame * 2];
                            Array.Copy(data, 0, frame, 0, frame.Length);
                        }
                        // Only the first selected node is used. If no callback is set or nothing
                        // is selected, nodeId stays 0 and nothing is sent.
                        byte nodeId = 0;
                        if (mEntryPointHAL.GetSelectedNodesCallback != null)
                        {
                            var selectedNodes = mEntryPointHAL.GetSelectedNodesCallback(true);
                            if (selectedNodes != null && selectedNodes.Count > 0)
                            {
                                nodeId = selectedNodes[0].Id;
                            }
                        }
                        if (nodeId != 0)
                        {
                            // MaxFrameLength is state on the shared manager, so it is set before
                            // the send and stays in effect for later sends through the same
                            // manager.
                            mSecurityManager.MaxFrameLength = maxFrame;
                            mSecurityManager.SendCommand(mSecurityManager.CurrentController, nodeId, frame);
                        }

                    }
                    catch (Exception exc)
                    {
                        Tools._writeDebugDiagnosticExceptionMessage(exc.Message);
                    }
                }
            }
        }

        public void OnDecryptButtonClick(object sender, EventArgs e)
        {
            if (mSecurityManager != null && mSecurityManager.IsInitialized)
            {
                EncryptDecryptForm form = GetForm(sender);
                // Every field must be non-empty and hold an even number of hex digits once spaces
                // are removed. Otherwise the click is ignored silently.
                if (form != null &&
                    !String.IsNullOrEmpty(form.ExternalNonceTextBox.Text) && form.ExternalNonceTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.InternalNonceTextBox.Text) && form.InternalNonceTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.SecurityKeyTextBox.Text) && form.SecurityKeyTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.EncryptedMsgTextBox.Text) && form.EncryptedMsgTextBox.Text.Replace(" ", "").Length % 2 == 0)
                {
                    byte[] externalNonce = Tools.FromHexString(form.ExternalNonceTextBox.Text.Replace(" ", ""));
                    byte[] internalNonce = Tools.FromHexString(form.InternalNonceTextBox.Text.Replace(" ", ""));
                    byte[] key = Tools.FromHexString(form.SecurityKeyTextBox.Text.Replace(" ", ""));
                    byte[] encryptedMsg = Tools.FromHexString(form.EncryptedMsgTextBox.Text.Replace(" ", ""));
                    byte[] decryptedMsg = mSecurityManager.DecryptPayload(externalNonce, internalNonce, key, encryptedMsg);
                    // A null result leaves the previous decrypted text in place.
                    if (decryptedMsg != null)
                    {
                        form.DecryptedMsgTextBox.Text = Tools.GetHex(decryptedMsg);
                    }
                }
            }
        }

        public void OnEncryptedButtonClick(object sender, EventArgs e)
        {
            if (mSecurityManager != null && mSecurityManager.IsInitialized)
            {
                EncryptDecryptForm form = GetForm(sender);
                // The same validation as decryption, but on the plaintext box instead of the
                // ciphertext box.
                if (form != null &&
                    !String.IsNullOrEmpty(form.ExternalNonceTextBox.Text) && form.ExternalNonceTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.InternalNonceTextBox.Text) && form.InternalNonceTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.SecurityKeyTextBox.Text) && form.SecurityKeyTextBox.Text.Replace(" ", "").Length % 2 == 0 &&
                    !String.IsNullOrEmpty(form.DecryptedMsgTextBox.Text) && form.DecryptedMsgTextBox.Text.Replace(" ", "").Length % 2 == 0)
                {
                    byte[] externalNonce = Tools.FromHexString(form.ExternalNonceTextBox.Text.Replace(" ", ""));
                    byte[] internalNonce = Tools.FromHexString(form.InternalNonceTextBox.Text.Replace(" ", ""));
                    byte[] key = Tools.FromHexString(form.SecurityKeyTextBox.Text.Replace(" ", ""));
                    byte[] decryptedMsg = Tools.FromHexString(form.DecryptedMsgTextBox.Text.Replace(" ", ""));
                    byte[] encryptedMsg = mSecurityManager.EncryptPayload(externalNonce, internalNonce, key, decryptedMsg);
                    // A null result leaves the encrypted box unchanged.
                    if (encryptedMsg != null)
                    {
                        form.EncryptedMsgTextBox.Text = Tools.GetHex(encryptedMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the box as exactly 16 bytes. Longer input is cut to the first 16 bytes, and
        /// shorter input is zero-padded. For example, 3 entered bytes become those 3 followed by 13
        /// zeros. e.Cancel is never set, so focus is never held.
        /// </summary>
        public void On16BytesValidating(object sender, CancelEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                byte[] buffer = Tools.GetBytes(box.Text);
                byte[] resized = new byte[16];
                Array.Copy(buffer, 0, resized, 0, buffer.Length < resized.Length ? buffer.Length : resized.Length);
                box.Text = Tools.GetHex(resized);
            }
        }

        /// <summary>
        /// The same as the 16-byte handler with a length of 8. 10 bytes become the first 8, and 5
        /// bytes gain 3 zero bytes.
        /// </summary>
        public void On8BytesValidating(object sender, CancelEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                byte[] buffer = Tools.GetBytes(box.Text);
                byte[] resized = new byte[8];
                Array.Copy(buffer, 0, resized, 0, buffer.Length < resized.Length ? buffer.Length : resized.Length);
                box.Text = Tools.GetHex(resized);
            }
        }

        /// <summary>
        /// Only re-formats the parsed bytes as hex, leaving the length unchanged.
        /// </summary>
        public void OnManyBytesValidating(object sender, CancelEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                byte[] buffer = Tools.GetBytes(box.Text);
                box.Text = Tools.GetHex(buffer);
            }
        }

        #endregion
    }
}
