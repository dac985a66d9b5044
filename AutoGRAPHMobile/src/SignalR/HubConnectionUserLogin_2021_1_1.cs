/*
 * Holds the parameters of one organisation login and sends them over an ASP.NET Core SignalR
 * connection through the hub method UserLoginMobile. _invokeIdOrg records the organisation of the
 * last send that has not failed. EqualsId compares against that field rather than the
 * constructor's id, so the owning control can tell whether a login for an organisation was already
 * sent.
 */
using AutoGRAPHMobile.Classes;
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AutoGRAPHMobile.SignalR
{
    internal class HubConnectionUserLogin_2021_1_1
    {
        private int _idorg;
        private int _userId;
        private string _userLogin;
        private string _userName;
        private int _utcOffSet;
        private string _hardwareId;
        private HubConnection _connection;

        private int _invokeIdOrg = -1;

        public HubConnectionUserLogin_2021_1_1(int idorg, int userId, string userLogin, string userName, int utcOffSet, string hardwareId, HubConnection connection)
        {
            _idorg = idorg;
            _userId = userId;
            _userLogin = userLogin;
            _userName = userName;
            _utcOffSet = utcOffSet;
            _hardwareId = hardwareId;
            _connection = connection;
        }

        /// <summary>
        /// Before the first UserLogin call this is false even for the constructor's own id, because
        /// the field is still -1.
        /// </summary>
        public bool EqualsId(int idorg)
        {
            return _invokeIdOrg == idorg;
        }

        public void UserLogin()
        {
            // The culture is read at every send, so a culture change reaches the server on the
            // next reconnect.
            var cult = AgmUtility.GetCurrentCulture(true);
            try
            {
                // InvokeAsync is not awaited; a later failure clears _invokeIdOrg so the login is
                // sent again. The hardware id is sent here but not by the older login class.
                _invokeIdOrg = _idorg;
                _connection.InvokeAsync("UserLoginMobile", _idorg, _userId, _userLogin, _userName, cult, _utcOffSet, _hardwareId)
                    .ContinueWith(res => { _invokeIdOrg = -1; App.LoggingService.Error($"UserLoginMobile: {res.Exception?.GetBaseException().Message}"); }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch { _invokeIdOrg = -1; }
        }
    }
}
