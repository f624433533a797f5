using System;

// callback.ExcuteCB(...): runs a callback that may be null (as LogicHelper.ExcuteCB does for an Action).
public static class CallbackExtension
{
	public static void ExcuteCB(this Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}

	public static void ExcuteCB<T>(this Action<T> callback, T arg)
	{
		if (callback != null)
		{
			callback(arg);
		}
	}
}
