using System;
using System.Diagnostics.CodeAnalysis;
using EvteTo.net.RBDAutomation.Interop;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation
{
   public abstract class RbdObjectCore : VIObjectCoreInterop, VIObjectCore, VersionedObjectInterop
   {
      protected readonly RbdClient _rbdClient;

      /// <summary>
      /// Create a new RbdObjectCore object.
      /// </summary>
      public RbdObjectCore(RbdClient rbdClient)
      {
         if (rbdClient == null)
            throw new ArgumentNullException("rbdClient");

         _rbdClient = rbdClient;
      }

      /// <summary>
      /// Return the client.
      /// </summary>
      VIAutomation VIObjectCoreInterop.Client
      {
         // The interop client is the RbdClient's VimClient, not the RbdClient itself.
         get { return _rbdClient.VimClient; }
      }

      /// <summary>
      /// Return the shortcut reference to the appropriate Web Service.
      /// </summary>
      protected RbdApi.RbdService RuleService
      {
         get { return _rbdClient.RbdConnectivityService.WebService; }
      }

      /// <summary>
      /// Get the uid.
      /// </summary>
      public String Uid
      {
         get { return _uid; }
         set { _uid = value; }
      }

      /// <summary>
      /// Convert the object to the specified API version.
      /// </summary>
      public T ConvertToVersion<T>()
      {
         // This is a plain cast and returns this same object. It throws InvalidCastException when
         // the object is not a T. IsConvertableTo tells in advance whether the cast works.
         return (T)(object)this;
      }

      /// <summary>
      /// Check if the object can be converted to the specified API version.
      /// </summary>
      public bool IsConvertableTo(Type toType)
      {
         // A null toType throws NullReferenceException.
         return toType.IsInstanceOfType(this);
      }

      public RbdClient rbdClient
      {
         get { return _rbdClient; }
      }


      /// <summary>
      /// Uid stays null until it is set.
      /// </summary>
      protected String _uid = null;
   }
}
