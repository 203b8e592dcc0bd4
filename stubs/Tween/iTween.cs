// Stand-in for the iTween library: only the camera fade, a full-screen overlay whose alpha is tweened on the engine clock.
using UnityEngine;

public static class iTween
{
	static GameObject s_fade;

	// Makes the overlay (or reuses the one there is) with the texture, fully transparent.
	public static void CameraFadeAdd(Texture2D texture)
	{
		if (!s_fade)
		{
			s_fade = new GameObject("iTween Camera Fade");
			s_fade.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
			s_fade.AddComponent<iTweenCameraFade>();
		}
		s_fade.renderer.material.mainTexture = texture;
		s_fade.GetComponent<iTweenCameraFade>().SetAlpha(0);
	}

	// Tweens the overlay alpha from its current value to amount over time seconds.
	public static void CameraFadeTo(float amount, float time)
	{
		if (s_fade)
		{
			s_fade.GetComponent<iTweenCameraFade>().FadeTo(amount, time);
		}
	}

	public static void CameraFadeDestroy()
	{
		if (s_fade)
		{
			Object.Destroy(s_fade);
		}
		s_fade = null;
	}
}

// Moves the overlay's material alpha linearly towards a target, one engine frame at a time.
public class iTweenCameraFade : MonoBehaviour
{
	float m_from;
	float m_to;
	float m_duration;
	float m_elapsed;

	public void SetAlpha(float alpha)
	{
		m_from = m_to = alpha;
		m_duration = m_elapsed = 0;
		Apply(alpha);
	}

	public void FadeTo(float amount, float time)
	{
		m_from = gameObject.renderer.material.color.a;
		m_to = amount;
		m_duration = time;
		m_elapsed = 0;
	}

	void Update()
	{
		m_elapsed += Time.deltaTime;
		float t = m_duration > 0 ? Mathf.Min(m_elapsed / m_duration, 1) : 1;
		Apply(m_from + (m_to - m_from) * t);
	}

	void Apply(float alpha)
	{
		gameObject.renderer.material.color = new Color(1, 1, 1, alpha);
	}
}
