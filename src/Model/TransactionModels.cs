/*
 * Defines the transaction as the history lists it, the card data that starts a new transaction,
 * and the transaction that creation returns.
 */
namespace APP_FENROTIA_SignalR.Model
{
	/// <summary>A card transaction as the transaction history lists it.</summary>
	public class Transaction
	{
		public int Id { get; set; }
		public string N_Autorisation { get; set; }
		public string Petrolier { get; set; }
		public string Raison_Social_Station { get; set; }
		public string Ville_Transaction { get; set; }
		/// <summary>
		/// TransactionRepository orders the history by this value, latest first.
		/// </summary>
		public DateTime Date_Transaction { get; set; }
		/// <summary>
		/// Decimal keeps the amount exact, with no binary rounding of cents.
		/// </summary>
		public decimal Montant_Transaction { get; set; }
		public TransactionStatus Statut_Transaction { get; set; }
		public bool HasOpenReclamation { get; set; }
	}

	public class CardModel
	{
		public string CardNumber { get; set; }
		public string Immatriculation { get; set; }
		public decimal Montant { get; set; }
	}

	public class TransactionModel
	{
		public int Id { get; set; }
		public string CardNumber { get; set; }
		public string Immatriculation { get; set; }
		public decimal Montant { get; set; }
		public string N_Autorisation { get; set; }
		public DateTime Date_Transaction { get; set; }
	}
}
