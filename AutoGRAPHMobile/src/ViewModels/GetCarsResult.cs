/*
 * Server result that carries the loaded car lists as LoadResultCarsGroup entries.
 */
using AutoGRAPHMobile.Server;
using System.Collections.Generic;

namespace AutoGRAPHMobile.ViewModels
{
    class GetCarsResult : BaseServerResult
    {
        internal List<LoadResultCarsGroup> lLoadResultCarsGroup;
    }
}
