/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {

	void Start ()
	{
	}
	
	void Update ()
	{
	
	}
}
