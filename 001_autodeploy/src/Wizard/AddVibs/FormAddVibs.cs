using System;
using System.Windows.Forms;

using VpxClientCommon.Util;
using VpxClientCommon.WizardFramework;

using EvteTo.net.ImageBuilder.Types;

namespace autodeploy.Wizard.AddVibs
{
   /// <summary>
   /// Wizard that adds software packages to an image profile: pick the packages, review them, Finish adds them.
   /// </summary>
   public class FormAddVibs : TocWizard
   {
      ImageProfile profile;

      TocSelectVibs     myTocSelectVibs     = null;
      TocAddVibsSummary myTocAddVibsSummary = null;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      public FormAddVibs(ImageProfile _profile)
      {
         InitializeComponent();

         profile = _profile;
         myTocSelectVibs     = new TocSelectVibs(this, profile);
         myTocAddVibsSummary = new TocAddVibsSummary(this);

         Text = String.Format("Add VIBs to {0}", profile.Name);
      }

      public override void AddPages()
      {
         mPages.AddPage(myTocSelectVibs);
         mPages.AddPage(myTocAddVibsSummary);
         mPages.Initialize();
      }

      /// <summary>
      /// A read-only profile or a failed validation is shown and leaves the profile as it was; the dialog result then stays not OK.
      /// </summary>
      public override void DoFinish()
      {
         try
         {
            Globals.imageBuilder.AddProfilePackage(profile, myTocAddVibsSummary.softwarePackage, false);
            DialogResult = DialogResult.OK;
         }
         catch (Exception exc)
         {
            if (!(exc is ReadOnlyProfileException || exc is EsxImageProfileValidationError))
               throw;
            Globals.LogException(exc);
            Dialogs.ShowException(exc);
         }
      }

      protected override void BeforeActivate()
      {
         if (mPageLeaving == null)
            return;
         switch (mPageEntering.Name)
         {
         case "TocAddVibsSummary":
            myTocAddVibsSummary.softwarePackage = myTocSelectVibs.softwarePackage;
            break;
         default:
            break;
         }
      }

   #region CODE_FROM_VISUAL_STUDIO

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
               components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.picWatermark)).BeginInit();
            this.pnlHeading.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.mPnlWait.SuspendLayout();
            this.SuspendLayout();
            // 
            // tocTOC
            // 
            this.tocTOC.LineColor = System.Drawing.Color.Black;
            // 
            // FormAddVibs
            // 
            this.ClientSize = new System.Drawing.Size(768, 491);
            this.Name = "FormAddVibs";
            ((System.ComponentModel.ISupportInitialize)(this.picWatermark)).EndInit();
            this.pnlHeading.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.mPnlWait.ResumeLayout(false);
            this.ResumeLayout(false);
        }

      #endregion
   #endregion
   }
}
