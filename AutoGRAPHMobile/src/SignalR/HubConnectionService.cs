/*
 * Holds one process-wide hub connection control and picks its implementation: the ASP.NET Core
 * client when commercialVersion is true, the ASP.NET SignalR client otherwise. UserLogin and
 * Disconnect pass the call to the current control and do nothing when there is none.
 */
namespace AutoGRAPHMobile.SignalR
{
    internal class HubConnectionService
    {
        private static IHubConnectionControl hubConnectionControl;

        public static void SetHubConnectionControl(string domain, int userId, string userLogin, string userName, string hardwareId, bool commercialVersion)
        {
            // A matching domain, user id, login and name keeps the existing control, even if
            // commercialVersion or hardwareId has changed.
            if (hubConnectionControl == null || !hubConnectionControl.Equals(domain, userId, userLogin, userName))
            {
                if (hubConnectionControl != null)
                    hubConnectionControl.Disconnect();

                if(commercialVersion)
                {
                    hubConnectionControl = new HubConnectionControl_2021_1_1(domain, userId, userLogin, userName, hardwareId);
                }
                else
                {
                    hubConnectionControl = new HubConnectionControl(domain, userId, userLogin, userName, hardwareId);
                }
            }
        }

        public static void UserLogin(int idorg)
        {
            if (hubConnectionControl != null)
                hubConnectionControl.UserLogin(idorg);
        }

        public static bool Disconnect()
        {
            if(hubConnectionControl != null)
            {
                hubConnectionControl.Disconnect();
                // The field is cleared, so a later SetHubConnectionControl always builds a new
                // control.
                hubConnectionControl = null;
                return true;
            }
            else
                return false;
        }
    }
}
