/*
 * Collects what the deploy client needs from one management-server connection. All of it is read
 * once in the constructor from the server info and the extension, and never changes after that.
 */
using System;
using EvteTo.VIClient.Plugins2;
using Vmomi;
using VmomiSupport;

namespace EvteTo.net.RBDAutomation
{
   /// <summary>
   /// The desktop client's connection to one management server, as the deploy client uses it.
   /// </summary>
   public class VIAutomation
   {
      public readonly VIApp ConnectivityService;
      public readonly Service Service;
      public readonly ServiceInstanceContent serviceInstanceContent;
      public readonly Extension srvExtension;
      public readonly String userName;
      public readonly String vCenterGuid;
      public readonly String ConnectionId;
      public readonly String key;

      public VIAutomation(VIApp app, Service service, ServiceInstanceContent content, ServerInfo server, Extension extension)
      {
         ConnectivityService = app;
         Service = service;
         serviceInstanceContent = content;
         srvExtension = extension;
         userName = server.UserSession.UserName;
         vCenterGuid = server.ServiceInstance.ServerUuid;
         // The connection id is a distinguished name below the root, with a VIServer part of
         // user@host. For example, user admin with a service URL whose host is vc01 gives
         // admin@vc01. RbdHelper.CheckConnection compares each object's uid against this value.
         ConnectionId = DistinguishedName.AppendRdn(DistinguishedName.RootDn, "VIServer", userName + "@" + new Uri(server.ServiceUrl).Host);
         key = server.UserSession.SessionCookie;
      }
   }
}
