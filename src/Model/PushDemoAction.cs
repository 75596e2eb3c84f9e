/*
 * Two push demo actions, numbered zero and one by their order.
 */
namespace APP_FENROTIA_SignalR.Model
{
	public enum PushDemoAction
	{
		ActionA,
		ActionB
	}
}
