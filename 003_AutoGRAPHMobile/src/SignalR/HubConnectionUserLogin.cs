using AutoGRAPHMobile.Classes;
using Microsoft.AspNet.SignalR.Client;
using System;

namespace AutoGRAPHMobile.SignalR
{
    internal class HubConnectionUserLogin
    {
        private int idorg;
        private int userId;
        private string sUserLogin;
        private string sUserName;
        private IHubProxy messagingHub;
        private int utcOffSet;
        private string _hardwareId;

        private int invokeIdOrg = -1;

        public HubConnectionUserLogin(int idorg, int userId, string userLogin, string userName, int utcOffSet, string hardwareId, IHubProxy messagingHub)
        {
            this.idorg = idorg;
            this.userId = userId;
            this.sUserLogin = userLogin;
            this.messagingHub = messagingHub;
            this.utcOffSet = utcOffSet;

            this.sUserName = userName;
            _hardwareId = hardwareId;
        }

        /// <summary>
        /// Matches the organisation of the last login that did not throw, not the one given to the
        /// constructor; -1 means no login has been sent yet.
        /// </summary>
        public bool EqualsId(int _idorg)
        {
            return invokeIdOrg == _idorg;
        }

        public void UserLogin()
        {
            var cult = AgmUtility.GetCurrentCulture(true);
            try
            {
                messagingHub.Invoke("userLogin", this.idorg, this.userId, this.sUserLogin, this.sUserName, cult, this.utcOffSet);
                // Invoke is not awaited, so only a synchronous throw resets the id; an error from
                // the server call itself goes unnoticed.
                invokeIdOrg = this.idorg;
            }
            catch (Exception) { invokeIdOrg = -1; }
        }
    }
}
