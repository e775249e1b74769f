/*
 * Wraps a PXE profile reference of the deploy server. The uid comes from the connection id and the
 * reference value. The spec is fetched from the server on first use and cached, and the name and
 * image profile are read from it.
 */
using System;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// A PXE profile of the deploy server: an image profile that hosts can boot from.
   /// </summary>
   public class PxeProfile : RbdObjectCore
   {
      internal readonly RbdApi.ManagedObjectReference moref;
      private RbdApi.PxeProfileSpec _spec;

      internal PxeProfile(RbdClient client, RbdApi.ManagedObjectReference profile)
         : base(client)
      {
         _uid = DistinguishedName.AppendRdn(client.ConnectionId, "PxeProfile", profile.Value);
         moref = profile;
      }

      private RbdApi.PxeProfileSpec Spec
      {
         get
         {
            lock (this)
            {
               if (_spec == null)
                  _spec = RuleService.RetrievePxeProfileSpec(moref);
               return _spec;
            }
         }
      }

      public String Name
      {
         get { return Spec.name; }
      }

      public RemoteImageProfile ImageProfile
      {
         // Each read wraps the cached spec's profile in a new RemoteImageProfile, or returns null
         // when the PXE profile has none.
         get { return Spec.imageProfile == null ? null : new RemoteImageProfile(Spec.imageProfile); }
      }
   }
}
