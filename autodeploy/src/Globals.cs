using System;
using System.Collections.Generic;
using log4net;
using EvteTo.net.ImageBuilder;

namespace autodeploy
{
   /// <summary>
   /// State shared by the whole plug-in: its log, the connected servers and the image builder.
   /// </summary>
   public static class Globals
   {
      public static ILog log = LogManager.GetLogger(typeof(Globals));

      /// <summary>
      /// Connected management servers keyed by the server GUID.
      /// </summary>
      public static Dictionary<string, VCenter> vCenter = new Dictionary<string, VCenter>();

      public static ImageBuilder imageBuilder;

      public static void LogException(Exception e)
      {
         log.Error(e.Message, e);
      }

      public static void LogDebugException(Exception e)
      {
         log.Debug(e.Message, e);
      }
   }
}
