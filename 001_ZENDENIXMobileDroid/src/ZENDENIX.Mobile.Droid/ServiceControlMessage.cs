/*
 * Restart request aimed at one service type, matched on Service.
 */
namespace ZENDENIX.Mobile.Droid
{
    public class ServiceControlMessage
    {
        public bool Restart { get; set; }
        public ServiceType Service { get; set; }
    }
}
