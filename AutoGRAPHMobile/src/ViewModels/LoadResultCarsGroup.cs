/*
 * Groups one loaded batch of car list entries with the group they belong to and the event hub that
 * routes their cell actions.
 */
using System.Collections.Generic;

namespace AutoGRAPHMobile.ViewModels
{
    class LoadResultCarsGroup
    {
        internal List<CarBase> listCarBase;
        internal CarGroup loadedGroup;
        internal ManagerCarCellEvent managerEvent;

        internal LoadResultCarsGroup(List<CarBase> listCarBase, CarGroup loadedGroup, ManagerCarCellEvent managerEvent)
        {
            this.listCarBase = listCarBase;
            this.loadedGroup = loadedGroup;
            this.managerEvent = managerEvent;
        }

        public override string ToString()
        {
            // A null loadedGroup gives the fixed label "ORG" instead of a group name.
            if (loadedGroup == null)
            {
                return "ORG";
            }
            else
            {
                return loadedGroup.name;
            }
        }
    }
}
