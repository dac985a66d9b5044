using System;

namespace AutoGRAPHMobile.Classes
{
    // Передача информации о последнем обновлении контента
    public class ContentFileItem
    {
        // Дата последнего обновления тсредств
        public DateTime LastModifiedCar = DateTime.MinValue;
        // Дата последнего обновления статусов
        public DateTime LastModifiedStatuses = DateTime.MinValue;
        // Хэш последнего обновления тсредств
        public string LastShaCar = string.Empty;
        // Хэш последнего обновления статусов
        public string LastShaStatuses = string.Empty;
    }
}
