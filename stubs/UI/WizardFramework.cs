// Stand-in for the desktop client's wizard framework (VpxClientCommon.WizardFramework): a dialog that walks a
// list of pages, with a heading, a table of contents on the left and Back / Next (Finish) / Cancel buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VpxClientCommon.WizardFramework
{
   /// <summary>
   /// Answer of TocWzPage.ValidateData: SUCCESS, OK and Allow let the wizard move on, the others keep the page.
   /// </summary>
   public enum PageValidationResult
   {
      SUCCESS,
      OK,
      Allow,
      FAILED_STAY,
      TryAgain,
      Deny
   }

   /// <summary>
   /// The pages of a wizard in their order.
   /// </summary>
   public class TocWzPageList : List<TocWzPage>
   {
      readonly TocWizard wizard;

      public TocWzPageList(TocWizard wizard)
      {
         this.wizard = wizard;
      }

      public void AddPage(TocWzPage page)
      {
         Add(page);
      }

      /// <summary>
      /// Called once after the last AddPage: puts the pages (hidden) into the wizard and their entries into its table of contents.
      /// </summary>
      public void Initialize()
      {
         wizard.LoadPages();
      }
   }

   /// <summary>
   /// A wizard form. Derived forms add their pages in AddPages; the first page shows when the form loads (or on Start).
   /// </summary>
   public abstract class TocWizard : Form
   {
      protected PictureBox picWatermark = new PictureBox();
      protected Panel pnlHeading = new Panel();
      protected Label lblTitle = new Label();
      protected Label lblSubtitle = new Label();
      protected Label mGrayText = new Label();
      protected Panel pnlButtons = new Panel();
      protected Button btnBack = new Button();
      protected Button btnNext = new Button();
      protected Button BtnCancel = new Button();
      protected Panel pnlPage = new Panel();
      protected Panel mPnlWait = new Panel();
      protected TreeView tocTOC = new TreeView();

      protected TocWzPageList mPages;
      /// <summary>The page being left and the page being entered while BeforeActivate runs (mPageLeaving is null for the first page).</summary>
      protected TocWzPage mPageLeaving;
      protected TocWzPage mPageEntering;
      int current = -1;

      protected TocWizard()
      {
         mPages = new TocWzPageList(this);
         SuspendLayout();
         lblTitle.SetBounds(8, 8, 568, 16);
         lblTitle.Font = new Font(Font, FontStyle.Bold);
         lblSubtitle.SetBounds(24, 30, 688, 27);
         mGrayText.SetBounds(610, 8, 90, 16);
         mGrayText.ForeColor = SystemColors.GrayText;
         picWatermark.Dock = DockStyle.Right;
         picWatermark.Width = 64;
         pnlHeading.Height = 72;
         pnlHeading.Dock = DockStyle.Top;
         pnlHeading.BackColor = SystemColors.Window;
         pnlHeading.Controls.AddRange(new Control[] { lblTitle, lblSubtitle, mGrayText, picWatermark });

         btnBack.SetBounds(512, 8, 75, 23);
         btnBack.Text = "< Back";
         btnBack.Click += (s, e) => Back();
         btnNext.SetBounds(593, 8, 75, 23);
         btnNext.Text = "Next >";
         btnNext.Click += (s, e) => Next();
         BtnCancel.SetBounds(679, 8, 75, 23);
         BtnCancel.Text = "Cancel";
         BtnCancel.Click += (s, e) => Cancel();
         mPnlWait.SetBounds(489, 15, 18, 18);
         mPnlWait.BackColor = SystemColors.Highlight;
         mPnlWait.Visible = false;
         pnlButtons.Height = 48;
         pnlButtons.Dock = DockStyle.Bottom;
         pnlButtons.Controls.AddRange(new Control[] { btnBack, btnNext, BtnCancel, mPnlWait });

         tocTOC.Width = 160;
         tocTOC.Dock = DockStyle.Left;
         tocTOC.HideSelection = false;
         tocTOC.ShowRootLines = false;
         // The table of contents only follows the wizard; clicking an entry does not move to it.
         tocTOC.BeforeSelect += (s, e) => e.Cancel = e.Node.Index != current;
         pnlPage.Dock = DockStyle.Fill;

         ClientSize = new Size(768, 491);
         Controls.AddRange(new Control[] { pnlPage, tocTOC, pnlButtons, pnlHeading });
         FormBorderStyle = FormBorderStyle.FixedDialog;
         MaximizeBox = false;
         MinimizeBox = false;
         StartPosition = FormStartPosition.CenterParent;
         ResumeLayout(false);
      }

      /// <summary>Adds the pages with mPages.AddPage and then calls mPages.Initialize.</summary>
      public abstract void AddPages();

      /// <summary>Runs when the last page passed its validation, before the wizard closes.</summary>
      public abstract void DoFinish();

      /// <summary>Hook run before each page is entered, with mPageLeaving and mPageEntering set.</summary>
      protected virtual void BeforeActivate()
      {
      }

      public TocWzPage CurrentPage
      {
         get { return current < 0 ? null : mPages[current]; }
      }

      internal void LoadPages()
      {
         tocTOC.Nodes.Clear();
         foreach (TocWzPage page in mPages)
         {
            page.Visible = false;
            page.Dock = DockStyle.Fill;
            pnlPage.Controls.Add(page);
            tocTOC.Nodes.Add(page.mTocEntry);
         }
      }

      protected override void OnLoad(EventArgs e)
      {
         Start();
         base.OnLoad(e);
      }

      /// <summary>Adds the pages and shows the first one; does nothing once started.</summary>
      public void Start()
      {
         if (current >= 0)
            return;
         AddPages();
         ShowPage(0);
      }

      /// <summary>Validates the page and moves to the next one; on the last page this is Finish. False if the wizard stays.</summary>
      public bool Next()
      {
         if (current == mPages.Count - 1)
            return Finish();
         if (!Passed(CurrentPage.ValidateData()))
            return false;
         ShowPage(current + 1);
         return true;
      }

      /// <summary>Goes to the previous page without validating; the pages keep what was entered.</summary>
      public bool Back()
      {
         if (current <= 0)
            return false;
         ShowPage(current - 1);
         return true;
      }

      /// <summary>On the last page: validates it, runs DoFinish and closes. False if the wizard stays.</summary>
      public bool Finish()
      {
         if (current != mPages.Count - 1 || !Passed(CurrentPage.ValidateData()))
            return false;
         mPnlWait.Visible = true;
         mPnlWait.Update();
         DoFinish();
         mPnlWait.Visible = false;
         if (Visible)
            Close();
         return true;
      }

      public void Cancel()
      {
         DialogResult = DialogResult.Cancel;
         if (Visible)
            Close();
      }

      static bool Passed(PageValidationResult result)
      {
         return result == PageValidationResult.SUCCESS || result == PageValidationResult.OK || result == PageValidationResult.Allow;
      }

      void ShowPage(int index)
      {
         mPageLeaving = CurrentPage;
         mPageEntering = mPages[index];
         BeforeActivate();
         if (mPageLeaving != null)
            mPageLeaving.Visible = false;
         current = index;
         lblTitle.Text = mPageEntering.mTitle;
         lblSubtitle.Text = mPageEntering.mSubtitle;
         mGrayText.Text = String.Format("Step {0} of {1}", index + 1, mPages.Count);
         tocTOC.SelectedNode = tocTOC.Nodes[index];
         btnBack.Enabled = index > 0;
         btnNext.Text = index == mPages.Count - 1 ? "Finish" : "Next >";
         mPageEntering.Visible = true;
         mPageEntering.OnActivate();
      }
   }

   /// <summary>
   /// One page of a TocWizard. mTocEntry is its line in the table of contents, mTitle and mSubtitle its heading.
   /// </summary>
   public class TocWzPage : UserControl
   {
      public string mTocEntry;
      public string mTitle;
      public string mSubtitle;
      public TocWizard mWizard;

      public TocWzPage()
      {
         // A page's designer code sets its own Name; pages without one are named after their class.
         Name = GetType().Name;
      }

      /// <summary>Runs each time the page is shown; by default focuses its first control.</summary>
      public virtual void OnActivate()
      {
         SelectNextControl(null, true, true, true, false);
      }

      /// <summary>Runs when Next or Finish leaves the page; by default runs the controls' Validating handlers.</summary>
      public virtual PageValidationResult ValidateData()
      {
         return ValidateChildren() ? PageValidationResult.SUCCESS : PageValidationResult.FAILED_STAY;
      }
   }

   /// <summary>
   /// A summary page: a header line over an RTF text.
   /// </summary>
   public class TocSummary : TocWzPage
   {
      readonly Label lblHeader = new Label();
      readonly RichTextBox rtbSummary = new RichTextBox();

      public TocSummary()
      {
         lblHeader.Dock = DockStyle.Top;
         lblHeader.Height = 24;
         rtbSummary.Dock = DockStyle.Fill;
         rtbSummary.ReadOnly = true;
         rtbSummary.BackColor = SystemColors.Window;
         rtbSummary.BorderStyle = BorderStyle.None;
         Controls.Add(rtbSummary);
         Controls.Add(lblHeader);
      }

      public TocSummary(TocWizard myBoss)
         : this()
      {
         mWizard = myBoss;
      }

      public string Header
      {
         get { return lblHeader.Text; }
         set { lblHeader.Text = value; }
      }

      /// <summary>The summary as RTF.</summary>
      public string summary
      {
         get { return rtbSummary.Rtf; }
         set { rtbSummary.Rtf = value; }
      }
   }
}
