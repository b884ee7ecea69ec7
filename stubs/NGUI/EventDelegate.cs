// Stand-in for NGUI's EventDelegate (NGUI 3.x UI library: a callback in a component's event
// list, added by code or set in a scene as a target component and the name of its method): not
// its code.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	/// <summary>The component whose method a scene's delegate calls.</summary>
	public MonoBehaviour target;
	/// <summary>The name of the target's method (no parameters).</summary>
	public string methodName;

	/// <summary>A delegate as a scene holds it: target and methodName set afterwards.</summary>
	private EventDelegate()
	{
	}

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
			if (del.m_callback != null)
			{
				del.m_callback();
			}
			else if (del.target != null)
			{
				del.target.GetType().GetMethod(del.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(del.target, null);
			}
		}
	}
}
