/*
 * Clickable object that, on mouse release, calls every registered callback in registration order
 * and passes its own GameObject. The list is created in Awake, so addCallback only works after
 * this object has awoken.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonBehavior : MonoBehaviour
{
	public delegate void buttonPressed(GameObject who);
	public List<buttonPressed> callbacks;

	void Awake()
	{
		callbacks = new List<buttonPressed>();
	}

	void OnMouseOver()
	{
	}
	void OnMouseExit()
	{
	}
	void OnMouseUp()
	{
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks[i](this.gameObject);
		}
	}

	public void addCallback(buttonPressed code)
	{
		callbacks.Add(code);
	}
	public void removeCallback(buttonPressed code)
    {
        callbacks.Remove(code);
    }

}
