using System;
using System.Text;
using VpxClientCommon.WizardFramework;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// Summary page of the rule wizard: the rule's name and patterns as RTF. Derived pages add lines.
   /// </summary>
   public class TocSummaryPage : TocSummary
   {
      public TocSummaryPage()
      {
      }

      public TocSummaryPage(TocWizard myBoss)
         : base(myBoss)
      {
         mTocEntry = "Ready to Complete";
         mSubtitle = "Review the selected options and click Finish";
         mTitle = "Ready to Complete";
         Header = "The rule will have these values :";
      }

      public override void OnActivate()
      {
         StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 Tahoma;}}\viewkind4\uc1\pard\sl280\slmult1\f0\fs17 ");
         AddLines(rtf, (FormAddRules)mWizard);
         rtf.Append("}");
         summary = rtf.ToString();
      }

      protected virtual void AddLines(StringBuilder rtf, FormAddRules form)
      {
         AddLine(rtf, "Name", Escape(form.RuleName));
         AddLine(rtf, "Pattern", form.PatternListToRtf());
      }

      /// <summary>
      /// The label, and below it the value indented as PatternListToRtf indents its further lines.
      /// </summary>
      protected static void AddLine(StringBuilder rtf, string label, string rtfValue)
      {
         rtf.AppendFormat(@"\b {0}:\b0 \par \tab \tab \tab     {1} \par ", label, rtfValue);
      }

      /// <summary>
      /// Plain text as RTF text.
      /// </summary>
      protected static string Escape(string text)
      {
         return text == null ? String.Empty : text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}");
      }
   }
}
