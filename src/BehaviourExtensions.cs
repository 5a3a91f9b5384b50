/*
 * Returns the behaviour's existing T component, adding one to its GameObject when none is found.
 */
using UnityEngine;

public static class BehaviourExtensions
{
	public static T GetOrAddComponent<T>(this MonoBehaviour obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component == null)
		{
			component = obj.gameObject.AddComponent<T>();
		}
		return component;
	}
}
