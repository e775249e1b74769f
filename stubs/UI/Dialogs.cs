// Stand-in for the desktop client's message dialogs (VpxClientCommon.Util.Dialogs). Every message is kept in
// Dialogs.Shown; a message box opens only when Silent is false (tests and unattended runs set it).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VpxClientCommon.Util
{
   public static class Dialogs
   {
      public static bool Silent;

      /// <summary>Every message shown so far, as "caption: text" (lock the list to read it while other threads run).</summary>
      public static readonly List<string> Shown = new List<string>();

      public static void ShowException(Exception e)
      {
         ShowException(e, "Error");
      }

      public static void ShowException(Exception e, string caption)
      {
         Show(e.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
      }

      public static void ShowWarning(string text, string caption)
      {
         ShowWarning(text, caption, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
      }

      public static void ShowWarning(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
      {
         Show(text, caption, buttons, MessageBoxIcon.Warning, defaultButton);
      }

      static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
      {
         lock (Shown)
            Shown.Add(caption + ": " + text);
         if (!Silent)
            MessageBox.Show(text, caption, buttons, icon, defaultButton);
      }
   }
}
