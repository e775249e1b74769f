using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace autodeploy
{
   /// <summary>
   /// Edits a MAC address "xx:xx:xx:xx:xx:xx".
   /// </summary>
   public class matb : SegmentEdit
   {
      bool virtualMac;

      public event EventHandler MacChanged;

      public matb()
         : base(6, 2, true, ":-")
      {
         Size = new Size(171, 24);
      }

      /// <summary>
      /// Lower-case, two digits per octet (an empty octet reads 00); the setter also takes '-' as separator.
      /// </summary>
      public string Mac
      {
         get { return String.Join(":", Array.ConvertAll(boxes, b => b.Text.PadLeft(2, '0').ToLowerInvariant())); }
         set { SetSegments((value ?? String.Empty).Split(':', '-')); }
      }

      /// <summary>
      /// True: the first three octets (the vendor prefix) are fixed; only the device part is edited and
      /// a range never carries into the prefix.
      /// </summary>
      public bool VirtualMac
      {
         get { return virtualMac; }
         set
         {
            virtualMac = value;
            for (int i = 0; i < 3; i++)
               boxes[i].ReadOnly = value;
         }
      }

      /// <summary>
      /// The last MAC of a range of quantity MACs starting at this one, or "....." when this MAC is not
      /// well formed or the range runs out of addresses.
      /// </summary>
      public string getMacMaxRange(int quantity)
      {
         ulong v = 0, o;
         foreach (TextBox b in boxes)
         {
            if (!UInt64.TryParse(b.Text.PadLeft(1, '0'), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out o) || o > 255)
               return ".....";
            v = v << 8 | o;
         }
         ulong limit = virtualMac ? 0xFFFFFFUL : 0xFFFFFFFFFFFFUL, last = (v & limit) + (ulong)Math.Max(quantity - 1, 0);
         if (last > limit)
            return ".....";
         last |= v & ~limit;
         string[] octets = new string[6];
         for (int i = 0; i < 6; i++)
            octets[i] = ((last >> (40 - 8 * i)) & 0xFF).ToString("x2");
         return String.Join(":", octets);
      }

      protected override void OnSegmentsChanged()
      {
         if (MacChanged != null)
            MacChanged(this, EventArgs.Empty);
      }
   }
}
