// Stand-in for the sprite library's Sprite: the component the game creates, copies from templates and plays.
using UnityEngine;

public class Sprite : SpriteBase
{
	// New object at pos with a renderer and a Sprite
	public static Sprite Create(string name, Vector3 pos)
	{
		GameObject obj = new GameObject(name);
		obj.transform.position = pos;
		return (Sprite)obj.AddComponent(typeof(Sprite));
	}

	// Takes the template's animations (with own play state), anchor and autoResize
	public void Copy(Sprite src)
	{
		m_anims.Clear();
		foreach (UVAnimation_Multi a in src.m_anims)
		{
			m_anims.Add(a.Clone());
		}
		m_anchor = src.m_anchor;
		autoResize = src.autoResize;
		UpdateMesh();
	}
}
