/*
 * Server result carrying parameter stage results and display options: select visibility, a cell
 * template and an extra button view.
 */
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.ViewModels;
using Xamarin.Forms;

namespace AutoGRAPHMobile
{
    internal class GetDetailsResult : BaseServerResult
    {
        internal ParamStageResult[] paramStageResult = null;

        internal bool IsVisibleSelect = false;
        internal DataTemplate customCell = null;
        internal View externalButtonView;
    }
}
