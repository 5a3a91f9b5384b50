using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The Android back key: calls the quit confirmation handler when one is set, else quits.
/// </summary>
public class AndroidBackKeyHandler : MonoBehaviour
{
	UnityAction quitConfirmationHandler;

	public static AndroidBackKeyHandler Instance { get; private set; }

	void OnEnable()
	{
		Instance = this;
	}

	public void SetQuitConfirmationHandler(UnityAction handler)
	{
		quitConfirmationHandler = handler;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (quitConfirmationHandler != null)
			{
				quitConfirmationHandler();
			}
			else
			{
				Application.Quit();
			}
		}
	}
}
