/*
 * Writes the rule wizard's summary lines from the choices held by FormAddRules. Each choice left
 * empty shows a placeholder. Names typed or picked go through Escape.
 */
using System.Text;
using VpxClientCommon.WizardFramework;
using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// Last page of the rule wizard: name, image profile, folder, host profile and patterns.
   /// </summary>
   public class TocAddRuleSummary : TocSummaryPage
   {
      public TocAddRuleSummary()
      {
      }

      public TocAddRuleSummary(TocWizard myBoss)
         : base(myBoss)
      {
      }

      public TocAddRuleSummary(TocWizard myBoss, DeployRule _deployRule)
         : this(myBoss)
      {
      }

      protected override void AddLines(StringBuilder rtf, FormAddRules form)
      {
         RemoteImageProfile image = form.remoteImageProfile;
         wizardFolders folder = form.wizardFolder;
         Vmomi.Profile.Profile hostProfile = form.hostProfile;
         AddLine(rtf, "Name", Escape(form.RuleName));
         AddLine(rtf, "Image Profile", image == null ? "<No Image>" : Escape(image.Name));
         // With no folder chosen, the line is still written but left blank.
         AddLine(rtf, "Folder", folder == null ? string.Empty : Escape(folder.path));
         AddLine(rtf, "Host Profile", hostProfile == null ? "<No Host Profile>" : Escape(hostProfile.Name));
         // The pattern list is passed as the form builds it, without Escape, unlike the values
         // above.
         AddLine(rtf, "Pattern", form.PatternListToRtf());
      }
   }
}
