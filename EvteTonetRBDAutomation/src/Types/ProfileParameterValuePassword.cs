/*
 * Holds a password string as a profile parameter value. getNext and getRange ignore their argument
 * and return the stored text as it is, and the parameterless constructor starts it as an empty
 * string.
 */
using System;
using EvteTo.net.RBDAutomation;

namespace EvteTo.net.RBDAutomation.Types
{
   [Serializable]
   public class ProfileParameterValuePassword : ProfileParameterValue
   {
      public String getNext(int index)
      {
         return password;
      }

      public String getRange(int max)
      {
         return password;
      }


      /// <summary>Constructor of ProfileParameterValue object.</summary>
      public ProfileParameterValuePassword(String _password)
      {

         set(_password);
      }


      /// <summary>Constructor of ProfileParameterValue object.</summary>
      public ProfileParameterValuePassword()
      {
         password = String.Empty;
      }


      /// <summary>Set value.</summary>
      public void set(string _password)
      {

         password = _password;

      }



      public String password;

   }

}
