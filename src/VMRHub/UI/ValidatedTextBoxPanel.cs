/*
 * Builds a fixed 270 by 40 panel with a label at the left, a text box at x=150 and a hidden red
 * warning beneath, and checks that the entry is at least four characters long. Callers place Panel
 * in their own layout, read TextBox.Text and call Validate. Validate either shows the warning or
 * runs the supplied callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VMRHub.UI
{
    /// <summary>
    /// A reusable panel containing a label, textbox and inline validation warning.
    /// </summary>
    class ValidatedTextBoxPanel
    {
        public Panel Panel { get; private set; }
        public TextBox TextBox { get; private set; }
        private Label validationLabel;
        /// <summary>
        /// Callback run by Validate only when the entry passes, with the TextBox as sender.
        /// </summary>
        private EventHandler onValidInput;

        private bool _isEnabled;
        public bool isEnabled
        {
            get
            {
                return _isEnabled;
            }
            // The constructor assigns this before TextBox exists, so at that point only the field
            // is stored and the new TextBox takes its Enabled state from it. Disabling also hides
            // any warning already shown.
            set
            {
                _isEnabled = value;
                if (this.TextBox != null)
                {
                    this.TextBox.Enabled = value;

                    if(!value)
                    {
                        this.validationLabel.Visible = false;
                    }
                }

            }
        }

        public ValidatedTextBoxPanel(string label, string textBoxText, bool isPassword = false, bool isEnabled = true, EventHandler onValidatedInput = null, bool digitsOnly = false)
        {
            this.onValidInput = onValidatedInput;
            //Set Properties
            this.isEnabled = isEnabled;

            Font font = new Font("Segoe UI", 10, FontStyle.Regular);
            Panel = new Panel { Width = 270, Height = 40 };

            Label lbl = new Label { Text = label, Font = font, AutoSize = true, Left = 0, Top = 0 };
            TextBox = new TextBox
            {
                Text = textBoxText,
                Font = font,
                Left = 150,
                Width = 120,
                UseSystemPasswordChar = isPassword,
                Enabled = this.isEnabled
            };

            // if digits-only
            if (digitsOnly)
            {
                TextBox.KeyPress += (sender, e) =>
                {
                    // non‑digit (and not control) characters are eaten up immediatly
                    e.Handled = !(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar));
                };
            }

            validationLabel = new Label
            {
                Text = $"Minimum 4 {(digitsOnly ? "digits" : "characters")} required",
                ForeColor = Color.Red,
                Font = new Font("Segoe UI", 8),
                AutoSize = true,
                Left = 0,
                Top = 25,
                Visible = false
            };

            Panel.Controls.Add(lbl);
            Panel.Controls.Add(TextBox);
            Panel.Controls.Add(validationLabel);
        }

        public bool Validate()
        {
            // Example: "123" shows the warning and returns false; "1234" hides it, fires the
            // callback and returns true.
            if (TextBox.Text.Length < 4)
            {
                validationLabel.Visible = true;
                return false;
            }

            validationLabel.Visible = false;
            onValidInput?.Invoke(TextBox, EventArgs.Empty);
            return true;
        }
    }
}
