/*
 * Loads one level of the vehicle tree on a worker thread and completes a task with a
 * GetCarsResult. The level is either the children of an organization, the children of a group, or
 * search results. Each JSON element becomes a Car or CarGroup row, and all rows of the level share
 * one ManagerCarCellEvent. Elements that fail to convert become error rows instead. listGroups
 * works as a path of groups to reopen: when a child group matches its head by ID and Name, the
 * head is removed and that group is loaded recursively, and its levels are appended after this
 * one.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AutoGRAPHMobile.Server
{
    class LoaderCars
    {
        /// <summary>
        /// listGroups is changed in place through RemoveAt, so the caller's list shrinks as the
        /// path is followed. _groupData.id is read only when query is empty and isCarInOrganization
        /// is false.
        /// </summary>
        internal System.Threading.Tasks.Task<GetCarsResult> GetCars(Boolean isCarInOrganization, Int32 _orgID, CarGroup _groupData, String query, Account _account, AGRequestParam _requestParam, List<VehicleGroupData> listGroups)
        {
            System.Threading.Tasks.TaskCompletionSource<GetCarsResult> tcs = new System.Threading.Tasks.TaskCompletionSource<GetCarsResult>();
            System.Threading.Thread loadCarsThread = new System.Threading.Thread (
                new ThreadStart(async () => 
                {
                    GetCarsResult getCarsResult = new GetCarsResult();
                    try
                    {
                        List<CarBase> listCarBase = new List<CarBase>();
                        HttpClientAndContent httpClientAndConten;
                        // A non-empty query always searches within _orgID, whatever
                        // isCarInOrganization and _groupData hold.
                        if (String.IsNullOrEmpty(query))
                        {
                            httpClientAndConten = isCarInOrganization ? new RequestBuilder().subNodes (_orgID, TypeSubNodes.ORG, _requestParam)
                                : new RequestBuilder().subNodes (_groupData.id, TypeSubNodes.GRP, _requestParam);
                        }
                        else
                        {
                            httpClientAndConten = new RequestBuilder().find(_orgID, query, _requestParam);
                        }
                        // No timeout is passed here, unlike the login request, so the request
                        // builder's default applies.
                        HttpResponseParam httpResponseMessage = await httpClientAndConten.GetHttpResponseMessage();
                        String jsonAnswer = await httpResponseMessage.response.Content.ReadAsStringAsync();
                        // The body must be a JSON array; anything else makes Parse throw, and the
                        // whole level ends as an error.
                        JArray jArray = JArray.Parse(jsonAnswer);
                        ManagerCarCellEvent managerEvent = new ManagerCarCellEvent();
                        List<LoadResultCarsGroup> itemGroupCars = null;
                        // Only the head of the path is matched at this level. For example, with
                        // [A, B], this call looks for A; on a match it removes A, and the
                        // recursive call looks for B inside A.
                        VehicleGroupData loadedGroupData = listGroups != null && listGroups.Count > 0 ? listGroups[0] : null;
                        for (int i = 0; i < jArray.Count; i++)
                        {
                            //  An object of the vehicle
                            if (jArray[i].Value<bool>("IsCar"))
                            {
                                // IsCar is read outside this try, so a failure reading it aborts
                                // the whole level rather than adding one error row.
                                try
                                {
                                    VehicleData vehicleItem = jArray[i].ToObject<VehicleData>();
                                    Car car = new Car(vehicleItem);
                                    //  инициализация элемента списка
                                    car.InitCarBase(_account, managerEvent);
                                    listCarBase.Add(car);
                                }
                                catch (Exception e)
                                {
                                    // The error row keeps one row per JSON element and shows the
                                    // conversion message in place of the vehicle.
                                    Car car = new Car(e.Message);
                                    //  инициализация элемента списка
                                    car.InitCarBase(_account, managerEvent);
                                    listCarBase.Add(car);
                                }
                            }
                            //  An object of the group
                            else
                            {
                                try
                                {
                                    //  Load items subgroup
                                    VehicleGroupData vehicleGroupItem = jArray[i].ToObject<VehicleGroupData>();
                                    CarGroup carGroup = new CarGroup(vehicleGroupItem);
                                    //  инициализация элемента списка
                                    carGroup.InitCarBase(_account, managerEvent);
                                    listCarBase.Add(carGroup);
                                    // A match needs both the ID and the Name to be equal.
                                    if (loadedGroupData != null && vehicleGroupItem.ID == loadedGroupData.ID && vehicleGroupItem.Name == loadedGroupData.Name) 
                                    {
                                        // Clearing the target allows at most one recursive load
                                        // per level, even if several children match.
                                        loadedGroupData = null;
                                        //  Try get cars
                                        listGroups.RemoveAt(0);
                                        // The recursive call starts its own thread and is awaited
                                        // here; -1 and an empty query force the group branch for
                                        // carGroup.
                                        var resLoadResult = await GetCars(false, -1, carGroup, string.Empty, _account, _requestParam, listGroups);
                                        // A failed deeper load is dropped without an error, and
                                        // this level still succeeds with its own rows.
                                        if (!resLoadResult.IsError)
                                        {
                                            itemGroupCars = resLoadResult.lLoadResultCarsGroup;  
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A group that cannot be parsed gets an error row, as a
                                    // vehicle does.
                                    Car car = new Car(e.Message);
                                    car.InitCarBase(_account, managerEvent);
                                    listCarBase.Add(car);
                                }
                            }
                        }
                        // This level comes first, followed by the deeper levels in path order, so
                        // the path [A, B] yields this level, then A's, then B's.
                        getCarsResult.lLoadResultCarsGroup = new List<LoadResultCarsGroup>();
                        getCarsResult.lLoadResultCarsGroup.Add(new LoadResultCarsGroup(listCarBase, _groupData, managerEvent));
                        if (itemGroupCars != null)
                        {
                            getCarsResult.lLoadResultCarsGroup.AddRange(itemGroupCars);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rows already built are discarded; the result carries only the error
                        // message.
                        getCarsResult.InitError(ex.Message);
                    }
                    tcs.SetResult(getCarsResult);
                }));
            loadCarsThread.Start();
            return tcs.Task;
        }
    }
}
