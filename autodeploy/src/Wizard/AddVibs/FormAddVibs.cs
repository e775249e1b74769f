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

      public FormAddVibs(ImageProfile _profile)
      {
         Name = "FormAddVibs";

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
   }
}
