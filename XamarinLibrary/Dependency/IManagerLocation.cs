using System;

namespace XamarinLibrary.Dependency
{
    public interface IManagerLocation
    {
        /// <summary>
        /// Checks that location is switched on. Returns true when it is not and the user has been
        /// asked to switch it on; onEnabled runs once it is. Returns false when location is on,
        /// and the caller goes on by itself.
        /// </summary>
        bool CheckLocationManager(Action onEnabled);
    }
}
