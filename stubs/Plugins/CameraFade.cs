// Stand-in for the CameraFade and CameraFadeEX community scripts: a full-screen colour that fades
// toward a target colour over a time; nothing is drawn.
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	public Color currentColor = new Color(0, 0, 0, 0);
	private Color startColor, targetColor;
	private float duration, elapsed;

	public void StartFade(Color newScreenOverlayColor, float fadeDuration)
	{
		startColor = currentColor;
		targetColor = newScreenOverlayColor;
		duration = fadeDuration;
		elapsed = 0f;
		if (duration <= 0f) currentColor = targetColor;
	}

	void Update()
	{
		if (duration <= 0f || elapsed >= duration) return;
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01(elapsed / duration);
		currentColor = new Color(Mathf.Lerp(startColor.r, targetColor.r, t), Mathf.Lerp(startColor.g, targetColor.g, t),
			Mathf.Lerp(startColor.b, targetColor.b, t), Mathf.Lerp(startColor.a, targetColor.a, t));
	}
}

public class CameraFadeEX : CameraFade
{
	// fadeIn: from the colour to clear; else from clear to the colour
	public void StartAlphaFade(Color newScreenOverlayColor, bool isFadeIn, float fadeDuration)
	{
		Color clear = new Color(newScreenOverlayColor.r, newScreenOverlayColor.g, newScreenOverlayColor.b, 0f);
		currentColor = isFadeIn ? newScreenOverlayColor : clear;
		StartFade(isFadeIn ? clear : newScreenOverlayColor, fadeDuration);
	}
}
