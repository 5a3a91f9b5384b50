/*
 * Shows queued messages one at a time on a single animated banner. The static Display calls queue
 * a message with its type's colours, and immediate ones go to the front. In each LateUpdate, once
 * the animator's current state has finished and no toast is up, the first message is taken off the
 * queue. It then plays the appear animation and schedules HideToast after ToastDisplayDuration
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Toast : MonoBehaviour
{
	public Text MessageObject;
	public Image BgImage;

	#region Enums
	public enum ToastTypes
	{
		Warning,
		Info,
		/// <summary>
		/// End is not a toast type; it counts the types and sets the size of toastTypes.
		/// </summary>
		End
	}

	[System.Serializable]
	public struct ToastTypesInfo
	{
		public string TypeName;
		public Color bgColor;
		public Color textColor;
	}
	#endregion


	#region Static Functions
	public static void DisplayToast(string _message, ToastTypes _type)
	{
		// Calls made before any Toast has been enabled are dropped.
		if (toast)
			toast.SetDisplayToast(_message, _type);
	}
	
	public static void DisplayToastImmediate(string _message, ToastTypes _type)
	{
		if (toast)
			toast.SetDisplayToast(_message, _type, true);
	}
	#endregion

	#region Setup Functions
	void OnEnable()
	{
		toast = this;
		// Marking the toast as shown first makes HideToast run and play the hide animation on
		// enable.
		isToastShown = true;
		HideToast();

		// The background is revealed two seconds later, by method name through Invoke.
		Invoke("EnableToastAferEnable", 2);
	}

	void EnableToastAferEnable()
	{
		toast.BgImage.gameObject.SetActive(true);
	}
	#endregion

	#region Show Hide ToastState
	void ShowToast(string _message, Color _bgColor, Color _textColor)
	{
		if (isToastShown)
		{
			//If by any chance this function gets called when the toast is shown, then neglect the call.
			//This situation is possible when a toast is being shown and a new toast shows up at the exact same frame as the previous toast 
			return;
		}
			
		if (MessageObject != null)
		{
			MessageObject.text = _message;
			MessageObject.color = _textColor;
		}
		
		if (BgImage != null)
		{
			BgImage.color = _bgColor;
		}

		isToastShown = true;

		DebugLogger.LogDebug("Display Toast", this);
		GetComponent<Animator>().Play("ToastAppear");

		Invoke("HideToast", ToastDisplayDuration);
	}

	void HideToast()
	{
		if (!isToastShown)
		{
			//Neglect if already hidden
			return;
		}

		isToastShown = false;
		GetComponent<Animator>().Play("ToastHide");
	}
	#endregion

	#region Update Functions
	public float ToastDisplayDuration = 2;

	struct ToastInfo
	{
		public string message;
		public Color bgColor;
		public Color textColor;
	}

	List<ToastInfo> availableToasts = new List<ToastInfo>();

	void SetDisplayToast(string _message, ToastTypes _type, bool isImmediate = false)
	{
		ToastInfo toastInfo = new ToastInfo();
		toastInfo.message = _message;
		// toastTypes must hold one entry per type, indexed by enum value, or this index goes out
		// of range.
		toastInfo.bgColor = toastTypes[(int)_type].bgColor;
		toastInfo.textColor = toastTypes[(int)_type].textColor;

		// An immediate toast goes to the front of the queue.
		availableToasts.Insert(isImmediate ? 0 : availableToasts.Count, toastInfo);
	}

	void LateUpdate()
	{
		if (isToastReady && !isToastShown && availableToasts.Count > 0)
		{
			ShowToast(availableToasts[0].message, availableToasts[0].bgColor, availableToasts[0].textColor);
			availableToasts.RemoveAt(0);
		}
	}
	#endregion

	#region Editor Functions
	public ToastTypesInfo[] toastTypes;
	[ExecuteInEditMode]
	public void RefreshToastTypes()
	{
		toastTypes = new ToastTypesInfo[(int)ToastTypes.End];

		for (int i = 0; i < toastTypes.Length; i++)
		{
			toastTypes[i] = new ToastTypesInfo();
			toastTypes[i].TypeName = ((ToastTypes)i).ToString();
		}
	}
	#endregion

	#region Properties
	bool isToastReady
	{
		get
		{
			// Ready only when the animator's first layer is not in a transition and its current
			// state has played through once. This makes a new toast wait for the previous hide
			// animation to finish.
			return
				!GetComponent<Animator>().IsInTransition(0) &&
				GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1
				;
		}
	}
	
	bool isToastShown { get; set; }

	static Toast toast { get; set; }
	#endregion
}
