/*
 * Deploy automation error; wrapping an exception reuses its message and keeps it as
 * InnerException.
 */
using System;

namespace EvteTo.net.RBDAutomation.Exceptions
{
   [Serializable]
   public class DeployAutomationError : Exception
   {
      public DeployAutomationError(string message)
         : base(message) { }

      public DeployAutomationError(Exception inner)
         : base(inner.Message, inner) { }
   }
}
