namespace autodeploy.Properties
{
   /// <summary>
   /// Strongly-typed access to the images in Resources.resx.
   /// </summary>
   internal class Resources
   {
      private static global::System.Resources.ResourceManager resourceMan;

      internal static global::System.Resources.ResourceManager ResourceManager
      {
         get
         {
            if (object.ReferenceEquals(resourceMan, null))
               resourceMan = new global::System.Resources.ResourceManager("autodeploy.Properties.Resources", typeof(Resources).Assembly);
            return resourceMan;
         }
      }

      internal static global::System.Drawing.Bitmap hostPowerOn
      {
         get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("hostPowerOn"); }
      }

      internal static global::System.Drawing.Bitmap selected
      {
         get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("selected"); }
      }
   }
}
