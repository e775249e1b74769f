using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;

namespace autodeploy
{
   /// <summary>
   /// A row of small text boxes joined by a separator, one box per octet of an address.
   /// </summary>
   public abstract class SegmentEdit : UserControl
   {
      protected readonly TextBox[] boxes;
      readonly Label[] seps;
      readonly bool hex;
      readonly string separators;
      bool updating;

      /// <param name="separators">Keys that jump to the next box; the first one is shown between the boxes.</param>
      protected SegmentEdit(int count, int digits, bool hexDigits, string separators)
      {
         hex = hexDigits;
         this.separators = separators;
         boxes = new TextBox[count];
         seps = new Label[count - 1];
         BackColor = SystemColors.Window;
         for (int i = 0; i < count; i++)
         {
            boxes[i] = new TextBox { BorderStyle = BorderStyle.None, MaxLength = digits, TextAlign = HorizontalAlignment.Center };
            boxes[i].KeyPress += Box_KeyPress;
            boxes[i].TextChanged += Box_TextChanged;
            Controls.Add(boxes[i]);
            if (i == count - 1)
               break;
            seps[i] = new Label { Text = separators.Substring(0, 1), AutoSize = false, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(seps[i]);
         }
      }

      /// <summary>
      /// Runs after the user or a setter changed the boxes (once per setter call).
      /// </summary>
      protected abstract void OnSegmentsChanged();

      protected void SetSegments(string[] parts)
      {
         updating = true;
         for (int i = 0; i < boxes.Length; i++)
            boxes[i].Text = i < parts.Length ? parts[i].Trim() : String.Empty;
         updating = false;
         OnSegmentsChanged();
      }

      /// <summary>
      /// The boxes follow the edit's size (OnResize) instead of being scaled with the form.
      /// </summary>
      protected override bool ScaleChildren
      {
         get { return false; }
      }

      protected override void OnResize(EventArgs e)
      {
         base.OnResize(e);
         int n = boxes.Length, sepWidth = 6, width = (ClientSize.Width - (n - 1) * sepWidth) / n;
         for (int i = 0; i < n; i++)
         {
            int x = i * (width + sepWidth);
            boxes[i].SetBounds(x, (ClientSize.Height - boxes[i].Height) / 2, width, boxes[i].Height);
            if (i < n - 1)
               seps[i].SetBounds(x + width, 0, sepWidth, ClientSize.Height);
         }
      }

      void Box_KeyPress(object sender, KeyPressEventArgs e)
      {
         int i = Array.IndexOf(boxes, sender);
         if (separators.IndexOf(e.KeyChar) >= 0)
         {
            e.Handled = true;
            // A box just entered has all its text selected: the separator typed after a full box stays there.
            if (boxes[i].TextLength > boxes[i].SelectionLength && i < boxes.Length - 1)
               FocusBox(i + 1);
         }
         else if (!Char.IsControl(e.KeyChar) && !(hex ? Uri.IsHexDigit(e.KeyChar) : Char.IsDigit(e.KeyChar)))
            e.Handled = true;
      }

      void Box_TextChanged(object sender, EventArgs e)
      {
         if (updating)
            return;
         TextBox b = (TextBox)sender;
         int i = Array.IndexOf(boxes, b);
         // A full box moves the caret on to the next one.
         if (b.Focused && b.TextLength == b.MaxLength && b.SelectionStart == b.MaxLength && i < boxes.Length - 1)
            FocusBox(i + 1);
         OnSegmentsChanged();
      }

      void FocusBox(int i)
      {
         boxes[i].Focus();
         boxes[i].SelectAll();
      }
   }

   /// <summary>
   /// Edits an IPv4 address, or a netmask when Mask is set.
   /// </summary>
   public class IPAddressEdit : SegmentEdit
   {
      public event EventHandler IpChanged;

      /// <summary>
      /// The field holds a netmask: ipAddressValidate also asks for contiguous ones.
      /// </summary>
      public bool Mask { get; set; }

      /// <summary>
      /// Text colour of the octets that make the address invalid.
      /// </summary>
      public Color ErrorColor { get; set; } = Color.Red;

      public IPAddressEdit()
         : base(4, 3, false, ".")
      {
         Size = new Size(140, 24);
      }

      /// <summary>
      /// The address, or null while it is not well formed.
      /// </summary>
      public IPAddress ipAddress
      {
         get
         {
            uint? v = Value;
            return v == null ? null : ToAddress(v.Value);
         }
         set { AddressString = value == null ? String.Empty : value.ToString(); }
      }

      /// <summary>
      /// "a.b.c.d"; a well-formed address comes back in its normal form, anything else as typed.
      /// </summary>
      public string AddressString
      {
         get
         {
            uint? v = Value;
            return v == null ? String.Join(".", Array.ConvertAll(boxes, b => b.Text)) : ToAddress(v.Value).ToString();
         }
         set { SetSegments((value ?? String.Empty).Split('.')); }
      }

      public bool ipAddressValidate()
      {
         uint? v = Value;
         if (v == null)
            return false;
         uint hostBits = ~v.Value;
         return !Mask || (hostBits & (hostBits + 1)) == 0;
      }

      /// <summary>
      /// True when the address is not 0.0.0.0 (empty octets count as 0).
      /// </summary>
      public bool noZero()
      {
         foreach (TextBox b in boxes)
            if (b.Text.Trim('0').Length > 0)
               return true;
         return false;
      }

      /// <summary>
      /// The last address of a range of quantity addresses starting at this one, or "....." when this
      /// address or the mask is not well formed or the range leaves the mask's subnet.
      /// </summary>
      public string getIpMaxRange(int quantity, IPAddress mask)
      {
         uint? start = Value;
         if (start == null || mask == null)
            return ".....";
         ulong last = start.Value + (ulong)Math.Max(quantity - 1, 0);
         byte[] m = mask.GetAddressBytes();
         uint net = (uint)(m[0] << 24 | m[1] << 16 | m[2] << 8 | m[3]);
         if (last > UInt32.MaxValue || ((uint)last & net) != (start.Value & net))
            return ".....";
         return ToAddress((uint)last).ToString();
      }

      protected override void OnSegmentsChanged()
      {
         bool complete = Value != null, valid = ipAddressValidate();
         for (int i = 0; i < boxes.Length; i++)
            boxes[i].ForeColor = (complete ? valid : Octet(i) >= 0 || boxes[i].TextLength == 0) ? ForeColor : ErrorColor;
         if (IpChanged != null)
            IpChanged(this, EventArgs.Empty);
      }

      int Octet(int i)
      {
         int v;
         return Int32.TryParse(boxes[i].Text, NumberStyles.None, CultureInfo.InvariantCulture, out v) && v <= 255 ? v : -1;
      }

      uint? Value
      {
         get
         {
            uint v = 0;
            for (int i = 0; i < boxes.Length; i++)
            {
               int o = Octet(i);
               if (o < 0)
                  return null;
               v = v << 8 | (uint)o;
            }
            return v;
         }
      }

      static IPAddress ToAddress(uint v)
      {
         return new IPAddress(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
      }
   }
}
