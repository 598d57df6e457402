using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Pridevex.ZWave.SecurityCustomHAL.UI
{
    /// <summary>
    /// Security encrypt/decrypt/send window: key, nonces, plain and encrypted payload, and a frame
    /// to send secured to the selected node. Only the controls its actions use.
    /// </summary>
    public class EncryptDecryptForm : DockContent
    {
        public TextBox SecurityKeyTextBox;
        public TextBox ExternalNonceTextBox;
        public TextBox InternalNonceTextBox;
        public TextBox DecryptedMsgTextBox;
        public TextBox EncryptedMsgTextBox;
        public Button EncryptedButton;
        public Button DecryptButton;
        public TextBox SendMessageTextBox;
        public TextBox MaxFrameTextBox;
        public Button SendButton;

        private TableLayoutPanel panel;

        public EncryptDecryptForm()
        {
            Text = "Security Encrypt/Decrypt/Send";
            panel = new TableLayoutPanel();
            panel.Dock = DockStyle.Fill;
            // With two columns, each AddTextBox or AddButton call fills exactly one row, caption
            // on the left and control on the right, so the call order below is the row order.
            panel.ColumnCount = 2;
            SecurityKeyTextBox = AddTextBox("Security key");
            ExternalNonceTextBox = AddTextBox("External nonce");
            InternalNonceTextBox = AddTextBox("Internal nonce");
            DecryptedMsgTextBox = AddTextBox("Decrypted message");
            EncryptedMsgTextBox = AddTextBox("Encrypted message");
            EncryptedButton = AddButton("Encrypt");
            DecryptButton = AddButton("Decrypt");
            SendMessageTextBox = AddTextBox("Message to send");
            MaxFrameTextBox = AddTextBox("Max frame");
            // Prefilled default for the max frame field; this form neither checks nor parses it.
            MaxFrameTextBox.Text = "1A";
            SendButton = AddButton("Send");
            Controls.Add(panel);
        }

        private TextBox AddTextBox(string label)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.AutoSize = true;
            TextBox box = new TextBox();
            box.Width = 360;
            panel.Controls.Add(caption);
            panel.Controls.Add(box);
            return box;
        }

        private Button AddButton(string text)
        {
            Button button = new Button();
            button.Text = text;
            // An empty label fills the left cell so the button lands in the right column and stays
            // aligned with the text boxes.
            panel.Controls.Add(new Label());
            panel.Controls.Add(button);
            return button;
        }
    }
}
