/*
 * A wizard page that collects a rule's name in one text box. The constructor that takes a rule
 * prefills the box with that rule's name. Activating the page selects the whole name, and
 * validation keeps the wizard on this page while the name is blank.
 */
using System;
using System.Windows.Forms;
using VpxClientCommon.Util;
using VpxClientCommon.WizardFramework;
using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// Wizard page for the rule's name; an existing rule prefills it.
   /// </summary>
   public class TocName : TocWzPage
   {
      private Label _lblName;
      private TextBox _txtName;

      public TocName()
      {
         InitializeComponent();
      }

      public TocName(TocWizard myBoss)
         : this()
      {
         mTitle = "Name";
         mSubtitle = "Name the Rule";
         mTocEntry = "Name";
         mWizard = myBoss;
      }

      public TocName(TocWizard myBoss, DeployRule _deployRule)
         : this(myBoss)
      {
         // Runs after the two-argument constructor has set the titles, so only the box content
         // differs for an existing rule.
         RuleName = _deployRule.Name;
      }

      public string RuleName
      {
         get { return _txtName.Text; }
         set { _txtName.Text = value; }
      }

      public override void OnActivate()
      {
         _txtName.Focus();
         // Selecting the whole text means the user's first keystroke replaces a prefilled name
         // instead of appending to it.
         _txtName.SelectAll();
      }

      public override PageValidationResult ValidateData()
      {
         // Only the check is trimmed. "  " fails here, while " a " passes and is returned with its
         // spaces.
         if (RuleName.Trim().Length > 0)
            return PageValidationResult.SUCCESS;
         Dialogs.ShowWarning("The rule needs a name", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
         return PageValidationResult.FAILED_STAY;
      }

      private void InitializeComponent()
      {
         this._lblName = new System.Windows.Forms.Label();
         this._txtName = new System.Windows.Forms.TextBox();
         this.SuspendLayout();
         this._lblName.AutoSize = true;
         this._lblName.Location = new System.Drawing.Point(14, 20);
         this._lblName.Name = "_lblName";
         this._lblName.Text = "Rule name :";
         this._txtName.Location = new System.Drawing.Point(121, 17);
         this._txtName.Name = "_txtName";
         this._txtName.Size = new System.Drawing.Size(296, 21);
         this._txtName.TabIndex = 0;
         this.Controls.Add(this._lblName);
         this.Controls.Add(this._txtName);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocName";
         this.Size = new System.Drawing.Size(573, 323);
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
