namespace AutoGRAPHMobile.Server {
	/// <summary>
	/// Numbered by position: Off is 0 and GoogleAuth is 5, so keep the order.
	/// </summary>
	public enum TwoFA {
		Off,	// Если неактивен
		Push,	// Активирован push
		SMS,	// Активирован SMS
		Mail,	// Устаревший
		FIDO,	// Защита устройства
		GoogleAuth // Активирован код генератора
	}
}
