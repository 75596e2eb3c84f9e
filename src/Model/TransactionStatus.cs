/*
 * Transaction states numbered one to three, with French display text in Description attributes.
 */
using System.ComponentModel;

namespace APP_FENROTIA_SignalR.Model
{
	public enum TransactionStatus
	{
		[Description("Approuvée")]
		approuvee = 1, // Approved
		[Description("Suspendue")]
		suspendue = 2, // Suspended
		[Description("Annulée")]
		annulee = 3, // Canceled
	}
}
