/*
 * Places one tooltip, with a pointer arrow, at a point in the UI. ShowTips locates the handler,
 * sets the text and calls SetTipPosition. That method keeps the bubble inside the parent's width
 * and places it below points above the centre and above points below it. It then passes the
 * remaining horizontal offset to SetTrianglePosition, so the arrow still points at the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipsHandler : MonoBehaviour {

	GameObject TipsArrow;
	Text TipsText;

	static TipsHandler instance { get; set; }

	public float ScreenWidthOffset = 1;
	public float ArrowXPositionOffset = 1;
	public float ArrowYPositionOffset = 1;
	
	RectTransform arrowRectTransform
	{
		get
		{
			return TipsArrow.GetComponent<RectTransform>();
		}
	}
	RectTransform tipRectTransform
	{
		get
		{
			return GetComponent<RectTransform>();
		}
	}
	float ArrowHeight
	{
		get
		{
			return arrowRectTransform.rect.height * ArrowXPositionOffset;
		}
	}
	float ScreenWidth
	{
		get
		{
			return transform.parent.GetComponentInParent<RectTransform>().rect.width * ScreenWidthOffset;
		}
	}
	float MinXPos_TipTransform
	{
		get
		{
			return (-ScreenWidth + tipRectTransform.rect.width) / 2;
		}
	}
	float MaxXPos_TipTransform
	{
		get
		{
			return (ScreenWidth - tipRectTransform.rect.width) / 2;
		}
	}
	float MinXPos_Arrow
	{
		get
		{
			return (-tipRectTransform.rect.width + arrowRectTransform.rect.width)/2 * ArrowYPositionOffset;
		}
	}
	float MaxXPos_Arrow
	{
		get
		{
			return (tipRectTransform.rect.width - arrowRectTransform.rect.width)/2 * ArrowYPositionOffset;
		}
	}

	/// <summary>
	/// Starts hidden; tips appear only through ShowTips.
	/// </summary>
	void Start()
	{
		HideTips();
	}
	
	void OnEnable()
	{
		instance = this;

		Image[] images = gameObject.GetComponentsInChildren<Image>();
		foreach (Image img in images)
		{
			// If several images are named Triangle, the last one found is used.
			if (img.name == "Triangle") TipsArrow = img.gameObject;
		}
		TipsText = gameObject.GetComponentInChildren<Text>();
	}

	#region Private Functions
	void SetTrianglePosition(float x, bool showTipAbove)
	{
		if (TipsArrow == null)
		{
			return;
		}

		float y = (showTipAbove ? 1 : -1) * ArrowHeight;

		x = Mathf.Clamp(x, MinXPos_Arrow, MaxXPos_Arrow);

		arrowRectTransform.localPosition = new Vector2(x, y);
		arrowRectTransform.localRotation = Quaternion.AngleAxis(showTipAbove ? 0 : 180, Vector3.forward);
	}
	void SetTipPosition(Vector3 position)
	{
		float x = Mathf.Clamp(position.x, MinXPos_TipTransform, MaxXPos_TipTransform);

		bool showTipAbove = position.y > 0;
		float y = position.y + (showTipAbove ? -1 : 1) * (tipRectTransform.rect.height/2 + ArrowHeight);

		tipRectTransform.localPosition = new Vector2(x, y);

		// Example: with a screen 1000 wide and a bubble 400 wide, target x 450 clamps the bubble
		// to 300. The arrow gets 150, which is then kept within the bubble's half-width less the
		// arrow's.
		SetTrianglePosition(position.x - x, showTipAbove);
	}
	#endregion

	#region Public Functions
	public static bool ShowTips(string message, Vector2 position)
	{
		// Searches the scene when no handler has been enabled yet; if none is found it returns
		// false and shows nothing.
		instance = instance ?? FindObjectOfType<TipsHandler>();
		if (instance == null)
		{
			return false;
		}

		instance.TipsText.text = message;
		instance.SetTipPosition(position);

		instance.gameObject.SetActive(true);

		return true;
	}

	public static void HideTips()
	{
		if (instance)
		{
			instance.gameObject.SetActive(false);
		}
	}
	#endregion
}
