using System;

namespace AutoGRAPHMobile.Classes
{
	// Класс с переданными параметрами после успешного входа в систему
	public class LastLoginInfo
	{
		// Токен доступа
		public string token = null;
		// Домен
		public string domen = null;
		// Имя учетной записи
		public string login = null;
		// Пароль
		public string password = null;

		// Создание нулевого значения
		public LastLoginInfo()
		{
			// Empty strings rather than null, so IsValid reports false for a fresh object without
			// null checks elsewhere.
			domen = string.Empty;
			login = string.Empty;
			password = string.Empty;
			token = string.Empty;
		}

		// Создание заполненного значения
		internal LastLoginInfo(string domen, string login, string password, string token)
		{
			this.token = token;
			this.domen = domen;
			this.login = login;
			this.password = password;
		}

		// Проверка валидности значения
		public bool IsValid()
		{
			// Valid only when both domain and token are non-empty; login and password are not
			// checked.
			return !(string.IsNullOrEmpty(domen) || string.IsNullOrEmpty(token));
		}

		// Проверка равенства объектов
		public override bool Equals(object obj)
		{
			var other = obj as LastLoginInfo;
			// Domain and login compare case-insensitively, password exactly; any null field on
			// either side makes the objects unequal.
			return other != null && other.domen != null && domen != null && other.domen.ToLower() == domen.ToLower() && other.login != null && login != null && other.login.ToLower() == login.ToLower() && other.password != null && password != null && other.password == password;
		}

	}
}
