/*
 * Server result that carries an array of last-info items.
 */
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.ViewModels;

namespace AutoGRAPHMobile
{
    class GetLastInfoResult : BaseServerResult
    {
        internal JLastInfoItem[] arrayJLastInfoItem;
    }
}
