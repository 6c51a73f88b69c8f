/*
 * Runs the character-select screen. On entry it hides the prize rack, starts a character-pages
 * session, aims the camera at the select target and marks the session READY. A character that
 * grabs the start node becomes the player, and the game goes to the title. A death on this screen
 * respawns that template on its page. On exit every other unattached, non-player character is
 * force-killed and the camera moves to the level's start node.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameStateCharSelect: GameStateBase
{
    public const string ID = "CHAR_SELECT";

    // Constructors
    public GameStateCharSelect() { }


    // interface
    //
    public override string GetId()
    {
        return ID;
    }

    public override void Init(GameStateMachine parent) 
    {
        base.Init(parent);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        InitSessionCommon();

        CharacterPages charSelect = Game.Level.CharSelect;
        Game.Level.PrizeRack.Hide();
        charSelect.InitSession();
        Game.Camera.SetTarget(Game.Level.CamTargetCharSelect, false);
        // SettleConditionMet returns true unconditionally, so this state counts as settled as soon
        // as it is READY.
        m_state = GameStateBase.SessionState.READY;

        Game.Camera.SetupPassageOffset(GameCamera.OffsetType.NORMAL, false);
    }

    public override void OnExit()
    {
        base.OnExit();

        // Releases the character pages' screenshot and hides the photo dialog before the leftover
        // characters are removed.
        Game.Level.CharSelect.ReleaseScreenShot();

        Game.UI.PhotoDialog.Hide();

        // Characters are collected here and killed in a second loop, so any removal ForceKill
        // makes from the active list cannot invalidate the List enumerator that is still in use.
        List<Character> chars2Despawn = new List<Character>();
        List<EntityBase>.Enumerator eIter;

        if (Game.Entities.GetActiveEntities("character", out eIter))
        {
            while(eIter.MoveNext())
            {
                Character otherChar = eIter.Current as Character;

                // The attached characters and the chosen player survive leaving this screen.
                if ( !otherChar.IsAttached
                    && !otherChar.IsPlayer)
                {
                    chars2Despawn.Add(otherChar);
                }
            }
        }

        foreach(Character character in chars2Despawn)
        {
            character.ForceKill(true);
        }

        // Start section
        {
            GrabNode startNode = Game.Level.GetStartNode();

            // With no start node the camera keeps its target, but the RIGHT passage offset is
            // still applied.
            if(startNode != null)
            {
                Game.Camera.SetTarget(startNode.transform, false);
            }

            Game.Camera.SetupPassageOffset(GameCamera.OffsetType.RIGHT, false);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        // Swaps in the prize-wheel level only when the prize wheel is due and the machine arrived
        // here from IN_GAME.
        if(Game.Offers.IsPrizeWheelTime() && m_parent.PrevStateID == "IN_GAME")
        {
            Game.Level.ClearLevel();
            Game.Level.InitSessionPrizeWheel();
        }
    }

    public override void UpdateStateFixed()
    {
        base.UpdateStateFixed();
    }


    // MonoBehaviours events
    //        

    internal override bool OnNodeAttach(Character grabber, GrabNode node)
    {
        // Grabbing the start node commits the choice: the grabber becomes the player and its
        // template id becomes the selected character. The grab is always accepted.
        if(node.Template.Id == "tplStart")
        {
            Game.Instance.SetPlayer(grabber);
            Game.Instance.SetSelectedCharacter(grabber.Template.Id);
            grabber.OnSelected();
            Game.UI.ToTitle();
        }
        else if (node.IsGrabbed)
        {
            // Any other node that is already held refuses a second grabber. A free node accepts.
            return false;
        }
        
        return true;
    }

    internal override void OnPlayerDie(Character character, bool withEffects)
    {
        // Fills the emptied slot with a fresh character of the same template.
        Game.Level.CharSelect.RespawnOnEmpty(character.Template);
    }

    public override bool SettleConditionMet()
    {
        return true;
    }
}
