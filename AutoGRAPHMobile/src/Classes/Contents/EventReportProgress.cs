/*
 * Callback signatures for reporting download byte progress and zip percentage.
 */
namespace AutoGRAPHMobile.Classes.Contents
{
    internal delegate void ReportPercent(DownloadBytesProgress downloadBytesProgress);

    internal delegate void ReportPercentZip(int percent);
}
