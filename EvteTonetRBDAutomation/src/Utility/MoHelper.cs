using System;
using System.Collections.Generic;
using RbdApi = EvteTo.net.ImageBuilder.Rbd;
using EvteTo.net.RBDAutomation.Interop;

namespace EvteTo.net.RBDAutomation.Utility
{
   public class MoHelper
   {
      //verify that both objects are from the same client
      public static bool ClientEquals(VIObjectCore obj1, VIObjectCore obj2)
      {
         // Both Uids go through TokenizeDn, so a null or malformed Uid throws. Two Uids that both
         // lack a "VIServer" key both give null and count as the same client.
         return DistinguishedName.GetRdnValue(obj1.Uid, "VIServer") ==
                DistinguishedName.GetRdnValue(obj2.Uid, "VIServer");
      }

      public static RbdApi.ManagedObjectReference ConvertToViNetMoRef(String id)
      {
         string type, value;
         // type is null when the id has no dash. Both are null when the id is null.
         GetTypeAndValueById(id, out type, out value);
         return new RbdApi.ManagedObjectReference { type = type, Value = value };
      }

      /// <summary>
      /// Parse the uid to find the dash that seperated the type from the value. 
      /// The up to but not including the dash is the type and the value is the 
      /// value. When there is no seperating dash, the type is null and the value 
      /// is the whole uid. If uid is null both type and value are null.
      /// </summary>
      /// <param name="id">Input uid</param>
      /// <param name="type">Type of the managed object.</param>
      /// <param name="value">Id of the managed object.</param>
      public static void GetTypeAndValueById(String id, out String type, out String value)
      {
         if (null != id)
         {
            // Only the first dash splits the id. "VirtualMachine-vm-42" gives type
            // "VirtualMachine" and value "vm-42". A leading dash gives an empty type.
            int dashIndex = id.IndexOf('-');
            if (dashIndex != -1)
            {
               type = id.Substring(0, dashIndex);
               value = id.Substring(dashIndex + 1);
            }
            else
            {
               type = null;
               value = id;
            }
         }
         else
         {
            type = null;
            value = null;
         }
      }

      /// <summary>
      /// Extension wrapper for converting a collection of VIObjectCoreInterops to
      /// the version of the api of the client it is attached. Will return new 
      /// objects if version doesn't match. Works with lists, arrays, and other
      /// collection types that implement IEnumerable.
      /// </summary>
      public static List<T> ConvertToVersion<T>(System.Collections.IEnumerable collection)
         where T : VIObjectCore
      {
         List<T> tempList = null;
         if (null != collection)
         {
            tempList = new List<T>();
            // Each element is cast to VersionedObjectInterop, so other element types throw
            // InvalidCastException. Null elements stay as default(T), so positions still line up.
            // A null collection returns null, not an empty list.
            foreach (VersionedObjectInterop obj in collection)
               tempList.Add(obj == null ? default(T) : obj.ConvertToVersion<T>());
         }
         return tempList;
      }

      /// <summary>
      /// Wrapper around the ConvertToVersion function to allow nulls.
      /// </summary>
      public static T ConvertToVersion<T>(VIObjectCore obj)
         where T : VIObjectCoreInterop
      {
         T newObj = default(T);
         if (null != obj)
            newObj = ((VersionedObjectInterop)obj).ConvertToVersion<T>();
         return newObj;
      }
   }
}
