using System;
using System.Collections.Generic;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// The answers kept for one host: the paths of its host profile that need per-host values.
   /// </summary>
   [Serializable]
   public class HostProfileAnswerTemplate
   {
      public List<ProfilePath> profilePaths;

      public HostProfileAnswerTemplate(IEnumerable<ProfilePath> _profilePaths)
      {
         profilePaths = new List<ProfilePath>(_profilePaths);
      }
   }
}
