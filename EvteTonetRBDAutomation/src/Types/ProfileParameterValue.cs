using System;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// The value of a host-profile parameter, for the host at an index of a range of hosts.
   /// </summary>
   public interface ProfileParameterValue
   {
      String getNext(int index);
      String getRange(int max);
   }

   [Serializable]
   public class ProfileParameterValueIpMask : ProfileParameterValue
   {
      public String mask;

      public ProfileParameterValueIpMask(String _mask)
      {
         mask = _mask;
      }

      public String getNext(int index)
      {
         return mask;
      }

      public String getRange(int max)
      {
         return mask;
      }
   }

   [Serializable]
   public class ProfileParameterValueMacRange : ProfileParameterValue
   {
      public String startingMacAddress;

      public ProfileParameterValueMacRange(String _startingMacAddress)
      {
         startingMacAddress = _startingMacAddress;
      }

      /// <summary>
      /// The address index places after the starting one, e.g. 02:00:00:00:00:FF + 1 = 02:00:00:00:01:00.
      /// </summary>
      public String getNext(int index)
      {
         ulong mac = (Convert.ToUInt64(startingMacAddress.Replace(":", ""), 16) + (ulong)index) & 0xFFFFFFFFFFFFUL;
         String hex = mac.ToString("X12");
         String[] bytes = new String[6];
         for (int i = 0; i < 6; i++)
            bytes[i] = hex.Substring(2 * i, 2);
         return String.Join(":", bytes);
      }

      public String getRange(int max)
      {
         return String.Format("From:{0} To:{1}", startingMacAddress, getNext(max));
      }
   }
}
