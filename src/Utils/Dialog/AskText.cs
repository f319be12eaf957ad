/*
 * Prompts for one line of text in a MaskedTextBox, whose text Value reads and writes directly. Ok
 * and Cancel answer through DialogResult. Mask can only be set.
 */
using System.Windows.Forms;

namespace Utils.Dialog
{
    /// <summary>
    /// Asks for one text; a Mask turns the box into masked input.
    /// </summary>
    public class AskText : Form
    {
        private Button button2;
        private Button button1;
        private MaskedTextBox tbValue;
        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public AskText()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set before the form is shown, Value fills the box in advance. Read after the dialog
        /// closes, it gives what the user typed.
        /// </summary>
        public string Value
        {
            get { return tbValue.Text; }
            set { tbValue.Text = value; }
        }

        /// <summary>
        /// Setting the mask keeps the text already given as Value.
        /// </summary>
        public string Mask
        {
            // This works in either order with Value: the current text is read, the mask is
            // swapped, and the text is written back under the new mask.
            set { var text = tbValue.Text; tbValue.Mask = value; tbValue.Text = text; }
        }

        /// <summary>
        /// clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.tbValue = new System.Windows.Forms.MaskedTextBox();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(231, 45);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(49, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(13, 45);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Ok";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // tbValue
            // 
            this.tbValue.Location = new System.Drawing.Point(13, 13);
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(267, 20);
            this.tbValue.TabIndex = 0;
            // 
            // AskText
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(293, 80);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "AskText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
