using System.Threading.Tasks;

namespace APP_FENROTIA_SignalR.Interfaces.Storage
{
	/// <summary>
	/// Service de stockage local pour SIGNALBox avec cryptage sécurisé
	/// </summary>
	public interface IStorageService
	{
		#region Méthodes de base (Preferences) - Non-sensibles

		/// <summary>
		/// Sauvegarder une valeur string dans les préférences
		/// </summary>
		void SavePreference(string key, string value);

		/// <summary>
		/// Sauvegarder une valeur int dans les préférences
		/// </summary>
		void SavePreference(string key, int value);

		/// <summary>
		/// Sauvegarder une valeur bool dans les préférences
		/// </summary>
		void SavePreference(string key, bool value);

		/// <summary>
		/// Sauvegarder une valeur double dans les préférences
		/// </summary>
		void SavePreference(string key, double value);

		/// <summary>
		/// Récupérer une valeur string
		/// </summary>
		string GetPreference(string key, string defaultValue = "");

		/// <summary>
		/// Récupérer une valeur bool
		/// </summary>
		bool GetPreference(string key, bool defaultValue = true);

		/// <summary>
		/// Récupérer une valeur int
		/// </summary>
		int GetPreference(string key, int defaultValue = 0);

		/// <summary>
		/// Récupérer une valeur double
		/// </summary>
		double GetPreference(string key, double defaultValue = 0.0);

		/// <summary>
		/// Supprimer une préférence
		/// </summary>
		void RemovePreference(string key);

		#endregion

		#region Méthodes sécurisées (SecureStorage) - Données sensibles

		/// <summary>
		/// Sauvegarder une valeur sécurisée (cryptée automatiquement)
		/// </summary>
		Task SaveSecureDataAsync(string key, string value);

		/// <summary>
		/// Récupérer une valeur sécurisée (décryptée automatiquement)
		/// </summary>
		Task<string> GetSecureDataAsync(string key);

		/// <summary>
		/// Supprimer une donnée sécurisée
		/// </summary>
		Task RemoveSecureDataAsync(string key);

		#endregion

		#region Méthodes utilitaires pour objets

		/// <summary>
		/// Sauvegarder un objet sérialisé en JSON dans les préférences
		/// </summary>
		void SaveObject<T>(string key, T obj);

		/// <summary>
		/// Récupérer un objet désérialisé depuis JSON
		/// </summary>
		T GetObject<T>(string key);

		/// <summary>
		/// Sauvegarder un objet sérialisé en JSON dans le stockage sécurisé
		/// </summary>
		Task SaveSecureObjectAsync<T>(string key, T obj);

		/// <summary>
		/// Récupérer un objet sécurisé désérialisé depuis JSON
		/// </summary>
		Task<T> GetSecureObjectAsync<T>(string key);

		#endregion
	}
}
