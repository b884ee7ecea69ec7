// Stand-in for NGUI's EventDelegate (NGUI 3.x UI library: a callback in a component's event
// list): not its code.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	private EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// <summary>Calls every callback in the list.</summary>
	internal static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.m_callback();
		}
	}
}
