/*
 * Reclamation states numbered one to five, each with readable display text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace APP_FENROTIA_SignalR.Model
{
	public enum ReclamationStatus
	{
		[Description("Open")]
		Open = 1,
		[Description("In Progress")]
		InProgress = 2,
		[Description("Wait For Response")]
		WaitForResponse = 3,
		[Description("Closed")]
		Closed = 4,
		[Description("Reminder")]
		Reminder = 5,
	}
}
