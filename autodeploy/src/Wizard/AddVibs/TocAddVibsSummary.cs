/*
 * Builds the add-VIBs "Ready to Complete" page by rendering two package arrays as RTF text.
 * Callers set softwarePackage and requiredSoftwarePackage before the page activates. OnActivate
 * rebuilds the RTF from them each time and hands it to the base class through summary.
 */
using System.Text;
using System.Windows.Forms;
using VpxClientCommon.WizardFramework;
using EvteTo.net.ImageBuilder;
using EvteTo.net.ImageBuilder.Types;
using System.Security.Cryptography;

namespace autodeploy.Wizard.AddVibs
{
   /// <summary>
   /// This class represents the summary page for adding VIBs.
   /// </summary>
   public class TocAddVibsSummary : TocSummary
   {
      #region Members
      /// <summary>
      /// Either array may stay null, and its section is then left out of the summary.
      /// </summary>
      public SoftwarePackage[] softwarePackage=null;
      public SoftwarePackage[] requiredSoftwarePackage=null;
      #endregion

      public TocAddVibsSummary()
      {
      }

      public TocAddVibsSummary( TocWizard myBoss ) : base( myBoss )
      {
         // Fields located in the base class (e.g. mTocEntry) are ok to manipulate
         // in the c'tor method.

         mTocEntry="Ready to Complete";
         mSubtitle="Review the selected options and click Finish";
         mTitle="Ready to Complete";
         Header="These VIBs will be included :";
      }

      #region Windows Form Designer generated code
      private System.ComponentModel.IContainer components=null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if ( disposing && ( components!=null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }
      #endregion

      #region Base class functions
      /// <summary>
      /// Implementation of TocWzPage. This function builds the summary text.
      /// </summary>
      public override void OnActivate()
      {
         // The RTF opens with a Tahoma font table and a colour table. The single closing brace
         // appended at the end closes this outer group.
         StringBuilder rtf=new StringBuilder();
         rtf.Append( @"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 Tahoma;}}\viewkind4\uc1\pard\lang1033\f0\fs17" );
         rtf.Append( @"{\colortbl ;\red255\green0\blue0;\red75\green172\blue198;}" );
         rtf.Append( @"\viewkind4\uc1\pard\sl280\slmult1\f0\fs17\par" );

         if ( softwarePackage!=null )
         {
            rtf.Append( @"\b Software Packages required:\b0 \par\par " );
            foreach ( SoftwarePackage package in softwarePackage )
            {
               // Each name is padded to 30 characters before a tab and the description. PadRight
               // only adds spaces, so longer names are not cut.
               rtf.AppendFormat( @"\tab\tab {0}\tab {1} \par ", package.Name.PadRight( 30 ), package.Description );
            }
         }
         if ( requiredSoftwarePackage!=null )
         {
            rtf.Append( @"\b Software Packages to Include:\b0 \par " );
            foreach ( SoftwarePackage package in requiredSoftwarePackage )
            {
               // This list pads names to 20 characters instead of 30.
               rtf.AppendFormat( @"\tab\tab {0}\tab {1} \par ", package.Name.PadRight( 20 ), package.Description );
            }
         }

         rtf.Append( "}" );
         // Because the text is rebuilt from scratch on each activation, changes to either array
         // show up the next time the page is shown.
         summary=rtf.ToString();
      }
      #endregion
   }
}
