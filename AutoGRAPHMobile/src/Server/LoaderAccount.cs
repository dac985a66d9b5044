/*
 * Logs a user in on a separate thread and returns a task that completes with a LoginServerResult
 * holding one of three outcomes: an account, a pending second-factor challenge, or an error. The
 * worker records network and UTC-offset details and sends the login request with a 60-second
 * timeout. It parses the JSON answer into MobileLoginResult, then branches on the 2FA type, the ok
 * flag and the server version. On success it downloads the vehicle and status icon archives,
 * reading and then updating per-host cache markers kept in paramContentFile. Failures after the
 * result object is created become error text on the result rather than faulting the task.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading;
using Xamarin.Forms;
using XamarinLibrary.Dependency;

namespace AutoGRAPHMobile.Server
{
    class LoaderAccount
    {
        /// <summary>
        /// The task is completed by the worker through SetResult, so callers await it and check
        /// IsError, account and Type2FA. iProgress is bound into every download's progress
        /// callback, so a null value turns the success path into an error.
        /// </summary>
        internal System.Threading.Tasks.Task<LoginServerResult> GetAccount(String strLogin, String strPassword, String strDomain, String t2FA, String uCode, String devId, ParamContentFile paramContentFile, IProgress<DownloadBytesProgress> iProgress)
        {
            System.Threading.Tasks.TaskCompletionSource<LoginServerResult> tcs = new System.Threading.Tasks.TaskCompletionSource<LoginServerResult>();
            // The async lambda runs on this thread only until its first await and may continue
            // elsewhere afterwards, so the caller learns of completion only through the
            // TaskCompletionSource, not from the thread ending.
            System.Threading.Thread loginServerThread = new System.Threading.Thread(
               new ThreadStart(async () =>
               {
                   //  Create server result
                   LoginServerResult loginServerResult = new LoginServerResult();
                   try
                   {
                       var requestBuilder = new RequestBuilder();
                       var networkParameters = DependencyService.Get<INetworkParameters>();
                       // These connection details are stored before the request, so they are on
                       // the result whatever the login outcome.
                       loginServerResult.carrierOptions = networkParameters.GetCarrierOptions();
                       loginServerResult.internetСonnectionOption = AgmUtility.GetInternetСonnectionOption();
                       // The offset is computed once, then both stored on the result and sent with
                       // the login, so the two always agree.
                       var offsetUtcMin = AgmUtility.GetOffsetUtcMin();
                       loginServerResult.OffsetUtcMin = offsetUtcMin;
                       // login request
                       var httpResponseParam = await requestBuilder.login(strDomain, strLogin, strPassword, offsetUtcMin, -1, t2FA, uCode, devId).GetHttpResponseMessage(TimeSpan.FromSeconds(60));
                       // A body that is not valid JSON for MobileLoginResult makes the
                       // deserialization below throw, and that is caught separately.
                       String jsonAnswer = await httpResponseParam.response.Content.ReadAsStringAsync();
                       MobileLoginResult account;
                       try
                       {
                           //  Parse json
                           account = JsonConvert.DeserializeObject<MobileLoginResult>(jsonAnswer);
                       }
                       catch (Exception ex)
                       {
                           // Null marks a failed parse; the error already recorded here keeps the
                           // later "account null" message from replacing it.
                           account = null;
                           //  Просмотр последнего сообщения от web
                           loginServerResult.InitError(ex.Message + Environment.NewLine + RequestBuilder.GetLastErrorWeb(httpResponseParam.response));
                       }
                       if (account != null)
                       {
                           // проверка 2FA
                           if (account.Type2FA == TwoFA.Off)
                           {
                               //  Get information about the partner
                               PartnerInfo partnerInfo = await requestBuilder.GetPartnerInfo(strDomain);
                               // Partner info is requested before ok is checked, so it is fetched
                               // even for a rejected login and then not used.
                               if (account.ok == true)
                               {
                                   //  Check version
                                   if (new Version(account.versionString) > new Version(2016, 2, 25, 0))
                                   {
                                       // Reached only when the server version is strictly newer
                                       // than 2016.2.25.0: "2016.3.1.0" passes, an equal version
                                       // takes the old-web branch, and an empty versionString
                                       // makes Version throw into the outer catch. From here on
                                       // the domain reported with the response replaces the one
                                       // passed in, for the account, the cache key and the
                                       // downloads.
                                       strDomain = httpResponseParam.domain;
                                       DependencyService.Get<AutoGRAPHMobile.Dependency.IBasePlatformAgm>().RemoveOldRepository();
                                       var acc = new ViewModels.Account(account, partnerInfo, strDomain, strLogin, strPassword);

                                       // Cache entries are keyed by host name; a host with no
                                       // entry starts from a new ContentFileItem with its default
                                       // markers.
                                       var keyDomain = StorageContentManager.GetHostName(strDomain);
                                       ContentFileItem contentFileItem = paramContentFile.hashMapContentFileItem.ContainsKey(keyDomain) ?
                                           paramContentFile.hashMapContentFileItem[keyDomain] : new ContentFileItem();
                                       //  Загрузка картинок машин
                                       ResultDownloadContent localItem = await StorageContentManager.LoadFiles(strDomain, "/Content/icons-cars.zip", new ReportPercent(iProgress.Report), contentFileItem.LastModifiedCar, contentFileItem.LastShaCar);
                                       // The markers sent to LoadFiles are overwritten with what
                                       // it returns, so the next login on this host sends the
                                       // latest lastModified and sha for this archive.
                                       contentFileItem.LastModifiedCar = localItem.lastModified;
                                       contentFileItem.LastShaCar = localItem.sha;
                                       await StorageContentManager.LoadImageSource(localItem, new ReportPercent(iProgress.Report), TypeZipLoadFiles.CAR_ZIP);
                                       loginServerResult.resultDownloadContentCars = localItem;
                                       //  Загрузка картинок статусов
                                       localItem = await StorageContentManager.LoadFiles(strDomain, "/Content/icons-statuses.zip", new ReportPercent(iProgress.Report), contentFileItem.LastModifiedStatuses, contentFileItem.LastShaStatuses);
                                       contentFileItem.LastModifiedStatuses = localItem.lastModified;
                                       contentFileItem.LastShaStatuses = localItem.sha;
                                       await StorageContentManager.LoadImageSource(localItem, new ReportPercent(iProgress.Report), TypeZipLoadFiles.STATUS_ICONS_ZIP);
                                       loginServerResult.resultDownloadContentStatuses = localItem;
                                       // The item is stored only after both downloads and image
                                       // loads have finished; if any of them throws, this step is
                                       // skipped.
                                       if (paramContentFile.hashMapContentFileItem.ContainsKey(keyDomain))
                                       {
                                           paramContentFile.hashMapContentFileItem[keyDomain] = contentFileItem;
                                       }
                                       else
                                       {
                                           paramContentFile.hashMapContentFileItem.Add(keyDomain, contentFileItem);
                                       }
                                       // The account is set last, so a non-null account on the
                                       // result means the icon downloads completed.
                                       loginServerResult.account = acc;
                                   }
                                   else
                                   {
                                       // IsOldWeb lets the caller tell an outdated server apart
                                       // from other errors carrying the same error path.
                                       loginServerResult.IsOldWeb = true;
                                       loginServerResult.InitError(Resources.AGResources.StringOldWebServer);
                                   }
                               }
                               else
                               {
                                   // A rejected login reports the server's own msg text.
                                   loginServerResult.InitError(account.msg);
                               }
                           }
                           else
                           {
                               // необходимо ввести пароль 2FA
                               loginServerResult.Token2FA = account.Token2FA;
                               // In this branch neither account nor error is set; the result
                               // carries only the token and type needed for the second step.
                               loginServerResult.Type2FA = account.Type2FA;
                           }
                       }
                       else
                       {
                           // Only when the parse step recorded nothing, for example a body of JSON
                           // null, which deserializes to null without throwing.
                           if (loginServerResult.IsError == false)
                               loginServerResult.InitError("account null");
                       }
                   }
                   catch (Exception ex)
                   {
                       loginServerResult.InitError(ex.Message);
                   }
                   // Every path through the try and catch reaches this single SetResult, so the
                   // task completes exactly once.
                   tcs.SetResult(loginServerResult);
               }));
            loginServerThread.Start();
            return tcs.Task;
        }
    }
}
