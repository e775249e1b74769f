/*
 * Exposes message strings by name from the assembly's embedded Strings resources; GetString
 * returns null when a name is not found.
 */
using System.Resources;

namespace EvteTo.net.RBDAutomation.Resources
{
   /// <summary>
   /// Messages of the library, read from Strings.resx.
   /// </summary>
   internal static class Strings
   {
      private static readonly ResourceManager _resourceManager = new ResourceManager("EvteTo.net.RBDAutomation.Resources.Strings", typeof(Strings).Assembly);

      internal static string Sdk_Types_10_DistinguishedName_BadRdn
      {
         get { return _resourceManager.GetString("Sdk_Types_10_DistinguishedName_BadRdn"); }
      }
   }
}
