// Stand-in for NGUI's EventDelegate: a list entry holding a void() callback, with oneShot removal.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;
	bool oneShot;

	EventDelegate(Callback callback, bool oneShot)
	{
		this.callback = callback;
		this.oneShot = oneShot;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>
	/// Appends the callback unless the list already holds the same one; that entry is returned instead.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		foreach (EventDelegate d in list)
			if (d.callback == callback)
				return d;
		EventDelegate added = new EventDelegate(callback, oneShot);
		list.Add(added);
		return added;
	}

	/// <summary>
	/// Runs the entries present now, in order. Entries added meanwhile wait for the next run, entries
	/// removed meanwhile are skipped, and oneShot entries leave the list before they run.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			if (!list.Contains(d))
				continue;
			if (d.oneShot)
				list.Remove(d);
			if (d.callback != null)
				d.callback();
		}
	}
}
