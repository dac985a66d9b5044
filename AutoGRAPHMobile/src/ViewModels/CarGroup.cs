/*
 * Wraps a VehicleGroupData as a car list entry, showing its id, name and object count.
 */
using AutoGRAPHMobile.Server;

namespace AutoGRAPHMobile.ViewModels
{
    public class CarGroup : CarBase
    {
        public VehicleGroupData vehicleGroupData;
        /// <summary>
        /// The name is taken at construction, so a later change to vehicleGroupData.Name does not
        /// appear in name or ToString. id and countCars, by contrast, are read live.
        /// </summary>
        private string _name;

        public CarGroup(VehicleGroupData vehicleGroupData)
        {
            this.vehicleGroupData = vehicleGroupData;
            _name = vehicleGroupData.Name;
        }

        public long id { get { return vehicleGroupData.ID; } }
        public string name { get { return this._name; } }
        public string countCars { get { return vehicleGroupData.TotalObjects.ToString(); } }

        public override string ToString()
        {
            return _name;
        }
    }
}
