using AutoGRAPHMobile.Classes;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Threading.Tasks;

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
        /// Matches the organisation of the last login that has not failed, not the one given to the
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
                // Invoke is not awaited; a synchronous throw or a later failure of the server call
                // resets the id so the login is sent again.
                invokeIdOrg = this.idorg;
                messagingHub.Invoke("userLogin", this.idorg, this.userId, this.sUserLogin, this.sUserName, cult, this.utcOffSet)
                    .ContinueWith(res => { invokeIdOrg = -1; App.LoggingService.Error($"userLogin: {res.Exception?.GetBaseException().Message}"); }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception) { invokeIdOrg = -1; }
        }
    }
}
