using System.Drawing;
using System.Windows.Forms;

using VpxClientCommon.WizardFramework;

using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddProfileTemplate
{
   /// <summary>
   /// Base page for one ProfilePath parameter; most members delegate to profilePath.
   /// </summary>
   public class TocParameter : TocWzPage
   {
      // Required designer variable.
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Set only by the constructor that takes a ProfilePath. With the other constructors it stays
      /// null and isValid, getKey and subclasses using it fail.
      /// </summary>
      protected ProfilePath profilePath;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region CODE_FROM_VISUAL_STUDIO
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.SuspendLayout();
         // 
         // TocParameter
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocParameter";
         this.Size = new System.Drawing.Size(573, 323);
         this.ResumeLayout(false);

      }
      #endregion

      /// <summary>
      /// Number of addresses; TocIpParameter uses it to compute the last address of the range.
      /// </summary>
      int _quantity;
      public int quantity
      {
         get { return _quantity; }
         set { _quantity = value; }
      }

      public TocParameter()
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();
      }

      public TocParameter(TocWizard myBoss)
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();

         // Configure My boss
         mWizard = myBoss;
      }

      public TocParameter(TocWizard myBoss, ProfilePath _profilePath) : this(myBoss)
      {
         profilePath = _profilePath;
         // The TOC entry shows the policy id and the subtitle the path; subclasses may replace
         // both.
         mTocEntry = _profilePath.policyId;
         mSubtitle = _profilePath.profilePath;
      }

      /// <summary>
      /// Is the data valid?
      /// </summary>
      /// <returns>true if valid; false otherwise. </returns>
      public bool isValid()
      {
         return profilePath.isValid();
      }

      /// <summary>
      /// Getter
      /// </summary>
      /// <returns>the profilePath</returns>
      public ProfilePath getProfilePath()
      {
         return profilePath;
      }

      /// <summary>
      /// Getter
      /// </summary>
      /// <returns>the key of the profilePath</returns>
      public string getKey()
      {
         return profilePath.getKey();
      }

      /// <summary>
      /// Activate this page.
      /// </summary>
      public override void OnActivate()
      {
      }

      /// <summary>
      /// User is either moving away from page, or finishing the wizard.
      /// </summary>
      /// <returns>True if data is OK</returns>
      public override PageValidationResult ValidateData()
      {
         // The base page accepts any input; subclasses do their own checks.
         return PageValidationResult.OK;
      }

   }
}
