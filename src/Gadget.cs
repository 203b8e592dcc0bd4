/*
 * A pickup tied to a VendingMachine. Init picks one of two sprite XML definitions from the
 * machine's gadget type, and a touch hands that machine to the hero, then hides and destroys the
 * pickup.
 */
using UnityEngine;

public class Gadget : LevelObject
{
    private VendingMachine m_source;

    public TextAsset m_xmlDefinition1;
    public TextAsset m_xmlDefinition2;
    
    public void Init(VendingMachine source)
    {
        m_source = source;
        
        AnimSprite sprite = gameObject.GetComponent<AnimSprite>();  
        
        if (m_source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE)
        {
            // Bubble gadgets use the first definition; every other type uses the second.
            sprite.m_xmlDefinition = m_xmlDefinition1;
        }
        else
        {
            sprite.m_xmlDefinition = m_xmlDefinition2;
        }
    }

    protected override void Start()
    {
        base.Start();
        StartAnimation("gadget");
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    public override void CollisionWithHero()
    {
        Game.GetGame().GetCurrentLevel().m_giana.GadgetCollected(m_source);
        // Collision is turned off and the sprite hidden at once, because Destroy takes effect only
        // at frame end.
        m_collide = false;
        
        AnimSprite sprite = gameObject.GetComponent<AnimSprite>();
        sprite.Hide(true);
        Destroy(gameObject);
        
    }
}
