/*
 * Keeps a path of nested vehicle groups in a list used like a stack. Add pushes a group,
 * Clear(group) pops back to that group, and Clear() empties the list.
 */
using AutoGRAPHMobile.Server;
using System.Collections.Generic;

namespace AutoGRAPHMobile.Classes
{
    // Создание стека групп
    public class StackGroups
    {
        // Создание списка групп
        public StackGroups()
        {
            listGroups = new List<VehicleGroupData>();
        }

        // Список групп
        public List<VehicleGroupData> listGroups { get; set; }

        // Добавить
        internal void Add(VehicleGroupData vehicleGroupData)
        {
            listGroups.Add(vehicleGroupData);
        }

        // Очистить до
        internal void Clear(VehicleGroupData vehicleGroupData)
        {
            // Removes entries from the top until one with the same ID is reached, and that entry
            // stays. With IDs 1,4,7,9, clearing to 4 leaves 1,4; an ID that is not present empties
            // the list.
            for (int i = listGroups.Count - 1; i > -1; i--)
            {
                if (listGroups[i].ID == vehicleGroupData.ID)
                    break;
                listGroups.RemoveAt(i);
            }
        }
        // Очистить
        internal void Clear()
        {
            listGroups.Clear();
        }
    }
}
