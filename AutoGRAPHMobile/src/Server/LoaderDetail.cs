/*
 * Builds detail data for the vehicle screens on background workers, each returning a task that
 * completes with a result object. ChangeCumulativeCell re-creates existing stage results with a
 * different cumulative-cell setting. GetLastInfo assembles the last-info list, placing the
 * server's rows between fixed vehicle rows and address rows. GetDetails fetches stage data through
 * a BaseDetail request and turns it into one or more ParamStageResult sections. In GetLastInfo and
 * GetDetails, request and parse failures are recorded on the result with InitError.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Server
{
    class LoaderDetail
    {
        /// <summary>
        /// Each element is rebuilt with the copying constructor and initialised again with the new
        /// flag, in a new array of the same length. A null input gives a null result, and an empty
        /// array gives an empty one.
        /// </summary>
        internal Task<ParamStageResult[]> ChangeCumulativeCell(ParamStageResult[] paramStageResults, OnClickToMapStages onClickToMap, ImageSource iamgeItemDefault, bool isCumulativeCell)
        {
            System.Threading.Tasks.TaskCompletionSource<ParamStageResult[]> tcsParamStageResults = new System.Threading.Tasks.TaskCompletionSource<ParamStageResult[]>();
            // Unlike the other methods, this work runs on the thread pool through Task.Run rather
            // than on a dedicated thread.
            System.Threading.Tasks.Task.Run(() =>
            {
                ParamStageResult[] item = null;
                if (paramStageResults != null)
                {
                    item = new ParamStageResult[paramStageResults.Length];
                    for (int i = 0; i < paramStageResults.Length; i++)
                    {
                        ParamStageResult paramStageResult = new ParamStageResult(paramStageResults[i]);
                        paramStageResult.Init(onClickToMap, iamgeItemDefault, isCumulativeCell);
                        item[i] = paramStageResult;
                    }
                }
                tcsParamStageResults.SetResult(item);
            });
            return tcsParamStageResults.Task;
        }

        /// <summary>
        /// The result always starts with two fixed rows and ends with three, even when the request
        /// fails, because the tail is added after the catch. Example: one grouped element with two
        /// children plus one plain element gives 2 + 3 + 1 + 3 = 9 rows.
        /// </summary>
        internal Task<GetLastInfoResult> GetLastInfo(Car _car, AGRequestParam _requestParam)
        {
            System.Threading.Tasks.TaskCompletionSource<GetLastInfoResult> tcsLastInfoItem = new System.Threading.Tasks.TaskCompletionSource<GetLastInfoResult>();
            System.Threading.Thread genericThread = new System.Threading.Thread(
                new ThreadStart(async () =>
                {
                    GetLastInfoResult lastInfoResult = new GetLastInfoResult();
                    List<JLastInfoItem> qListJLastInfoItem = new List<JLastInfoItem>();
                    // The first fixed row is a header captioned with the vehicle string; the
                    // second, built by the other Init overload, shows the car icon with its
                    // RGBAWMatrix colouring.
                    JLastInfoItem jLastInfoItemOnline = new JLastInfoItem(null);
                    jLastInfoItemOnline.Init(true, Resources.AGResources.StringVehicle, String.Empty, String.Empty,
                            StatusesDefinedType.Condition, String.Empty);
                    qListJLastInfoItem.Add(jLastInfoItemOnline);
                    JLastInfoItem jLastInfoItemImageCar = new JLastInfoItem(null);
                    jLastInfoItemImageCar.Init(_car.imageCarIcon, _car.RGBAWMatrix);
                    qListJLastInfoItem.Add(jLastInfoItemImageCar);
                    try
                    {
                        var httpResponseMessage = await new RequestBuilder().getLastInfo(_car.id, _requestParam).GetHttpResponseMessage();
                        String jsonAnswer = await httpResponseMessage.response.Content.ReadAsStringAsync();
                        // The body must be a JSON array; a parse failure keeps only the fixed rows
                        // and records the error.
                        Newtonsoft.Json.Linq.JArray jArray = Newtonsoft.Json.Linq.JArray.Parse(jsonAnswer);

                        bool isFirstItemWithItems = false;

                        for (Int32 i = 0; i < jArray.Count; ++i)
                        {
                            LastOnlineItem lastOnlineItem = jArray[i].ToObject<LastOnlineItem>();
                            // An element with Items becomes a header row (Init(true)) followed by
                            // one non-header row per child; an element without Items becomes a
                            // single non-header row.
                            if (lastOnlineItem.Items != null)
                            {
                                isFirstItemWithItems = true;
                                JLastInfoItem jLastInfoItemHeader = new JLastInfoItem(lastOnlineItem);
                                jLastInfoItemHeader.Init(true);
                                qListJLastInfoItem.Add(jLastInfoItemHeader);
                                for (Int32 j = 0; j < lastOnlineItem.Items.Length; ++j)
                                {
                                    JLastInfoItem jLastInfoItemChild = new JLastInfoItem(lastOnlineItem.Items[j]);
                                    jLastInfoItemChild.Init(false);
                                    qListJLastInfoItem.Add(jLastInfoItemChild);
                                }
                            }
                            else
                            {
                                if (isFirstItemWithItems)
                                {
                                    isFirstItemWithItems = false;
                                }
                                JLastInfoItem jlii = new JLastInfoItem(lastOnlineItem);
                                jlii.Init(false);
                                qListJLastInfoItem.Add(jlii);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rows added before the failure are kept; for example, if the third
                        // element fails to convert, the rows of the first two remain in the list.
                        lastInfoResult.InitError(ex.Message);
                    }
                    // последний адрес
                    JLastInfoItem jLastInfoItemLastAddress = new JLastInfoItem(null);
                    // The address rows take their text from the car object already in memory, not
                    // from this response.
                    jLastInfoItemLastAddress.Init(true, Resources.AGResources.StringLastAddress, String.Empty, String.Empty,
                            StatusesDefinedType.Condition, String.Empty);
                    qListJLastInfoItem.Add(jLastInfoItemLastAddress);
                    //  адрес
                    JLastInfoItem jLastInfoItemAddress = new JLastInfoItem(null);
                    jLastInfoItemAddress.Init(false, String.Empty, _car.addressLabelText, String.Empty,
                            StatusesDefinedType.Condition, String.Empty);
                    qListJLastInfoItem.Add(jLastInfoItemAddress);
                    //  последняя координата
                    JLastInfoItem jLastInfoItemDtAddress = new JLastInfoItem(null);
                    jLastInfoItemDtAddress.Init(false, String.Empty, _car.DTDiff, String.Empty,
                            StatusesDefinedType.Condition, String.Empty);
                    qListJLastInfoItem.Add(jLastInfoItemDtAddress);
                    //  Init array
                    lastInfoResult.arrayJLastInfoItem = qListJLastInfoItem.ToArray();
                    tcsLastInfoItem.SetResult(lastInfoResult);
                }));
            genericThread.Start();
            return tcsLastInfoItem.Task;
        }

        /// <summary>
        /// The request comes from baseDetail.RequestParameter for the given id and time range; a
        /// response with no items yields a result with neither sections nor an error.
        /// </summary>
        internal Task<GetDetailsResult> GetDetails(BaseDetail baseDetail, OnClickToMapStages onClickToMap, Int64 iD, DateTime startTime, DateTime endTime, Boolean isCumulativeCell)
        {
            System.Threading.Tasks.TaskCompletionSource<GetDetailsResult> tcs = new System.Threading.Tasks.TaskCompletionSource<GetDetailsResult>();
            System.Threading.Thread checkupdownTriplistThread = new System.Threading.Thread(
                new ThreadStart(async () =>
                {
                    GetDetailsResult getTripDetailsResult = new GetDetailsResult();
                    try
                    {
                        var httpResponseMessage = await baseDetail.RequestParameter(iD, startTime, endTime).GetHttpResponseMessage();
                        String jsonAnswer = await httpResponseMessage.response.Content.ReadAsStringAsync();
                        StageResultData stageResultData;
                        try
                        {
                            // DateTimeZoneHandling.Local converts every parsed date, including the
                            // PNT.DT values, to local time.
                            stageResultData = JsonConvert.DeserializeObject<StageResultData>(jsonAnswer, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                        }
                        catch (Exception ex)
                        {
                            // A null parse result skips the section building, leaving only the
                            // error that names the invalid response and the web's last message.
                            stageResultData = null;
                            getTripDetailsResult.InitError(Resources.AGResources.StringInvalidResponse + Environment.NewLine +
                                ex.Message + Environment.NewLine + RequestBuilder.GetLastErrorWeb(httpResponseMessage.response));
                        }
                        if (stageResultData != null)
                        {
                            if (stageResultData.Items != null && stageResultData.Items.Length > 0)
                            {
                                // The custom cell and external button are copied only when there
                                // are items to show.
                                getTripDetailsResult.customCell = baseDetail.customCell;
                                getTripDetailsResult.externalButtonView = baseDetail.externalButtonView;
                                // The first item's Names decides the shape of the whole result. If
                                // it has names, every item becomes its own section with its
                                // caption, names and fuel data, and selection is made visible; for
                                // example, three items give three sections. Otherwise the whole
                                // response is a single section.
                                if (stageResultData.Items[0].Names != null && stageResultData.Items[0].Names.Length > 0)
                                {
                                    ParamStageResult[] sr = new ParamStageResult[stageResultData.Items.Length];
                                    for (int i = 0; i < sr.Length; i++)
                                    {
                                        MobileStageResultItem item = stageResultData.Items[i];
                                        sr[i] = new ParamStageResult(item.Items, item.Caption, item.Name, item.Names, item.OptionalNames, item.FirstLevel, item.LastLevel, item.FuelUps, item.FuelDowns);
                                        sr[i].Init(onClickToMap, baseDetail.iamgeItemDefault, isCumulativeCell);
                                    }
                                    getTripDetailsResult.paramStageResult = sr;
                                    getTripDetailsResult.IsVisibleSelect = true;
                                }
                                else
                                {
                                    // The single section uses the top-level Name as both caption
                                    // and name and carries no fuel levels or fuel-up and fuel-down
                                    // data.
                                    ParamStageResult sr = new ParamStageResult(stageResultData.Items, stageResultData.Name, stageResultData.Name, stageResultData.Names, stageResultData.OptionalNames, null, null, null, null);
                                    sr.Init(onClickToMap, baseDetail.iamgeItemDefault, isCumulativeCell);
                                    getTripDetailsResult.paramStageResult = new ParamStageResult[] { sr };
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A request or read failure, or any failure while building sections,
                        // leaves only the message on the result.
                        getTripDetailsResult.InitError(ex.Message);
                    }
                    tcs.SetResult(getTripDetailsResult);
                }));
            checkupdownTriplistThread.Start();
            return tcs.Task;
        }

    }
}
