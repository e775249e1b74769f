/*
 * Manager bound to an RbdClient that adds nothing to its base.
 */
namespace EvteTo.net.RBDAutomation
{
   public class WaiterManager : RbdBaseManager
   {
      public WaiterManager(RbdClient client)
         : base(client) { }
   }
}
