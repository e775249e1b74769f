using System;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// Something that stands for a deploy rule of a client.
   /// </summary>
   public interface DeployRuleWrapper
   {
      DeployRule Resolve(RbdClient client);
   }

   public interface NamedObject
   {
      String Name { get; }
   }

   public enum DeployRuleCheckStatus
   {
      Compliant,
      NonCompliant
   }
}
