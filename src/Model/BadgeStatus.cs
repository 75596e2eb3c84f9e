/*
 * Badge states numbered from one, so a default zero matches no member.
 */
namespace APP_FENROTIA_SignalR.Model
{
	public enum BadgeStatus
	{
		InProgress = 1,
		Closed = 2
	}
}
