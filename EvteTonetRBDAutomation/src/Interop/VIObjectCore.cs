using System;

namespace EvteTo.net.RBDAutomation.Interop
{
   /// <summary>
   /// An object known to the library by a uid (a distinguished name below its connection).
   /// </summary>
   public interface VIObjectCore
   {
      String Uid { get; }
   }

   public interface VIObjectCoreInterop
   {
      VIAutomation Client { get; }
   }

   public interface VersionedObjectInterop
   {
      T ConvertToVersion<T>();
   }
}
