using System;
using System.Windows.Forms;
using Vmomi;
using VirtualInfrastructure;
using VpxClientCommon.Util;
using VpxClientCommon.WizardFramework;
using EvteTo.net.RBDAutomation.Types;

namespace autodeploy.Wizard.AddRules
{
   /// <summary>
   /// What the rule's folder page chose: a host folder or cluster (folder), or only a server (folder
   /// null), together with the server it belongs to.
   /// </summary>
   public class wizardFolders
   {
      public readonly VCenter vCenter;
      public readonly ManagedEntity folder;
      /// <summary>
      /// Server / datacenter / folders down to the choice, as the page shows them.
      /// </summary>
      public readonly string path;

      public wizardFolders(VCenter _vCenter, ManagedEntity _folder, string _path)
      {
         vCenter = _vCenter;
         folder = _folder;
         path = _path;
      }

      public override string ToString()
      {
         return path;
      }

      /// <summary>
      /// True when item (e.g. an entry of DeployRule.ItemList) is the server object mo.
      /// </summary>
      public static bool SameObject(object item, ManagedObject mo)
      {
         ManagedObject other = item as ManagedObject;
         return other != null && mo != null && other.Id == mo.Id && other.WsdlTypeName == mo.WsdlTypeName && other.ServerUuid == mo.ServerUuid;
      }
   }

   /// <summary>
   /// Wizard page that chooses the host folder or cluster of the rule among the folders of every
   /// connected server.
   /// </summary>
   public class TocAddVC : TocWzPage
   {
      bool initDone = false;
      DeployRule deployRule = null;
      wizardFolders chosen = null;
      private TreeView _treeFolders;

      public TocAddVC()
      {
         InitializeComponent();
      }

      public TocAddVC(TocWizard myBoss)
         : this()
      {
         mTitle = "Host Folder";
         mSubtitle = "Choose the server and the host folder or cluster of the rule";
         mTocEntry = "Host Folder";
         mWizard = myBoss;
      }

      public TocAddVC(TocWizard myBoss, DeployRule _deployRule)
         : this(myBoss)
      {
         deployRule = _deployRule;
      }

      /// <summary>
      /// Null while nothing that can be chosen is selected. The last choice is kept, because the tree
      /// forgets its selection when the closed wizard loses its window.
      /// </summary>
      public wizardFolders wizardFolder
      {
         get
         {
            if (_treeFolders.SelectedNode != null)
               chosen = _treeFolders.SelectedNode.Tag as wizardFolders;
            return chosen;
         }
      }

      public override void OnActivate()
      {
         if (initDone)
            return;
         initDone = true;
         try
         {
            foreach (VCenter vc in Globals.vCenter.Values)
            {
               TreeNode server = _treeFolders.Nodes.Add(vc.InstanceName);
               server.Tag = new wizardFolders(vc, null, vc.InstanceName);
               AddChildren(server, vc, vc.serviceInstanceContent.RootFolder, false);
               // Without a folder item, an edited rule at least keeps its server.
               if (deployRule != null && vc.deployRules.Contains(deployRule))
                  _treeFolders.SelectedNode = server;
            }
            _treeFolders.ExpandAll();
            if (deployRule != null)
               foreach (object item in deployRule.ItemList)
                  Select(_treeFolders.Nodes, item);
         }
         catch (Exception e)
         {
            Globals.LogException(e);
            Dialogs.ShowException(e);
         }
      }

      /// <summary>
      /// Adds the folders, datacenters and clusters below folder. Only a datacenter's host folder and
      /// what lies in it can be chosen; the datacenter's node stands for its host folder.
      /// </summary>
      void AddChildren(TreeNode parent, VCenter vc, Folder folder, bool hostFolder)
      {
         foreach (ManagedEntity me in folder.GetChildEntity())
         {
            if (me is Datacenter)
               AddChildren(AddNode(parent, vc, ((Datacenter)me).GetHostFolder(), me.Name, true), vc, ((Datacenter)me).GetHostFolder(), true);
            else if (me is ClusterComputeResource)
               AddNode(parent, vc, me, me.Name, hostFolder);
            else if (me is Folder)
               AddChildren(AddNode(parent, vc, me, me.Name, hostFolder), vc, (Folder)me, hostFolder);
         }
      }

      TreeNode AddNode(TreeNode parent, VCenter vc, ManagedEntity me, string text, bool choice)
      {
         TreeNode node = parent.Nodes.Add(text);
         if (choice)
            node.Tag = new wizardFolders(vc, me, parent.FullPath + "/" + text);
         return node;
      }

      void Select(TreeNodeCollection nodes, object item)
      {
         foreach (TreeNode node in nodes)
         {
            wizardFolders wf = node.Tag as wizardFolders;
            if (wf != null && wizardFolders.SameObject(item, wf.folder))
               _treeFolders.SelectedNode = node;
            Select(node.Nodes, item);
         }
      }

      public override PageValidationResult ValidateData()
      {
         if (wizardFolder != null)
            return PageValidationResult.SUCCESS;
         Dialogs.ShowWarning("Choose a server, host folder or cluster", "Invalid Input", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
         return PageValidationResult.FAILED_STAY;
      }

      private void InitializeComponent()
      {
         this._treeFolders = new System.Windows.Forms.TreeView();
         this.SuspendLayout();
         this._treeFolders.Dock = System.Windows.Forms.DockStyle.Fill;
         this._treeFolders.HideSelection = false;
         this._treeFolders.Name = "_treeFolders";
         this._treeFolders.PathSeparator = "/";
         this._treeFolders.TabIndex = 0;
         this.Controls.Add(this._treeFolders);
         this.Font = new System.Drawing.Font("Tahoma", 8.25F);
         this.Name = "TocAddVC";
         this.Size = new System.Drawing.Size(573, 323);
         this.ResumeLayout(false);
      }
   }
}
