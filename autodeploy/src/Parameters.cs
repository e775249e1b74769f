using EvteTo.net.RBDAutomation.Types;

namespace autodeploy
{
   /// <summary>
   /// A wizard page that edits one parameter path of a host profile's answer template.
   /// </summary>
   public interface Parameters
   {
      /// <summary>
      /// Number of addresses the parameter covers (the size of the range the page shows).
      /// </summary>
      int quantity { get; set; }

      bool isValid();

      string getKey();

      ProfilePath getProfilePath();
   }
}
