using System;
using EvteTo.net.RBDAutomation.Exceptions;
using EvteTo.net.RBDAutomation.Interop;
using EvteTo.net.RBDAutomation.Types;
using VirtualInfrastructure;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation.Utility
{
   /// <summary>
   /// Conversions between the objects of the management server, the image profiles and the deploy server's references.
   /// </summary>
   public static class RbdHelper
   {
      /// <summary>
      /// Fails when the object was made on another connection than the client's.
      /// </summary>
      public static void CheckConnection(RbdClient client, VIObjectCore obj)
      {
         if (!DistinguishedName.IsOnConnection(obj.Uid, "VIServer", DistinguishedName.GetRdnValue(client.ConnectionId, "VIServer")))
            throw new DeployAutomationError(String.Format("{0} does not belong to the connection {1}", obj.Uid, client.ConnectionId));
      }

      /// <summary>
      /// A PXE profile becomes its image profile; anything else is the management server's object.
      /// </summary>
      public static object ConvertToVIObject(RbdClient client, RbdApi.ManagedObjectReference moref)
      {
         if (moref.type == "PxeProfile")
            return new PxeProfile(client, moref).ImageProfile;
         return client.VimClient.Service.ManagedObjects[ManagedObject.ToGuid(client.vCenterGuid, moref.type, moref.Value)];
      }

      public static RbdApi.ManagedObjectReference ConvertToRbdMoRef(RbdClient client, ManagedObject managedObject)
      {
         return new RbdApi.ManagedObjectReference { type = managedObject.WsdlTypeName, Value = managedObject.Id };
      }

      /// <summary>
      /// An image profile is referred to by its PXE profile (made when missing); a PXE profile by itself; anything
      /// else must be a management-server object reference.
      /// </summary>
      public static RbdApi.ManagedObjectReference ConvertToRbdMoRef(RbdClient client, VIObjectCore obj)
      {
         if (obj is RemoteImageProfile)
            obj = ConvertToPxeProfile(client, (RemoteImageProfile)obj);
         if (obj is PxeProfile)
            return ((PxeProfile)obj).moref;
         EvteTo.VIClient.Plugins2.ManagedObjectReference mor = (EvteTo.VIClient.Plugins2.ManagedObjectReference)obj;
         return new RbdApi.ManagedObjectReference { type = mor.WsdlTypeName, Value = mor.Id };
      }

      /// <summary>
      /// The PXE profile named after the image profile's uid, created on the deploy server when it has none.
      /// </summary>
      public static PxeProfile ConvertToPxeProfile(RbdClient client, RemoteImageProfile profile)
      {
         foreach (PxeProfile pxeProfile in client.PxeProfileManager.GetProfilesByName(new string[] { profile.Uid }))
            return pxeProfile;
         RbdApi.PxeProfileSpec spec = new RbdApi.PxeProfileSpec { name = profile.Uid, imageProfile = profile.ToWsdlImageProfile() };
         return new PxeProfile(client, client.RbdConnectivityService.WebService.CreatePxeProfile(client.PxeProfileManager.PxeProfileManagerRef, spec));
      }
   }
}
