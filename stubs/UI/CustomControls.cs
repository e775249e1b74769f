// Stand-in for the desktop client's custom controls (EvteTo.CustomControls): views, their ids and the tab
// buttons that lead to them.
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvteTo.CustomControls
{
   /// <summary>
   /// Names a view; two ids with the same name are equal.
   /// </summary>
   public sealed class ViewID
   {
      public readonly string Name;

      public ViewID(string name)
      {
         Name = name;
      }

      public override bool Equals(object obj)
      {
         ViewID other = obj as ViewID;
         return other != null && other.Name == Name;
      }

      public override int GetHashCode()
      {
         return Name == null ? 0 : Name.GetHashCode();
      }

      public static bool operator ==(ViewID a, ViewID b)
      {
         return Equals(a, b);
      }

      public static bool operator !=(ViewID a, ViewID b)
      {
         return !Equals(a, b);
      }

      public override string ToString()
      {
         return Name;
      }
   }

   /// <summary>
   /// Base of the views that the client shows in its tabs.
   /// </summary>
   public class ViewEx : UserControl
   {
   }

   /// <summary>
   /// One entry of a tab button's ViewIDs.
   /// </summary>
   public class TabViewID
   {
      public ViewID ViewID;

      public TabViewID(ViewID viewId)
      {
         ViewID = viewId;
      }
   }

   /// <summary>
   /// A tab button: its ID and the ids of the views it shows.
   /// </summary>
   public class TabButton : Button
   {
      public string ID;
      public readonly List<TabViewID> ViewIDs = new List<TabViewID>();

      public TabButton(string id, params ViewID[] viewIds)
      {
         ID = id;
         Text = id;
         foreach (ViewID viewId in viewIds)
            ViewIDs.Add(new TabViewID(viewId));
      }
   }

   /// <summary>
   /// A tab: its button and its view. Clicking the button brings the view to the front.
   /// </summary>
   public class TabData
   {
      public readonly TabButton Button;
      public readonly ViewEx View;

      public TabData(TabButton button, ViewEx view)
      {
         Button = button;
         View = view;
         button.Click += (s, e) =>
         {
            view.Visible = true;
            view.BringToFront();
         };
      }
   }
}
