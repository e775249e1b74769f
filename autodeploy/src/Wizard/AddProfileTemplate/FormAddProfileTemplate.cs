using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using VpxClientCommon.WizardFramework;

using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddProfileTemplate
{
   /// <summary>
   /// Wizard that asks the per-host answers of a host profile: one page per answer path, then a summary.
   /// On Finish the answers become the host's answer template on its server.
   /// </summary>
   public class FormAddProfileTemplate : TocWizard
   {
      VCenter vCenter;
      pxeHostSystem host;
      List<TocParameter> myTocParameters = new List<TocParameter>();
      TocSummary myTocSummary;

      /// <summary>
      /// The pages start from the host's saved template when it has one, so they show the answers given before.
      /// </summary>
      public FormAddProfileTemplate(VCenter _vCenter, pxeHostSystem _host, Vmomi.Profile.Profile profile)
      {
         Name = "FormAddProfileTemplate";

         vCenter = _vCenter;
         host = _host;

         Dictionary<string, ProfilePath> saved = new Dictionary<string, ProfilePath>();
         HostProfileAnswerTemplate template;
         if (vCenter.hostProfileAnswerTemplates.TryGetValue(host.Id, out template))
            foreach (ProfilePath path in template.profilePaths)
               saved[path.getKey()] = path;

         foreach (Vmomi.Profile.AnswerPath answerPath in profile.AnswerPaths)
         {
            ProfilePath path = new ProfilePath(answerPath.PolicyId, answerPath.Path, answerPath.Mandatory);
            ProfilePath old;
            // Copies of the saved parameters, so a page choosing the default leaves the saved template as it is.
            if (saved.TryGetValue(path.getKey(), out old))
               foreach (ProfileParameter parameter in old.parameters.Values)
                  path.parameters[parameter.name] = new ProfileParameter(parameter.name, parameter.value);
            TocParameter page;
            if (answerPath.Kind == "mac")
               page = new TocMacParameter(this, path);
            else
               page = new TocIpParameter(this, path);
            page.quantity = 1;
            fillParameters(page);
            myTocParameters.Add(page);
         }

         myTocSummary = new TocSummary(this);
         myTocSummary.mTocEntry = "Ready to Complete";
         myTocSummary.mTitle = "Ready to Complete";
         myTocSummary.mSubtitle = "Review the answers and click Finish";
         myTocSummary.Header = "These answers will be kept for " + host.GetName() + " :";

         Text = String.Format("Answer template of {0} ({1})", host.GetName(), profile.Name);
      }

      /// <summary>
      /// Gives the page's path an empty value for each parameter it lacks (none saved yet, or removed by "use default").
      /// </summary>
      static void fillParameters(TocParameter page)
      {
         ProfilePath path = page.getProfilePath();
         if (page is TocMacParameter)
         {
            if (!path.parameters.ContainsKey("mac"))
               path.parameters["mac"] = new ProfileParameter("mac", new ProfileParameterValueMacRange(String.Empty));
            return;
         }
         if (!path.parameters.ContainsKey("address"))
            path.parameters["address"] = new ProfileParameter("address", new ProfileParameterValueIpRange());
         if (!path.parameters.ContainsKey("subnetmask"))
            path.parameters["subnetmask"] = new ProfileParameter("subnetmask", new ProfileParameterValueIpMask(String.Empty));
      }

      public override void AddPages()
      {
         foreach (TocParameter page in myTocParameters)
            mPages.AddPage(page);
         mPages.AddPage(myTocSummary);
         mPages.Initialize();
      }

      /// <summary>
      /// Keeps the paths whose parameters remain (a path left to its default has none) as the host's template and saves them.
      /// </summary>
      public override void DoFinish()
      {
         List<ProfilePath> answers = new List<ProfilePath>();
         foreach (TocParameter page in myTocParameters)
            if (page.getProfilePath().parameters.Count > 0)
               answers.Add(page.getProfilePath());
         vCenter.hostProfileAnswerTemplates[host.Id] = new HostProfileAnswerTemplate(answers);
         vCenter.saveAnswerTemplate();
         DialogResult = DialogResult.OK;
      }

      protected override void BeforeActivate()
      {
         TocParameter parameterPage = mPageEntering as TocParameter;
         if (parameterPage != null)
            fillParameters(parameterPage);
         else if (mPageEntering == myTocSummary)
            myTocSummary.summary = SummaryToRtf();
      }

      /// <summary>
      /// Each path with the range of each of its values, or "default value" when it has none.
      /// </summary>
      string SummaryToRtf()
      {
         StringBuilder rtf = new StringBuilder();
         rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 Tahoma;}}\viewkind4\uc1\pard\lang1033\f0\fs17\par ");
         foreach (TocParameter page in myTocParameters)
         {
            ProfilePath path = page.getProfilePath();
            rtf.AppendFormat(@"\b {0}\b0 \par ", path.profilePath);
            if (path.parameters.Count == 0)
               rtf.Append(@"\tab default value \par ");
            foreach (ProfileParameter parameter in path.parameters.Values)
               rtf.AppendFormat(@"\tab {0}\tab {1} \par ", parameter.name, parameter.value.getRange(page.quantity - 1));
         }
         rtf.Append("}");
         return rtf.ToString();
      }
   }
}
