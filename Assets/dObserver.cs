// dMonitor 구독자
public interface dObserver
{
	/// <summary>
	/// Runs once for each dMonitor.Notify of a key this observer subscribed to.
	/// </summary>
	void OnAlert();
}
