/*
 * Wraps a server image profile and gives it an identifier built from its vendor, its name and an
 * MD5 digest of its package Guids.
 */
using System;
using System.Text;

using ImagefactoryApi = EvteTo.net.ImageBuilder.Rbd;
using EvteTo.net.ImageBuilder.Types;
using EvteTo.net.RBDAutomation.Interop;

namespace EvteTo.net.RBDAutomation.Types
{
   [Serializable]
   public class RemoteImageProfile : ImageProfile, VIObjectCore
   {
      private String _uid;

      public RemoteImageProfile(ImagefactoryApi.ImagefactoryPkgImageProfile imgProfile)
         : base(imgProfile)
      {


         string uidString = "";
         // The Guids are joined in VibList order, so the same packages in another order give
         // another digest; an empty list hashes an empty string.
         foreach (SoftwarePackage pkg in VibList)
            uidString += pkg.Guid;



         //here we create our uid from the uids of packages in imgprof
         System.Security.Cryptography.MD5 hasher = System.Security.Cryptography.MD5.Create();
         // ASCII encoding turns any non-ASCII character into '?' before hashing.
         byte[] hashBytes = hasher.ComputeHash(Encoding.ASCII.GetBytes(uidString));
         StringBuilder hash = new StringBuilder();
         for (int i = 0; i < hashBytes.Length; i++)
         {
            // Two lowercase hex digits per byte make the 16-byte digest a 32-character string.
            hash.Append(hashBytes[i].ToString("x2"));
         }

         _uid = "ip-" + Vendor + "-" + Name + "-" + hash.ToString();
      }

      public String Uid
      {
         get { return _uid; }
      }

      public override string ToString()
      {
         return Name;
      }
   }

}
