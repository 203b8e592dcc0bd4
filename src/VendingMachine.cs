using UnityEngine;

/// <summary>
/// Gives out one gadget (soda or bubble gum) at a time: a touch pops a gadget above the machine, and the
/// next one comes only after the heroine has used the last.
/// </summary>
public class VendingMachine : LevelObject
{
	// The value is the index in Giana's inventory.
	public enum GadgetType
	{
		GADGET_SODA = 0,
		GADGET_BUBBLE = 1
	}

	private const int GADGET_HEIGHT = 64;

	private GadgetType m_gadgetType;
	private bool m_gadgetOut;

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		m_gadgetType = (ParseXmlProperty(node, "gadget") == "bubble") ? GadgetType.GADGET_BUBBLE : GadgetType.GADGET_SODA;
	}

	public override void CollisionWithHero()
	{
		if (m_gadgetOut)
		{
			return;
		}

		GameObject prefab = (GameObject)Resources.Load("prefabs/gadget", typeof(GameObject));
		if (prefab == null)
		{
			return;
		}

		GameObject gadgetObject = (GameObject)GameObject.Instantiate(prefab);
		gadgetObject.name = "gadget";
		// Init picks the animation set, so it must run before the gadget's Start.
		Gadget gadget = gadgetObject.GetComponent<Gadget>();
		gadget.Init(this);
		gadgetObject.transform.parent = transform.parent;
		gadget.SetPosition((int)m_position.x, (int)m_position.y - GADGET_HEIGHT);
		m_gadgetOut = true;
	}

	public GadgetType GetGadgetType()
	{
		return m_gadgetType;
	}

	public void GadgetUsed()
	{
		m_gadgetOut = false;
	}
}
