/*
 * Rock that plays its hit animation in place, then falls under the base character update until it
 * lands. It then waits for Giana to leave its area before making its grid tiles solid. The states
 * advance in order HIT, FALLING, WAIT_FOR_GIANA_TO_MOVE_OUTSIDE. AnimationEnd moves the rock out
 * of HIT, and UpdateTimed handles the later steps.
 */
using UnityEngine;
using Managers;

public class Rock : Character
{
    public Rock()
    {
    }

    protected override void Start()
    {
        base.Start();
        this.m_direction = Character.CharacterDirection.DIR_LEFT;
        // Giana is captured once here and used for the overlap test in the last state.
        this.m_giana = Game.GetGame().GetCurrentLevel().m_giana;
        this.StartAnimation("hit");
    }

    protected override void UpdateTimed(int delta)
    {
        switch (this.m_rockState)
        {
            case Rock.RockState.ROCK_HIT:
                // During the hit animation only the position is synchronised. base.UpdateTimed is
                // skipped, so the rock does not start falling yet.
                this._UpdatePosition();
                break;

            case Rock.RockState.ROCK_FALLING:
                base.UpdateTimed(delta);
                if ((this.m_state & Character.CharacterState.STATE_GROUND) == Character.CharacterState.STATE_GROUND)
                {
                    AudioPlayer.PlaySound("rock_down");
                    this.m_rockState = Rock.RockState.ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE;
                }
                break;

            case Rock.RockState.ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE:
                base.UpdateTimed(delta);
                // Collision is turned on once, and only after Giana no longer overlaps the rock,
                // so the tiles do not turn solid around her.
                if (!this.m_collisionEnabled && !this.IsGianaInsideRock())
                {
                    this.EnableCollision();
                }
                break;
        }
    }

    public void EnableCollision()
    {
        this.m_collisionEnabled = true;
        // The position is converted to grid cells of 32 after offsets of 48 and 64; for example, x
        // 112 gives (112 − 48) / 32 = 2, and y 160 gives 3.
        int gridX = (int)((this.m_position.x - 48F) / 32F);
        int gridY = (int)((this.m_position.y - 64F) / 32F);
        Rect boundingRect = new Rect(9F, 1F, 3F, 2F);
        Game.GetGame().GetCurrentLevel().SetGridTileCollision(boundingRect, new Vector2(gridX, gridY), true);
    }

    public bool IsGianaInsideRock()
    {
        // Both collision boxes are shifted by their owner's position so they are compared in the
        // same coordinates.
        Rect gianaBox = this.m_giana.GetCollisionBox();
        gianaBox.x = gianaBox.x + this.m_giana.GetPosition().x;
        gianaBox.y = gianaBox.y + this.m_giana.GetPosition().y;
        Rect rockBox = this.GetCollisionBox();
        rockBox.x = rockBox.x + this.GetPosition().x;
        rockBox.y = rockBox.y + this.GetPosition().y;
        return Util.RectsIntersect(gianaBox, rockBox);
    }

    public override void AnimationEnd()
    {
        switch (this.m_rockState)
        {
            // Only the end of the hit animation changes the state. Later animation ends are
            // ignored.
            case Rock.RockState.ROCK_HIT:
                this.m_rockState = Rock.RockState.ROCK_FALLING;
                break;
        }
    }

    private Rock.RockState m_rockState;

    private bool m_collisionEnabled;

    private Giana m_giana;

    private enum RockState
    {
        ROCK_HIT,
        ROCK_FALLING,
        ROCK_WAIT_FOR_GIANA_TO_MOVE_OUTSIDE
    }
}
