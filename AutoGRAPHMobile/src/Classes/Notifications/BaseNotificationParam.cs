namespace AutoGRAPHMobile.Classes.Notifications
{
    // Базовый клас содержит базовую проверку
    public class BaseNotificationParam
    {
        // Проверка, что полученная строка содержит только цыфры
        protected bool CheckOnlyDigit (string message)
        {
            // Null or empty input counts as not digits-only.
            if (!string.IsNullOrEmpty(message))
            { 
                for (int i = 0; i < message.Length; i++)
                    if (!char.IsDigit(message[i]))
                        return false;

                return true;
            }

            return false;
        }
    }
}
