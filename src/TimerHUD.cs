/*
 * While Timer reports a block, shows the time left each frame as zero-padded minutes and seconds
 * (65 s as 01:05). It also shows or hides all child objects to match the blocked state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerHUD : MonoBehaviour 
{
	public Text timerText;

	void Update()
	{
		if (Timer.Instance.isBlocked)
		{
			System.TimeSpan timeLeft = Timer.Instance.blockTimeLeft;
			int mins = timeLeft.Minutes;
			int secs = timeLeft.Seconds;
			timerText.text = (mins < 10 ? "0" : string.Empty) + mins + ":" + (secs < 10 ? "0" : string.Empty) + secs;
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(Timer.Instance.isBlocked);
		}
	}
}
