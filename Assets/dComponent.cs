/*
 * UI behaviour base that routes REFRESH and DESTROY notifications to virtual hooks, which do
 * nothing by default. Subclasses override the hooks. RetainCount is public but hidden in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class dComponent : UIBehaviour
{
	public enum Notification
	{
		REFRESH,
		DESTROY
	}

	[HideInInspector]
	public int RetainCount;

	public void Notify(Notification nofity, object source)
	{
		switch (nofity)
		{
			case Notification.REFRESH:
				notifyRefresh(source);
				break;

			case Notification.DESTROY:
				notifyDestroy(source);
				break;
		}
	}

	protected virtual void notifyRefresh(object source)
	{
	}

	protected virtual void notifyDestroy(object source)
	{
	}
}
