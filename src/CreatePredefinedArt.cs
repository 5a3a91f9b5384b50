using UnityEngine;

public class CreatePredefinedArt : MonoBehaviour
{
	public Texture2D eaicon;

	bool isDrawing;
	int currentXpos;
	int currentYPos;
	int pixelsToPaint;
	int rowsToPaint;
	int colsToPaint;

	void OnEnable()
	{
		// Paints at most one pixel every 2 seconds, starting 1 second after enable.
		InvokeRepeating("Refersh", 1f, 2f);
	}

	void Refersh()
	{
		// Holds back while a network request is in flight.
		if (!ChunkNetwork.waiting && isDrawing)
		{
			if (pixelsToPaint > 0)
			{
				int cx;
				int cy;
				var camPos = Camera.main.transform.localPosition;
				var chunk = CanvasChunk.GetChunkAndPixel(camPos.x, camPos.y, out cx, out cy);
				// Holds back too while no chunk is under the camera.
				if (chunk == null)
				{
					return;
				}
				pixelsToPaint--;
				// Offsets from the pixel under the camera; x grows rightward while image rows go
				// downward on the canvas.
				chunk.SetPixel(cx + currentXpos, cy - currentYPos, getColorIndex(eaicon.GetPixel(currentXpos, currentYPos)));
				currentXpos++;
				if (currentXpos >= eaicon.width)
				{
					currentXpos = 0;
					currentYPos++;
				}
				if (pixelsToPaint == 0)
				{
					isDrawing = false;
				}
			}
		}
	}

	/// <summary>
	/// Raises zero channels to 0.1 so the ratios below never divide by zero.
	/// </summary>
	Color clampedColor(Color color)
    {
        if(color.r == 0){ color.r = 0.1f;}
        if (color.g == 0){ color.g = 0.1f; }
		if (color.b == 0){ color.b = 0.1f; }
        return color;
    }

	int getColorIndex(Color _color)
	{
		Color[] paletteColors = Palette.Instance.paletteColors;
        float [] colorDiffArr = new float [paletteColors.Length];
		float minVal = float.MaxValue;
		int minIndex = 0;
		for (int index = 0; index < paletteColors.Length; index++)
		{
			// Clamped into a local, so the shared palette array keeps its colours.
			Color paletteColor = clampedColor(paletteColors[index]);
            _color = clampedColor(_color);
			// Scores each palette entry by how far each per-channel ratio is from 1; only an
			// exact match scores 0. For example, grey 0.5 against palette grey 0.533 gives about
			// 0.94 per channel, scoring 0.19.
			float redDiff = (_color.r*255)/(paletteColor.r*255);
			float greenDiff = (_color.g * 255)/(paletteColor.g*255);
			float blueDiff = (_color.b * 255)/(paletteColor.b*255);
			colorDiffArr[index] = Mathf.Abs(1 - redDiff) + Mathf.Abs(1 - greenDiff) + Mathf.Abs(1 - blueDiff);
			if (colorDiffArr[index] < minVal){ minIndex = index; minVal = Mathf.Min(minVal, colorDiffArr[index]); }
		}
		DebugLogger.LogDebug("ColorIndex : "+minIndex+" | Color : "+_color.r + ":" + _color.g + ":" + _color.b + " | realColor : " + paletteColors[minIndex].r + ":" + paletteColors[minIndex].g + ":" + paletteColors[minIndex].b, this);
		return minIndex;
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(0, 0, 100, 100), "Draw Ea Icon"))
		{
			isDrawing = true;
			// One step per texel in the image.
			pixelsToPaint = eaicon.GetPixels().Length;
			currentXpos = 0;
			currentYPos = 0;
		}
	}
}
