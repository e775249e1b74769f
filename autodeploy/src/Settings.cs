namespace autodeploy
{
   public static class Settings
   {
      /// <summary>
      /// Folder of the per-server files (answer templates, test results); null keeps nothing on disk.
      /// </summary>
      public static string cfgDir;
   }
}
