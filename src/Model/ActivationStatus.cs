/*
 * Lists the outcomes of an activation request, numbered from zero to four.
 */
namespace APP_FENROTIA_SignalR.Model
{
	public enum ActivationStatus
	{
		Approved = 0,
		ApprovedByCCP = 1,
		Rejected = 2,
		Ongoing = 3,
		NoRequest = 4,
	}
}
