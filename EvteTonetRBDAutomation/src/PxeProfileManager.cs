using System;
using System.Collections.Generic;
using EvteTo.net.RBDAutomation.Types;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// The PXE profiles of the deploy server: the image profiles it can boot hosts with.
   /// </summary>
   public class PxeProfileManager : RbdBaseManager
   {
      public PxeProfileManager(RbdClient client)
         : base(client) { }

      public RbdApi.ManagedObjectReference PxeProfileManagerRef
      {
         get { return _rbdClient.RbdConnectivityService.ServiceContent.pxeProfileManager; }
      }

      /// <summary>
      /// The PXE profiles with the given names, or all of them when names is null.
      /// </summary>
      public ICollection<PxeProfile> GetProfilesByName(string[] names)
      {
         List<PxeProfile> profiles = new List<PxeProfile>();
         foreach (RbdApi.ManagedObjectReference moref in _rbdClient.RbdConnectivityService.WebService.RetrievePxeProfileList(PxeProfileManagerRef))
         {
            PxeProfile profile = new PxeProfile(_rbdClient, moref);
            if (names == null || Array.IndexOf(names, profile.Name) >= 0)
               profiles.Add(profile);
         }
         return profiles;
      }
   }
}
