/*
 * Base for components attached at runtime; Decorate activates the hierarchy first, so the
 * component's Awake runs during AddComponent rather than on later activation.
 */
using UnityEngine;

public abstract class DecorateBehaviour : MonoBehaviour
{
	protected virtual void Awake()
	{

	}

	protected virtual void OnDestroy()
	{

	}

	public static T Decorate<T> (GameObject gb) where T : DecorateBehaviour 
	{
		if (!gb.activeInHierarchy)
		{
			LocalUtils.Utils.SetActiveHierarchy(gb, true);
		}
		T com = gb.AddComponent<T>();
		return com;
	}
}
