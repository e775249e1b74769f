/*
 * Carries the three strings that identify a managed object (id, server UUID and WSDL type name)
 * behind the plugin's ManagedObjectReference interface, and converts between such references and
 * VirtualInfrastructure managed objects. ToManagedObject turns a reference into a lookup key and
 * resolves it in a service's object table, and ToManagedObjectReference copies the same three
 * values back out of a managed object.
 */
using System;

using Vmomi;
using EvteTo.VIClient.Plugins2;

namespace autodeploy
{
   public class ManagedObjectReferenceImpl : ManagedObjectReference
   {
      #region data
      private string mId;
      private string mServerUuid;
      private string mWsdlTypeName;
      #endregion

      public ManagedObjectReferenceImpl(HostSystem host)
      {
          mId          = host.Id;
          mServerUuid  = host.Suid;
          mWsdlTypeName = host.WsdlTypeName;
      }

      /// <summary>
      /// Leaves all three values null; ToManagedObjectReference fills them through the setters.
      /// </summary>
      public ManagedObjectReferenceImpl()
      {
      }

      public string Id { get { return this.mId; } set { mId = value; } }
      public string ServerUuid { get { return this.mServerUuid; } set { mServerUuid = value; } }
      public string WsdlTypeName { get { return this.mWsdlTypeName; } set { mWsdlTypeName = value; } }
      
      public static VirtualInfrastructure.ManagedObject ToManagedObject(ManagedObjectReference mor, VmomiSupport.Service service)
      {
         string moId                               = VirtualInfrastructure.ManagedObject.ToGuid(mor.ServerUuid, mor.WsdlTypeName, mor.Id);
         VirtualInfrastructure.ManagedObject _mObj = null;

         // A failed lookup is logged and yields null instead of an exception, so callers must
         // check the result.
         try {
            _mObj = service.ManagedObjects[moId];
         } catch(Exception e) {
            Globals.LogException(e);
         }

         return _mObj;
      }

      public static ManagedObjectReference ToManagedObjectReference(VirtualInfrastructure.ManagedObject managedEntity)
      {
         ManagedObjectReferenceImpl _mObj = new ManagedObjectReferenceImpl();
         _mObj.Id = managedEntity.Id;
         _mObj.WsdlTypeName = managedEntity.WsdlTypeName;
         _mObj.ServerUuid = managedEntity.ServerUuid;
         return _mObj;
      }
   }
}
