using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// A host-profile path that asks for per-host answers (e.g. the IP address of a port group), with its parameters by name.
   /// </summary>
   [Serializable]
   public class ProfilePath
   {
      public String policyId;
      public String profilePath;
      public bool mandatory;
      public Dictionary<string, ProfileParameter> parameters = new Dictionary<string, ProfileParameter>();

      public ProfilePath(String _policyId, String _profilePath, bool _mandatory, params ProfileParameter[] _parameters)
      {
         policyId = _policyId;
         profilePath = _profilePath;
         mandatory = _mandatory;
         foreach (ProfileParameter parameter in _parameters)
            parameters[parameter.name] = parameter;
      }

      /// <summary>
      /// The port group that the path names in brackets, e.g. "Management Network" in
      /// network.hostPortGroup["Management Network"].ipConfig; the whole path when it names none.
      /// </summary>
      public String getHostPortGroup()
      {
         Match match = Regex.Match(profilePath, "\\[\"?([^\"\\]]*)\"?\\]");
         return match.Success ? match.Groups[1].Value : profilePath;
      }

      public String getKey()
      {
         return policyId + "@" + profilePath;
      }

      /// <summary>
      /// An optional path is always valid; a mandatory one needs a value for each of its parameters.
      /// </summary>
      public bool isValid()
      {
         if (!mandatory)
            return true;
         foreach (ProfileParameter parameter in parameters.Values)
         {
            try
            {
               if (String.IsNullOrEmpty(parameter.value.getNext(0)))
                  return false;
            }
            catch (Exception)
            {
               return false;
            }
         }
         return parameters.Count > 0;
      }
   }
}
