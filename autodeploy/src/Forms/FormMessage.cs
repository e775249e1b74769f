/*
 * Shows a block of text in a sizable tool window whose only child is a multi-line text box docked
 * to fill the client area. Callers set the message property after construction, because the text
 * box only exists once InitializeComponent has run in the constructor.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace autodeploy.Forms
{
   public class FormMessage : Form
   {
      /// <summary>
      /// Erforderliche Designervariable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      private System.Windows.Forms.TextBox _txtMessage;

      public FormMessage()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Reads and writes the text box directly with no separate copy, so text the user types into
      /// the box is returned as well.
      /// </summary>
      public string message
      {
         get
         {
            return this._txtMessage.Text;
         }
         set
         {
            this._txtMessage.Text = value;
         }
      }

      /// <summary>
      /// Verwendete Ressourcen bereinigen.
      /// </summary>
      /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Vom Windows Form-Designer generierter Code

      /// <summary>
      /// Erforderliche Methode für die Designerunterstützung.
      /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMessage));
          this._txtMessage = new System.Windows.Forms.TextBox();
          this.SuspendLayout();
          // 
          // _txtMessage
          // 
          this._txtMessage.Dock = System.Windows.Forms.DockStyle.Fill;
          this._txtMessage.Location = new System.Drawing.Point(0, 0);
          this._txtMessage.Multiline = true;
          this._txtMessage.Name = "_txtMessage";
          this._txtMessage.Size = new System.Drawing.Size(695, 341);
          this._txtMessage.TabIndex = 0;
          // 
          // FormMessage
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(695, 341);
          this.Controls.Add(this._txtMessage);
          this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
          this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
          this.Name = "FormMessage";
          this.Text = "Message";
          this.ResumeLayout(false);
          this.PerformLayout();

      }

      #endregion
   }
}
