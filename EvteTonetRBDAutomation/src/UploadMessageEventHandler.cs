/*
 * Delegate type for handlers that receive an upload message string.
 */
namespace EvteTo.net.RBDAutomation
{
   public delegate void UploadMessageEventHandler(string message);
}
