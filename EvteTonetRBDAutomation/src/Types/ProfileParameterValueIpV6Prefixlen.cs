/*
 * Holds an IPv6 prefix length as a plain int. getNext and getRange ignore their argument and both
 * return that number as text, and the parameterless constructor leaves it at zero.
 */
using System;

namespace EvteTo.net.RBDAutomation.Types
{
   [Serializable]
   public class ProfileParameterValueIpV6Prefixlen : ProfileParameterValue
   {
      public const String key = "prefixlen";

      public String getNext(int index)
      {
         // For a prefixlen of 64 this returns "64", whatever index is passed.
         return (this.prefixlen).ToString();
      }

      public String getRange(int max)
      {
         return (this.prefixlen).ToString();
      }


      /// <summary>Constructor of ProfileParameterValueIpV6Prefixlen object.</summary>
      public ProfileParameterValueIpV6Prefixlen(int _prefixlen)
      {

         set(_prefixlen);
      }


      /// <summary>Constructor of ProfileParameterValueIpV6Prefixlen object.</summary>
      public ProfileParameterValueIpV6Prefixlen(Decimal _prefixlen)
      {

         set(Convert.ToInt32(_prefixlen));
      }


      /// <summary>Constructor of ProfileParameterValue object.</summary>
      public ProfileParameterValueIpV6Prefixlen()
      {
         this.prefixlen = 0;
      }


      /// <summary>Set value.</summary>
      public void set(int _prefixlen)
      {

         this.prefixlen = _prefixlen;

      }



      public int prefixlen;

   }

}
