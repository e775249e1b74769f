/*
 * Moves managed-object references between this library and the client plugin layer, and holds
 * values for host profile parameters. ManagedObjectReferenceImpl stores the three parts of a
 * reference: id, server UUID and WSDL type name. ToManagedObject turns those parts into a key
 * through ManagedObject.ToGuid and fetches the object from the service's ManagedObjects table. The
 * two ToManagedObjectReference methods copy the same three parts back out of a managed object.
 * ProfileParameter pairs a name with a ProfileParameterValue, and the IPv4 range value can compute
 * later addresses from its start address.
 */
using System;

using EvteTo.net.RBDAutomation;
using EvteTo.VIClient.Plugins2;
using VirtualInfrastructure;
using VmomiSupport;
using Exceptions = EvteTo.net.RBDAutomation.Exceptions;
using ManagedObject = VirtualInfrastructure.ManagedObject;
using ManagedObjectReference = EvteTo.VIClient.Plugins2.ManagedObjectReference;


namespace EvteTo.net.RBDAutomation.Types
{
   /// <summary>
   /// A class that implements ManagedObjectReference to conform to
   /// the wsdl standard.
   /// </summary>
   public class ManagedObjectReferenceImpl : RbdObjectCore, ManagedObjectReference
   {
      private String mId;
      private String mServerUuid;
      private String mWsdlTypeName;

      /// <summary>
      /// Create a new ManagedObjectReferenceImpl object.
      /// </summary>
      public ManagedObjectReferenceImpl(RbdClient rbdClient)
         : base(rbdClient) { }

      public String Id
      {
         get { return mId; }
         set { mId = value; }
      }

      public String ServerUuid
      {
         get { return mServerUuid; }
         set { mServerUuid = value; }
      }

      public String WsdlTypeName
      {
         get { return mWsdlTypeName; }
         set { mWsdlTypeName = value; }
      }

      public static ManagedObject ToManagedObject(ManagedObjectReference mor, Service service)
      {
         String objGuid = ManagedObject.ToGuid(mor.ServerUuid, mor.WsdlTypeName, mor.Id);

         ManagedObject managedEntity = null;
         // Any exception from the lookup is rethrown wrapped in DeployAutomationError, so callers
         // catch one error type.
         try
         {
            managedEntity = service.ManagedObjects[objGuid];
         }
         catch (Exception e)
         {
            throw new Exceptions.DeployAutomationError(e);
         }
         return managedEntity;
      }

      /// <summary>
      /// The static form serves callers that have no instance at hand; the instance form below
      /// makes the same copy but reuses this object's client.
      /// </summary>
      public static ManagedObjectReference ToManagedObjectReference(RbdClient _rbdClient, ManagedObject managedEntity)
      {
         return new ManagedObjectReferenceImpl(_rbdClient)
                   {
                      Id = managedEntity.Id,
                      WsdlTypeName = managedEntity.WsdlTypeName,
                      ServerUuid = managedEntity.ServerUuid,
                   };
      }

      public ManagedObjectReference ToManagedObjectReference(ManagedObject managedEntity)
      {
         return new ManagedObjectReferenceImpl(_rbdClient)
                   {
                      Id = managedEntity.Id,
                      WsdlTypeName = managedEntity.WsdlTypeName,
                      ServerUuid = managedEntity.ServerUuid,
                   };
      }
   }

   /// <summary>
   /// Deploy-Automation's Process Parameter Wrapper. This is
   /// the equivalent of rbdProcessParameter.
   /// </summary>
   [Serializable]
   public class ProfileParameter
   {
      /// <summary>
      /// Create a new ProfileParameter object.
      /// </summary>
      public ProfileParameter(string _name, ProfileParameterValue _value)
      {
         name = _name;
         value = _value;
      }

      public string name { get; protected set; }
      /// <summary>
      /// Container storing the arbitrary variable type.
      /// </summary>
      public ProfileParameterValue value;

      /// <summary>
      /// Returns the runtime type of the held value, e.g. ProfileParameterValueIpRange; value must
      /// be set, since calling GetType through a null field throws.
      /// </summary>
      public System.Type GetTypeValue()
      {
         return value.GetType();
      }
   }

   [Serializable]
   public class ProfileParameterValueIpV6Range : ProfileParameterValue
   {
      public const String key = "address";

      /// <summary>
      /// The argument is ignored: this call, and getRange with any max, returns the start address
      /// unchanged.
      /// </summary>
      public String getNext(int index)
      {
         return startingAddress;
      }

      public String getRange(int max)
      {
         return startingAddress;
      }


      /// <summary>
      /// Create a new ProfileParameterValueIpV6Range object.
      /// </summary>
      public ProfileParameterValueIpV6Range(String _startingAddress)
      {
         set(_startingAddress);
      }

      /// <summary>
      /// Create a new ProfileParameterValueIpV6Range object.
      /// </summary>
      public ProfileParameterValueIpV6Range()
      {
         startingAddress = String.Empty;
      }


      /// <summary> Set value.</summary>
      public void set(string _startingAddress)
      {

         startingAddress = _startingAddress;

      }

      public string startingAddress;

   }

   [Serializable]
   public class ProfileParameterValueIpRange : ProfileParameterValue
   {
      public const String key = "address";

      public String getNext(int index)
      {
         //  split into a 4 int array
         int[] numbers = new int[4];
         // Each dot-separated part becomes one octet in order. More than four parts run past the
         // four-slot array. Fewer parts leave the missing octets at zero, so "10.0" is read as
         // 10.0.0.0.
         string[] strs = startingAddress.Split('.');
         int i = 0;
         foreach (string str in strs)
         {
            // An empty start address, as left by the parameterless constructor, splits into one
            // empty part and makes this conversion throw a FormatException.
            numbers[i] = Convert.ToInt32(str);
            i++;
         }


         // The index is added to the whole address, so it carries past the last octet (10.0.0.250 + 10 = 10.0.1.4).
         uint next = (uint)((numbers[0] << 24) | (numbers[1] << 16) | (numbers[2] << 8) | numbers[3]) + (uint)index;
         // Shifting and masking with 255 split the sum back into four octets, most significant
         // first.
         string address = "" + (next >> 24) + "." + ((next >> 16) & 255) + "."
              + ((next >> 8) & 255) + "." + (next & 255);
         return address;
      }

      public String getRange(int max)
      {
         return String.Format("From:{0} To:{1}", startingAddress, getNext(max));
      }


      /// <summary>
      /// Create a new ProfileParameterValueIpRange object.
      /// </summary>
      public ProfileParameterValueIpRange(String _startingAddress)
      {
         set(_startingAddress);
      }

      /// <summary>
      /// Create a new ProfileParameterValueIpRange object.
      /// </summary>
      public ProfileParameterValueIpRange()
      {
         startingAddress = String.Empty;
      }


      /// <summary> Set value.</summary>
      public void set(string _startingAddress)
      {

         startingAddress = _startingAddress;

      }


      public string startingAddress;

   }

}
