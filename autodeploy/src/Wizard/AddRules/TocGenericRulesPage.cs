/*
 * A wizard page that edits which hosts a deploy rule matches: either "apply to all hosts" or any
 * mix of ten attribute patterns. Each attribute is a string property. Its setter ticks or clears
 * the attribute's checkbox and fills the input control, and its getter returns null unless the box
 * is ticked and holds a value. The modify-rule constructor loads an existing rule's pattern list
 * through these setters, and ValidateData reads the values back through the getters. The
 * CheckedChanged handlers keep each input enabled only while its checkbox is ticked.
 */
using System;
using System.Windows.Forms;
using VpxClientCommon.WizardFramework;
using EvteTo.net.ImageBuilder;
using EvteTo.net.ImageBuilder.Types;
using EvteTo.net.RBDAutomation;
using EvteTo.net.RBDAutomation.Types;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace autodeploy.Wizard.AddRules
{
   public class TocGenericRulesPage : TocWzPage
   {
      #region Members
      /// <summary>
      /// Set on the first OnActivate so that later activations return at once.
      /// </summary>
      bool initDone = false;
      public ImageProfile imageProfile;
      public SoftwarePackage[] softwarePackage;
      #endregion

      #region Windows Form Designer generated code

      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if ( disposing && (components != null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      private System.Windows.Forms.CheckBox _chkVendor;
      private System.Windows.Forms.CheckBox _chkAsset;
      private System.Windows.Forms.CheckBox _chkDomain;
      private System.Windows.Forms.CheckBox _chkSerial;
      private System.Windows.Forms.CheckBox _chkUUID;
      private System.Windows.Forms.CheckBox _chkHostname;
      private System.Windows.Forms.CheckBox _chkIpv4;
      private System.Windows.Forms.CheckBox _chkModel;
      private System.Windows.Forms.CheckBox _chkMac;
      private System.Windows.Forms.TextBox _txtVendor;
      private System.Windows.Forms.TextBox _txtAsset;
      private System.Windows.Forms.TextBox _txtDomain;
      private System.Windows.Forms.TextBox _txtSerial;
      private System.Windows.Forms.TextBox _txtHostname;
      private System.Windows.Forms.TextBox _txtModel;
      private System.Windows.Forms.TextBox _txtUUID;
      private IPAddressEdit _ipStart;
      private IPAddressEdit _ipEnd;
      private System.Windows.Forms.Label label1;
      private matb _matbMac;
      private System.Windows.Forms.GroupBox _grpPattern;
      private System.Windows.Forms.CheckBox _chkAll;
      private System.Windows.Forms.TextBox _txtOemString;
      private System.Windows.Forms.CheckBox _chkOemString;

      #endregion

      #region Constructor

      /// <summary>
      /// Every other constructor chains down to this one, so all controls exist before any property
      /// setter touches them.
      /// </summary>
      public TocGenericRulesPage()
      {
         // This call is required by the Windows Form Designer.
         InitializeComponent();
      }

      //Constructor for Modify Rule Dialog
      public TocGenericRulesPage( TocWizard myBoss, DeployRule _deployRule )
         : this( myBoss )
      {
         // A null or empty pattern list means the rule applies to every host. The constructor
         // ticks _chkAll and returns, so every attribute keeps its designer default: unticked and
         // empty.
         if ( _deployRule.PatternList==null || _deployRule.PatternList.Length==0 )
         {
            allHosts = true;
            return;
         }
         else
            allHosts = false;
         // Setting allHosts to false fires _chkAll_CheckedChanged, which enables the pattern
         // group. Each pattern is then routed to the property named by its attribute. Matching is
         // case-sensitive, unknown attributes are ignored, and a repeated attribute overwrites the
         // earlier value.
         foreach ( RbdApi.RulePattern rulePattern in _deployRule.PatternList )
         {
            switch ( rulePattern.attribute )
            {
            case "vendor":
               vendor = rulePattern.pattern;
               break;
            case "asset":
               asset = rulePattern.pattern;
               break;
            case "domain":
               domain = rulePattern.pattern;
               break;
            case "serial":
               serial = rulePattern.pattern;
               break;
            case "uuid":
               uuid = rulePattern.pattern;
               break;
            case "hostname":
               hostname = rulePattern.pattern;
               break;
            case "ipv4":
               ipv4 = rulePattern.pattern;
               break;
            case "model":
               model = rulePattern.pattern;
               break;
            case "oemstring":
               oemString = rulePattern.pattern;
               break;
            case "mac":
               mac = rulePattern.pattern;
               break;
            }
         }
      }

      /// <summary>
      /// Sets the page titles and the owning wizard after the default constructor has built the
      /// controls.
      /// </summary>
      public TocGenericRulesPage( TocWizard myBoss )
         : this()
      {
         mTitle = "Rule Set";
         mSubtitle = "Define Rule Set";
         mTocEntry = "Rule Set";
         mWizard = myBoss;
      }

      #endregion

      #region Base class functions

      #region DisplayingTocEntry
      /// <summary>
      /// Only the first call gets past the guard, and the only work done is setting the flag.
      /// </summary>
      public override void OnActivate()
      {
         if ( initDone ) return;

         initDone = true;
      }

      #endregion
      #region Validation


      /// <summary>
      /// Validation passes when "apply to all hosts" is ticked. Otherwise at least one getter must
      /// return non-null. A ticked text box left empty counts as nothing, because its getter
      /// returns null. A ticked MAC box always counts, because its getter does not look at the
      /// value.
      /// </summary>
      public override PageValidationResult ValidateData()
      {
         if ( allHosts )
            return PageValidationResult.SUCCESS;

         if ( vendor==null && asset==null && domain==null && serial==null && uuid==null && hostname==null && ipv4==null && model==null && oemString==null && mac==null )
            return PageValidationResult.FAILED_STAY;

         return PageValidationResult.SUCCESS;
      }
      #endregion

      #endregion

      #region properties
      /// <summary>
      /// The text attributes vendor, asset, domain, serial, uuid, hostname, model and oemString all
      /// share this shape. A non-null value ticks the box and copies the text, while null unticks
      /// the box and clears it. Setting "" ticks the box, but the getter then reads back null.
      /// </summary>
      public string vendor
      {
         set
         {
            if ( value!=null )
            {
               // Ticking the box fires its CheckedChanged handler, which enables the matching text
               // box.
               _chkVendor.Checked=true;
               _txtVendor.Text=value;
            }
            else
            {
               _chkVendor.Checked=false;
               _txtVendor.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkVendor.Checked ) && ( _txtVendor.Text!=String.Empty ) )
               return _txtVendor.Text;
            else
               return null;
         }
      }
      public string asset
      {
         set
         {
            if ( value!=null )
            {
               _chkAsset.Checked=true;
               _txtAsset.Text=value;
            }
            else
            {
               _chkAsset.Checked=false;
               _txtAsset.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkAsset.Checked ) && ( _txtAsset.Text!=String.Empty ) )
               return _txtAsset.Text;
            else
               return null;
         }
      }
      public string domain
      {
         set
         {
            if ( value!=null )
            {
               _chkDomain.Checked=true;
               _txtDomain.Text=value;
            }
            else
            {
               _chkDomain.Checked=false;
               _txtDomain.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkDomain.Checked ) && ( _txtDomain.Text!=String.Empty ) )
               return _txtDomain.Text;
            else
               return null;
         }
      }
      public string serial
      {
         set
         {
            if ( value!=null )
            {
               _chkSerial.Checked=true;
               _txtSerial.Text=value;
            }
            else
            {
               _chkSerial.Checked=false;
               _txtSerial.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkSerial.Checked ) && ( _txtSerial.Text!=String.Empty ) )
               return _txtSerial.Text;
            else
               return null;
         }
      }
      public string uuid
      {
         set
         {
            if ( value!=null )
            {
               _chkUUID.Checked=true;
               _txtUUID.Text=value;
            }
            else
            {
               _chkUUID.Checked=false;
               _txtUUID.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkUUID.Checked ) && ( _txtUUID.Text!=String.Empty ) )
               return _txtUUID.Text;
            else
               return null;
         }
      }
      public string hostname
      {
         set
         {
            if ( value!=null )
            {
               _chkHostname.Checked=true;
               _txtHostname.Text=value;
            }
            else
            {
               _chkHostname.Checked=false;
               _txtHostname.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkHostname.Checked ) && ( _txtHostname.Text!=String.Empty ) )
               return _txtHostname.Text;
            else
               return null;
         }
      }
      /// <summary>
      /// Holds either a single address or a range written as "start-end".
      /// </summary>
      public string ipv4
      {
         set
         {
            if ( value!=null )
            {
               _chkIpv4.Checked=true;
               if ( value.Contains( "-" ) )
               {
                  string[] ipaddress = value.Split( '-' );
                  if ( ipaddress.Length==2 )
                  {
                     _ipStart.AddressString=ipaddress[0];
                     _ipEnd.AddressString=ipaddress[1];
                  }
               }
               else
               {
                  _ipStart.AddressString=value;
                  _ipEnd.AddressString="0.0.0.0";
               }
            }
            else
            {
               _chkIpv4.Checked=false;
               _ipStart.AddressString="0.0.0.0";
               _ipEnd.AddressString="0.0.0.0";
            }
         }
         get
         {
            if ( ( _chkIpv4.Checked ) && ( _ipStart.noZero() ) )
            {
               if ( _ipEnd.noZero() )
                  return String.Format( "{0}-{1}", _ipStart.AddressString, _ipEnd.AddressString );
               return _ipStart.AddressString;
            }
            else
               return null;
         }
      }
      public string model
      {
         set
         {
            if ( value!=null )
            {
               _chkModel.Checked=true;
               _txtModel.Text=value;
            }
            else
            {
               _chkModel.Checked=false;
               _txtModel.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkModel.Checked ) && ( _txtModel.Text!=String.Empty ) )
               return _txtModel.Text;
            else
               return null;
         }
      }
      public string oemString
      {
         set
         {
            if ( value!=null )
            {
               _chkOemString.Checked=true;
               _txtOemString.Text=value;
            }
            else
            {
               _chkOemString.Checked=false;
               _txtOemString.Text=String.Empty;
            }
         }
         get
         {
            if ( ( _chkOemString.Checked ) && ( _txtOemString.Text!=String.Empty ) )
               return _txtOemString.Text;
            else
               return null;
         }
      }
      /// <summary>
      /// Unlike the text attributes, the getter returns _matbMac.Mac whenever the box is ticked,
      /// without checking the value. The setter's null path writes an all-zero MAC into the
      /// control.
      /// </summary>
      public string mac
      {
         set
         {
            if ( value!=null )
            {
               _chkMac.Checked=true;
               _matbMac.Mac=value;
            }
            else
            {
               _chkMac.Checked=false;
               _matbMac.Mac="00:00:00:00:00:00";
            }
         }
         get
         {
            if ( _chkMac.Checked )
               return _matbMac.Mac;
            else
               return null;
         }
      }
      /// <summary>
      /// Stored only in _chkAll's checked state. The designer ticks that box by default, so a new
      /// page starts as "apply to all hosts" with the pattern group disabled.
      /// </summary>
      public bool allHosts
      {
         get
         {
            return _chkAll.Checked;
         }
         set
         {
            _chkAll.Checked=value;
         }
      }
      #endregion

      /// <summary>
      /// These handlers tie each input's Enabled state to its checkbox, whether the change comes
      /// from the user or from a property setter.
      /// </summary>
      private void _chkVendor_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtVendor.Enabled=_chkVendor.Checked;
      }

      private void _chkAsset_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtAsset.Enabled=_chkAsset.Checked;
      }

      private void _chkDomain_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtDomain.Enabled=_chkDomain.Checked;
      }

      private void _chkSerial_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtSerial.Enabled=_chkSerial.Checked;
      }

      private void _chkUUID_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtUUID.Enabled=_chkUUID.Checked;
      }

      private void _chkHostname_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtHostname.Enabled=_chkHostname.Checked;
      }

      private void _chkIpv4_CheckedChanged( object sender, System.EventArgs e )
      {
         // Both ends of the address range share this one checkbox.
         _ipEnd.Enabled=_chkIpv4.Checked;
         _ipStart.Enabled=_chkIpv4.Checked;
      }

      private void _chkModel_CheckedChanged( object sender, System.EventArgs e )
      {
         _txtModel.Enabled=_chkModel.Checked;
      }

      private void _chkMac_CheckedChanged( object sender, System.EventArgs e )
      {
         _matbMac.Enabled=_chkMac.Checked;
      }

      private void _chkAll_CheckedChanged( object sender, System.EventArgs e )
      {
         // Ticking "apply to all hosts" disables the whole group but leaves the individual boxes
         // and values untouched, so the getters still return them. Only ValidateData's early
         // return ignores them.
         _grpPattern.Enabled=!_chkAll.Checked;
      }

      #region Windows Form Designer generated code
      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TocGenericRulesPage));
         this._chkVendor = new System.Windows.Forms.CheckBox();
         this._chkAsset = new System.Windows.Forms.CheckBox();
         this._chkDomain = new System.Windows.Forms.CheckBox();
         this._chkSerial = new System.Windows.Forms.CheckBox();
         this._chkUUID = new System.Windows.Forms.CheckBox();
         this._chkHostname = new System.Windows.Forms.CheckBox();
         this._chkIpv4 = new System.Windows.Forms.CheckBox();
         this._chkModel = new System.Windows.Forms.CheckBox();
         this._chkMac = new System.Windows.Forms.CheckBox();
         this._txtVendor = new System.Windows.Forms.TextBox();
         this._txtAsset = new System.Windows.Forms.TextBox();
         this._txtDomain = new System.Windows.Forms.TextBox();
         this._txtSerial = new System.Windows.Forms.TextBox();
         this._txtHostname = new System.Windows.Forms.TextBox();
         this._txtModel = new System.Windows.Forms.TextBox();
         this._txtUUID = new System.Windows.Forms.TextBox();
         this._ipStart = new IPAddressEdit();
         this._ipEnd = new IPAddressEdit();
         this.label1 = new System.Windows.Forms.Label();
         this._matbMac = new matb();
         this._grpPattern = new System.Windows.Forms.GroupBox();
         this._txtOemString = new System.Windows.Forms.TextBox();
         this._chkOemString = new System.Windows.Forms.CheckBox();
         this._chkAll = new System.Windows.Forms.CheckBox();
         this._grpPattern.SuspendLayout();
         this.SuspendLayout();
         // 
         // _chkVendor
         // 
         this._chkVendor.AutoSize = true;
         this._chkVendor.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkVendor.Location = new System.Drawing.Point(14, 20);
         this._chkVendor.Name = "_chkVendor";
         this._chkVendor.Size = new System.Drawing.Size(60, 17);
         this._chkVendor.TabIndex = 4;
         this._chkVendor.Text = "Vendor";
         this._chkVendor.UseVisualStyleBackColor = true;
         this._chkVendor.CheckedChanged += new System.EventHandler(this._chkVendor_CheckedChanged);
         // 
         // _chkAsset
         // 
         this._chkAsset.AutoSize = true;
         this._chkAsset.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkAsset.Location = new System.Drawing.Point(14, 49);
         this._chkAsset.Name = "_chkAsset";
         this._chkAsset.Size = new System.Drawing.Size(58, 17);
         this._chkAsset.TabIndex = 6;
         this._chkAsset.Text = "Asset :";
         this._chkAsset.UseVisualStyleBackColor = true;
         this._chkAsset.CheckedChanged += new System.EventHandler(this._chkAsset_CheckedChanged);
         // 
         // _chkDomain
         // 
         this._chkDomain.AutoSize = true;
         this._chkDomain.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkDomain.Location = new System.Drawing.Point(14, 78);
         this._chkDomain.Name = "_chkDomain";
         this._chkDomain.Size = new System.Drawing.Size(68, 17);
         this._chkDomain.TabIndex = 8;
         this._chkDomain.Text = "Domain :";
         this._chkDomain.UseVisualStyleBackColor = true;
         this._chkDomain.CheckedChanged += new System.EventHandler(this._chkDomain_CheckedChanged);
         // 
         // _chkSerial
         // 
         this._chkSerial.AutoSize = true;
         this._chkSerial.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkSerial.Location = new System.Drawing.Point(14, 107);
         this._chkSerial.Name = "_chkSerial";
         this._chkSerial.Size = new System.Drawing.Size(58, 17);
         this._chkSerial.TabIndex = 10;
         this._chkSerial.Text = "Serial :";
         this._chkSerial.UseVisualStyleBackColor = true;
         this._chkSerial.CheckedChanged += new System.EventHandler(this._chkSerial_CheckedChanged);
         // 
         // _chkUUID
         // 
         this._chkUUID.AutoSize = true;
         this._chkUUID.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkUUID.Location = new System.Drawing.Point(14, 136);
         this._chkUUID.Name = "_chkUUID";
         this._chkUUID.Size = new System.Drawing.Size(59, 17);
         this._chkUUID.TabIndex = 12;
         this._chkUUID.Text = "UUID :";
         this._chkUUID.UseVisualStyleBackColor = true;
         this._chkUUID.CheckedChanged += new System.EventHandler(this._chkUUID_CheckedChanged);
         // 
         // _chkHostname
         // 
         this._chkHostname.AutoSize = true;
         this._chkHostname.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkHostname.Location = new System.Drawing.Point(14, 165);
         this._chkHostname.Name = "_chkHostname";
         this._chkHostname.Size = new System.Drawing.Size(80, 17);
         this._chkHostname.TabIndex = 14;
         this._chkHostname.Text = "Hostname :";
         this._chkHostname.UseVisualStyleBackColor = true;
         this._chkHostname.CheckedChanged += new System.EventHandler(this._chkHostname_CheckedChanged);
         // 
         // _chkIpv4
         // 
         this._chkIpv4.AutoSize = true;
         this._chkIpv4.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkIpv4.Location = new System.Drawing.Point(14, 196);
         this._chkIpv4.Name = "_chkIpv4";
         this._chkIpv4.Size = new System.Drawing.Size(52, 17);
         this._chkIpv4.TabIndex = 16;
         this._chkIpv4.Text = "ipv4 :";
         this._chkIpv4.UseVisualStyleBackColor = true;
         this._chkIpv4.CheckedChanged += new System.EventHandler(this._chkIpv4_CheckedChanged);
         // 
         // _chkModel
         // 
         this._chkModel.AutoSize = true;
         this._chkModel.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkModel.Location = new System.Drawing.Point(14, 226);
         this._chkModel.Name = "_chkModel";
         this._chkModel.Size = new System.Drawing.Size(61, 17);
         this._chkModel.TabIndex = 19;
         this._chkModel.Text = "Model :";
         this._chkModel.UseVisualStyleBackColor = true;
         this._chkModel.CheckedChanged += new System.EventHandler(this._chkModel_CheckedChanged);
         // 
         // _chkMac
         // 
         this._chkMac.AutoSize = true;
         this._chkMac.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkMac.Location = new System.Drawing.Point(14, 257);
         this._chkMac.Name = "_chkMac";
         this._chkMac.Size = new System.Drawing.Size(55, 17);
         this._chkMac.TabIndex = 21;
         this._chkMac.Text = "MAC :";
         this._chkMac.UseVisualStyleBackColor = true;
         this._chkMac.CheckedChanged += new System.EventHandler(this._chkMac_CheckedChanged);
         // 
         // _txtVendor
         // 
         this._txtVendor.Enabled = false;
         this._txtVendor.Location = new System.Drawing.Point(121, 18);
         this._txtVendor.Name = "_txtVendor";
         this._txtVendor.Size = new System.Drawing.Size(296, 21);
         this._txtVendor.TabIndex = 5;
         // 
         // _txtAsset
         // 
         this._txtAsset.Enabled = false;
         this._txtAsset.Location = new System.Drawing.Point(121, 47);
         this._txtAsset.Name = "_txtAsset";
         this._txtAsset.Size = new System.Drawing.Size(296, 21);
         this._txtAsset.TabIndex = 7;
         // 
         // _txtDomain
         // 
         this._txtDomain.Enabled = false;
         this._txtDomain.Location = new System.Drawing.Point(121, 76);
         this._txtDomain.Name = "_txtDomain";
         this._txtDomain.Size = new System.Drawing.Size(296, 21);
         this._txtDomain.TabIndex = 9;
         // 
         // _txtSerial
         // 
         this._txtSerial.Enabled = false;
         this._txtSerial.Location = new System.Drawing.Point(121, 105);
         this._txtSerial.Name = "_txtSerial";
         this._txtSerial.Size = new System.Drawing.Size(296, 21);
         this._txtSerial.TabIndex = 11;
         // 
         // _txtHostname
         // 
         this._txtHostname.Enabled = false;
         this._txtHostname.Location = new System.Drawing.Point(121, 163);
         this._txtHostname.Name = "_txtHostname";
         this._txtHostname.Size = new System.Drawing.Size(296, 21);
         this._txtHostname.TabIndex = 15;
         // 
         // _txtModel
         // 
         this._txtModel.Enabled = false;
         this._txtModel.Location = new System.Drawing.Point(121, 224);
         this._txtModel.Name = "_txtModel";
         this._txtModel.Size = new System.Drawing.Size(296, 21);
         this._txtModel.TabIndex = 20;
         // 
         // _txtUUID
         // 
         this._txtUUID.Enabled = false;
         this._txtUUID.Location = new System.Drawing.Point(121, 134);
         this._txtUUID.Name = "_txtUUID";
         this._txtUUID.Size = new System.Drawing.Size(296, 21);
         this._txtUUID.TabIndex = 13;
         // 
         // _ipStart
         // 
         this._ipStart.BackColor = System.Drawing.Color.White;
         this._ipStart.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this._ipStart.Enabled = false;
         this._ipStart.ErrorColor = System.Drawing.Color.Red;
         this._ipStart.ipAddress = ((System.Net.IPAddress)(resources.GetObject("_ipStart.ipAddress")));
         this._ipStart.Location = new System.Drawing.Point(121, 192);
         this._ipStart.Name = "_ipStart";
         this._ipStart.Size = new System.Drawing.Size(140, 24);
         this._ipStart.TabIndex = 17;
         // 
         // _ipEnd
         // 
         this._ipEnd.BackColor = System.Drawing.Color.White;
         this._ipEnd.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this._ipEnd.Enabled = false;
         this._ipEnd.ErrorColor = System.Drawing.Color.Red;
         this._ipEnd.ipAddress = ((System.Net.IPAddress)(resources.GetObject("_ipEnd.ipAddress")));
         this._ipEnd.Location = new System.Drawing.Point(277, 192);
         this._ipEnd.Name = "_ipEnd";
         this._ipEnd.Size = new System.Drawing.Size(140, 24);
         this._ipEnd.TabIndex = 18;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Enabled = false;
         this.label1.Location = new System.Drawing.Point(265, 198);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(11, 13);
         this.label1.TabIndex = 5;
         this.label1.Text = "-";
         // 
         // _matbMac
         // 
         this._matbMac.BackColor = System.Drawing.SystemColors.Window;
         this._matbMac.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this._matbMac.Enabled = false;
         this._matbMac.Location = new System.Drawing.Point(121, 253);
         this._matbMac.Name = "_matbMac";
         this._matbMac.Size = new System.Drawing.Size(171, 24);
         this._matbMac.TabIndex = 0;
         // 
         // _grpPattern
         // 
         this._grpPattern.Controls.Add(this._txtOemString);
         this._grpPattern.Controls.Add(this._chkOemString);
         this._grpPattern.Controls.Add(this._chkVendor);
         this._grpPattern.Controls.Add(this._matbMac);
         this._grpPattern.Controls.Add(this._chkAsset);
         this._grpPattern.Controls.Add(this.label1);
         this._grpPattern.Controls.Add(this._chkDomain);
         this._grpPattern.Controls.Add(this._ipEnd);
         this._grpPattern.Controls.Add(this._chkSerial);
         this._grpPattern.Controls.Add(this._ipStart);
         this._grpPattern.Controls.Add(this._chkUUID);
         this._grpPattern.Controls.Add(this._txtUUID);
         this._grpPattern.Controls.Add(this._chkHostname);
         this._grpPattern.Controls.Add(this._txtModel);
         this._grpPattern.Controls.Add(this._chkIpv4);
         this._grpPattern.Controls.Add(this._txtHostname);
         this._grpPattern.Controls.Add(this._chkModel);
         this._grpPattern.Controls.Add(this._txtSerial);
         this._grpPattern.Controls.Add(this._chkMac);
         this._grpPattern.Controls.Add(this._txtDomain);
         this._grpPattern.Controls.Add(this._txtVendor);
         this._grpPattern.Controls.Add(this._txtAsset);
         this._grpPattern.Enabled = false;
         this._grpPattern.Location = new System.Drawing.Point(3, 40);
         this._grpPattern.Name = "_grpPattern";
         this._grpPattern.Size = new System.Drawing.Size(541, 323);
         this._grpPattern.TabIndex = 7;
         this._grpPattern.TabStop = false;
         this._grpPattern.Text = "Pattern";
         // 
         // _txtOemString
         // 
         this._txtOemString.Enabled = false;
         this._txtOemString.Location = new System.Drawing.Point(121, 285);
         this._txtOemString.Name = "_txtOemString";
         this._txtOemString.Size = new System.Drawing.Size(296, 21);
         this._txtOemString.TabIndex = 2;
         // 
         // _chkOemString
         // 
         this._chkOemString.AutoSize = true;
         this._chkOemString.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkOemString.Location = new System.Drawing.Point(14, 287);
         this._chkOemString.Name = "_chkOemString";
         this._chkOemString.Size = new System.Drawing.Size(86, 17);
         this._chkOemString.TabIndex = 1;
         this._chkOemString.Text = "OEM String :";
         this._chkOemString.UseVisualStyleBackColor = true;
         this._chkOemString.CheckedChanged += new System.EventHandler(this._chkOemString_CheckedChanged);
         // 
         // _chkAll
         // 
         this._chkAll.AutoSize = true;
         this._chkAll.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
         this._chkAll.Checked = true;
         this._chkAll.CheckState = System.Windows.Forms.CheckState.Checked;
         this._chkAll.Location = new System.Drawing.Point(17, 17);
         this._chkAll.Name = "_chkAll";
         this._chkAll.Size = new System.Drawing.Size(108, 17);
         this._chkAll.TabIndex = 1;
         this._chkAll.Text = "Apply to all hosts";
         this._chkAll.UseVisualStyleBackColor = true;
         this._chkAll.CheckedChanged += new System.EventHandler(this._chkAll_CheckedChanged);
         // 
         // TocGenericRulesPage
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this._chkAll);
         this.Controls.Add(this._grpPattern);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocGenericRulesPage";
         this.Size = new System.Drawing.Size(573, 428);
         this._grpPattern.ResumeLayout(false);
         this._grpPattern.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion

      /// <summary>
      /// Applies the same enable rule to the OEM string box; it is wired in InitializeComponent
      /// like the other handlers.
      /// </summary>
      private void _chkOemString_CheckedChanged( object sender, EventArgs e )
      {
         _txtOemString.Enabled=_chkOemString.Checked;
      }
   }
}
