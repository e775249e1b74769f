/*
 * Wizard that creates a deploy rule or edits an existing one, from pages that each hold part of
 * the rule: name, image profile, target folder, host profile, host-matching attributes and a
 * summary. The form keeps little state of its own. Its properties forward to the pages, and
 * getPattern turns the attribute values into rule patterns that PatternListToRtf renders as text.
 * AddPages fixes the page order, and BeforeActivate passes the folder chosen on the TocAddVC page
 * to the host profile page. DoFinish only closes the dialog with OK, leaving the results readable
 * through the properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VpxClientCommon.WizardFramework;

using EvteTo.net.RBDAutomation.Types;
using EvteTo.net.ImageBuilder.Rbd;
using EvteTo.net.RBDAutomation.Exceptions;
using EvteTo.net.ImageBuilder.Types;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// Main Wizard Form
   /// </summary>
   public class FormAddRules : TocWizard
   {
      /// <summary>
      /// True only when the edit constructor was called with true; the parameterless constructor
      /// leaves it false.
      /// </summary>
      bool          edit;
      /// <summary>
      /// Rule being edited or used as the starting point; it is null for a new rule, which makes
      /// AddPages include the name page.
      /// </summary>
      DeployRule    deployRule;

      TocGenericRulesPage myTocGenericRulesPage = null;
      TocAddVC            myTocAddVC            = null;
      TocSummaryPage      myTocSummaryPage      = null;
      TocHostProfilesPage myTocHostProfilesPage = null;
      TocName             myTocName             = null;
      TocImageProfiles    myTocImageProfiles    = null;
      TocAddRuleSummary   myTocAddRuleSummary   = null;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Builds a new RemoteImageProfile from the selected image profile's WSDL form on every read.
      /// It returns null when no profile is selected, and also when the conversion throws, in which
      /// case the exception is logged.
      /// </summary>
      public RemoteImageProfile remoteImageProfile
      {
         get
         {
            try
            {
               if (myTocImageProfiles.imageProfile != null)
                  return new RemoteImageProfile(myTocImageProfiles.imageProfile.ToWsdlImageProfile());
               else
                  return null;
            }
            catch (Exception e)
            {
               Globals.LogException(e);
               return null;
            }
         }
      }

      /// <summary>
      /// Read-only, and taken straight from the generic rules page.
      /// </summary>
      public SoftwarePackage[] softwarePackage { get { return myTocGenericRulesPage.softwarePackage; } }

      public string RuleName
      {
         get { return myTocName.RuleName; }
         set { myTocName.RuleName = value; }
      }
      public string vendor
      {
         get { return myTocGenericRulesPage.vendor; }
         set { myTocGenericRulesPage.vendor = value; }
      }
      public string asset
      {
         get { return myTocGenericRulesPage.asset; }
         set { myTocGenericRulesPage.asset = value; }
      }
      public string domain
      {
         get { return myTocGenericRulesPage.domain; }
         set { myTocGenericRulesPage.domain = value; }
      }
      public string serial
      {
         get { return myTocGenericRulesPage.serial; }
         set { myTocGenericRulesPage.serial = value; }
      }
      public string uuid
      {
         get { return myTocGenericRulesPage.uuid; }
         set { myTocGenericRulesPage.uuid = value; }
      }
      public string hostname
      {
         get { return myTocGenericRulesPage.hostname; }
         set { myTocGenericRulesPage.hostname = value; }
      }
      public string ipv4
      {
         get { return myTocGenericRulesPage.ipv4; }
         set { myTocGenericRulesPage.ipv4 = value; }
      }
      public string model
      {
         get { return myTocGenericRulesPage.model; }
         set { myTocGenericRulesPage.model = value; }
      }
      public string mac
      {
         get { return myTocGenericRulesPage.mac; }
         set { myTocGenericRulesPage.mac = value; }
      }
      public string oemString
      {
         get { return myTocGenericRulesPage.oemString; }
         set { myTocGenericRulesPage.oemString = value; }
      }

      /// <summary>
      /// When true, getPattern returns null whatever the attribute values are, and PatternListToRtf
      /// then shows All Hosts.
      /// </summary>
      public bool allHosts
      {
         get { return myTocGenericRulesPage.allHosts; }
         set { myTocGenericRulesPage.allHosts = value; }
      }


      /// <summary>
      /// Folder chosen on the TocAddVC page; BeforeActivate copies it to the host profile page.
      /// </summary>
      public wizardFolders wizardFolder
      {
         get { return myTocAddVC.wizardFolder; }
      }


      /*
       * Host Profiles
       */


      public Vmomi.Profile.Profile hostProfile
      {
         get { return myTocHostProfilesPage.hostProfile; }
         set { myTocHostProfilesPage.hostProfile = value; }
      }

      /// <summary>
      /// Builds one pattern for each attribute that is not null, in a fixed order (vendor, asset,
      /// domain, serial, uuid, hostname, ipv4, model, mac, oemstring), each with type "none". An
      /// empty string is not null and still yields a pattern. Example: vendor "v1" and mac set with
      /// everything else null gives two patterns, vendor first. With no attribute set the list is
      /// empty; with allHosts it is null.
      /// </summary>
      public ICollection<RulePattern> getPattern()
      {
         if (allHosts == true)
            return null;

         List<RulePattern> list = new List<RulePattern>();
         if (vendor != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "vendor";
            _r.type      = "none";
            _r.pattern   = vendor;
            list.Add(_r);
         }
         if (asset != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "asset";
            _r.type      = "none";
            _r.pattern   = asset;
            list.Add(_r);
         }
         if (domain != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "domain";
            _r.type      = "none";
            _r.pattern   = domain;
            list.Add(_r);
         }
         if (serial != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "serial";
            _r.type      = "none";
            _r.pattern   = serial;
            list.Add(_r);
         }
         if (uuid != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "uuid";
            _r.type      = "none";
            _r.pattern   = uuid;
            list.Add(_r);
         }
         if (hostname != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "hostname";
            _r.type      = "none";
            _r.pattern   = hostname;
            list.Add(_r);
         }
         if (ipv4 != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "ipv4";
            _r.type      = "none";
            _r.pattern   = ipv4;
            list.Add(_r);
         }
         if (model != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "model";
            _r.type      = "none";
            _r.pattern   = model;
            list.Add(_r);
         }
         if (mac != null)
         {
            RulePattern _r = new RulePattern();
            _r.attribute = "mac";
            _r.type      = "none";
            _r.pattern   = mac;
            list.Add(_r);
         }
         if (oemString != null)
         {
            RulePattern _r = new RulePattern();
            // The attribute key is all lower case, unlike the property name oemString.
            _r.attribute = "oemstring";
            _r.type      = "none";
            _r.pattern   = oemString;
            list.Add(_r);
         }

         return list;
      }


      /// <summary>
      /// Every page gets the existing rule to preload from. The title is set to Edit Rule
      /// regardless of _edit; _edit only decides in AddPages whether the name page is shown.
      /// </summary>
      public FormAddRules(DeployRule _deployRule, bool _edit)
      {
         InitializeComponent();

         edit = _edit;
         deployRule = _deployRule;

         myTocGenericRulesPage = new TocGenericRulesPage(this, deployRule);
         myTocSummaryPage      = new TocSummaryPage(this);
         myTocAddVC            = new TocAddVC(this, deployRule);
         myTocHostProfilesPage = new TocHostProfilesPage(this, deployRule);
         myTocName             = new TocName(this, deployRule);
         myTocImageProfiles    = new TocImageProfiles(this, deployRule);
         myTocAddRuleSummary   = new TocAddRuleSummary(this, deployRule);

         Text = "Edit Rule ";
      }

      /// <summary>
      /// New-rule form: the pages are built without a rule, and deployRule stays null, so AddPages
      /// includes the name page.
      /// </summary>
      public FormAddRules()
      {
         InitializeComponent();

         deployRule = null;

         myTocGenericRulesPage = new TocGenericRulesPage(this);
         myTocSummaryPage      = new TocSummaryPage(this);
         myTocAddVC            = new TocAddVC(this);
         myTocHostProfilesPage = new TocHostProfilesPage(this);
         myTocName             = new TocName(this);
         myTocImageProfiles    = new TocImageProfiles(this);
         myTocAddRuleSummary   = new TocAddRuleSummary(this);

         Text = "Create a new Rule ";
      }

      /// <summary>
      /// The order of the AddPage calls is the order of the wizard. The name page is left out only
      /// when an existing rule is being edited, so the name cannot be changed there. Initialize
      /// runs once all pages have been added.
      /// </summary>
      public override void AddPages()
      {
         if (deployRule == null || edit == false)
         {
            mPages.AddPage(myTocName);
         }
         mPages.AddPage(myTocImageProfiles);
         mPages.AddPage(myTocAddVC);
         mPages.AddPage(myTocHostProfilesPage);
         mPages.AddPage(myTocGenericRulesPage);
         mPages.AddPage(myTocAddRuleSummary);
         mPages.Initialize();
      }

      public override void DoFinish()
      {
         // Only sets the dialog result; nothing is saved here, and the values stay readable
         // through this form's properties.
         DialogResult = DialogResult.OK;
      }

      protected override void BeforeActivate()
      {
         //
         // NOTE: We need TocHostProfilesPage->wizardFolder!
         //

         if (mPageLeaving == null)
         {
            // Only if the page back -> forth this will trigger
            return;
         }
         // Matches by control Name, so the host profile page's Name must stay
         // "TocHostProfilesPage". The folder is copied each time that page is entered from another
         // page, which picks up any later change made on the TocAddVC page.
         switch (mPageEntering.Name)
         {
         case "TocHostProfilesPage":
            myTocHostProfilesPage.wizardFolder      = myTocAddVC.wizardFolder;
            break;
         default:
            break;
         }
      }

      /// <summary>
      /// (Help Function) convert the PatternList to RTF
      /// </summary>
      /// <returns>RTF print of the PatternList</returns>
      public string PatternListToRtf()
      {
         StringBuilder build = new StringBuilder();
         // Called outside the try, so an exception from getPattern is not wrapped in
         // DeployAutomationError.
         ICollection<RulePattern> CPattern = getPattern();
         try
         {
            // With allHosts (null) or with no attribute set (empty list), the result is the plain
            // text All Hosts. Otherwise each pattern becomes attribute=pattern followed by an RTF
            // paragraph break and three tabs, for example vendor "v1" gives "vendor=v1 \par \tab
            // \tab \tab" plus spaces, so each following line starts indented.
            if (CPattern == null || CPattern.Count == 0)
               return "All Hosts";
            foreach (RulePattern tmpPattern in CPattern)
            {
               build.AppendFormat(@"{0}={1} \par \tab \tab \tab     ", tmpPattern.attribute, tmpPattern.pattern);
            }
         }
         catch (Exception Ex)
         {
            // Any failure while formatting is rethrown as DeployAutomationError, wrapping the
            // original exception.
            throw new DeployAutomationError(Ex);
         }

         return build.ToString();
      }

   #region CODE_FROM_VISUAL_STUDIO

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Releases the designer container only on explicit disposal; base disposal runs in both
         // cases.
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
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAddRules));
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
            // pnlHeading
            // 
            this.pnlHeading.Size = new System.Drawing.Size(768, 72);
            // 
            // lblTitle
            // 
            this.lblTitle.Size = new System.Drawing.Size(568, 16);
            // 
            // lblSubtitle
            // 
            this.lblSubtitle.Size = new System.Drawing.Size(688, 27);
            // 
            // mGrayText
            // 
            this.mGrayText.Location = new System.Drawing.Point(610, 8);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Size = new System.Drawing.Size(768, 48);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(512, 8);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(593, 8);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(679, 8);
            // 
            // pnlPage
            // 
            this.pnlPage.Size = new System.Drawing.Size(608, 352);
            // 
            // mPnlWait
            // 
            this.mPnlWait.Location = new System.Drawing.Point(489, 15);
            // 
            // FormAddRules
            // 
            this.ClientSize = new System.Drawing.Size(768, 491);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormAddRules";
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
