/*
 * Displays prize characters hanging from a row of grab nodes, one per prize slot. Awake calls
 * Init, which subscribes UpdatePrizes to the offers system's new-prize event; InitSession spawns
 * the nodes centred on this object and runs UpdatePrizes. UpdatePrizes replaces every hanging
 * character with the current prize list, playing a particle and one sound for changed prizes
 * outside render mode. WinPrizeSlot maps a node to its slot and prize, and Hide despawns
 * everything, leaving the slots null until the next InitSession.
 */
using UnityEngine;
using HeavyDutyInspector;

public class CharacterPrizeRack : MonoBehaviour
{
  private GrabNode[] m_slots = new GrabNode[LevelDefines.NUM_PRIZE_SLOTS];
  /// <summary>
  /// Prize shown in each slot at the last update, compared with the new prize to detect changes.
  /// </summary>
  private string[] m_prizes = new string[LevelDefines.NUM_PRIZE_SLOTS];

  [SerializeField]
  private float SPACING = 2f;
  [SerializeField]
  private Camera m_renderCam;
  private const float DISTANCE_TO_SIDE = 100f;
  [SerializeField]
  private string m_particleAppear = "newPrizeEffect";
  [SerializeField]
  private string m_appearSound = "characterRollover";

  private bool m_renderMode = true;

  private void Awake()
  {
    Init();
  }

  /// <summary>
  /// Render mode turns on the render camera and hides the slot objects, and each slot and attached
  /// character is told the mode.
  /// </summary>
  public void EnableRenderMode(bool enable, bool force = false)
  {
    m_renderCam.gameObject.SetActive(enable);
    m_renderMode = enable;
    for (int i = 0; i < m_slots.Length; i++)
    {
      m_slots[i].SetRenderMode(enable);
      m_slots[i].gameObject.SetActive(!enable);
      if (m_slots[i].Grabber != null)
      {
        m_slots[i].Grabber.SetRenderMode(enable);
      }
    }
  }

  public void UpdatePrizes()
  {
    if (gameObject.activeSelf)
    {

      // Runs only while the rack is active and the game state allows prizes to change.
      if (Game.State.CanChangePrizes())
      {
        int i;
        for (i = 0; i < m_slots.Length; i++)
        {
          if (m_slots[i].Grabber != null)
          {
            m_slots[i].Grabber.Despawn();
            m_slots[i].Detach();
          }
        }

        bool noPrizesAvailable = Game.Offers.NumPrizesAvailable == 0;
        bool sound = false;
        Game.Offers.ValidatePrizes();
        for (i = 0; i < m_slots.Length; i++)
        {
          if (!noPrizesAvailable)
          {
            // While prizes are available, even slots start lit and odd ones unlit with a flash
            // interval of 0.4; with none available every slot stays unlit with no flashing.
            if ((i % 2) == 0)
            {
              m_slots[i].IsLit = true;
            }
            else
            {
              m_slots[i].IsLit = false;
            }
            m_slots[i].FlashInterval = 0.4f;
          }
          else
          {
            m_slots[i].FlashInterval = 0f;
            m_slots[i].IsLit = false;
          }
          var prize = Game.Offers.GetPrize(i);
          // Taken before m_prizes is overwritten, so it compares against the previous update.
          var newPrize = m_prizes[i] != prize;
          if (prize.NotNullOrEmpty())
          {
            // Prize characters spawn one unit below their node and are reparented to the rack.
            var character = (Character)Game.Entities.Spawn("character", prize, m_slots[i].Transform.position + new Vector3(0f, -1f, 0f));
            if (character)
            {
              character.ForceAttach(m_slots[i]);
              character.SetRenderMode(m_renderMode);

              if (!m_renderMode)
              {
                if (newPrize)
                {
                  Game.Entities.SpawnParticle(m_particleAppear, character.Position);
                  sound = true;
                }
              }

              character.Transform.SetParent(transform);
            }
          }

          m_prizes[i] = prize;
        }
        if (sound)
        {
          Sound.Play(m_appearSound, 1f);
        }

        // Notify availability.
        Game.Offers.NotifyPrizesUpdated();
      }
    }
  }

  public bool IsActive()
  {
    return gameObject.activeSelf;
  }

  public void InitSession()
  {
    gameObject.SetActive(true);
    // Nodes are SPACING apart and centred on the rack: with five slots and spacing 2, totalSpace
    // is 8 and x runs from pos.x - 4 to pos.x + 4.
    float totalSpace = SPACING * (m_slots.Length - 1);
    Vector2 pos = transform.position;
    for (int i = 0; i < m_slots.Length; i++)
    {
      m_slots[i] = (GrabNode)Game.Entities.Spawn("grabNode", "tplPrize", new Vector2(pos.x - totalSpace * 0.5f + i * SPACING, pos.y));
      m_slots[i].transform.SetParent(transform);
      m_slots[i].IsLit = false;
      m_slots[i].SetSorting(i.IsOdd() ? GrabNode.SetSortingType.ODD : GrabNode.SetSortingType.EVEN);
    }
    UpdatePrizes();
  }

  public void Hide()
  {
    if (gameObject.activeSelf)
    {
      gameObject.SetActive(false);
      for (int i = 0; i < m_slots.Length; i++)
      {
        if (m_slots[i].Grabber)
        {
          m_slots[i].Grabber.Despawn();
        }
        m_slots[i].Despawn();
        m_slots[i] = null;
      }
    }
  }

  public void Init()
  {
    gameObject.SetActive(false);
    Game.Offers.OnNewPrizes += UpdatePrizes;
  }

  internal string WinPrizeSlot(GrabNode node, out int slot)
  {
    // slot stays -1 and null is returned when the node is not one of the rack's.
    slot = -1;

    for (int i = 0; i < m_slots.Length; i++)
    {
      if (m_slots[i] == node)
      {
        OnPrizeWon(i);
        // The analytics report is sent only when every slot has a prize available.
        if (Game.Offers.NumPrizesAvailable == LevelDefines.NUM_PRIZE_SLOTS)
        {
          AnalyticsEvents.ReportPachinkoSlot(i);
        }
        slot = i;
        return m_prizes[i];
      }
    }
    return null;
  }

  private void OnPrizeWon(int prizeSlot)
  {
    // Every other occupied slot's character gets the not-won stimulus.
    for (int i = 0; i < m_slots.Length; i++)
    {
      if (m_slots[i].NotNull() && m_slots[i].Grabber != null && prizeSlot != i)
      {
        m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_NOT_WON_IN_PACHINKO);
      }
    }
  }

  internal void StartSession()
  {
    for (int i = 0; i < m_slots.Length; i++)
    {
      // Flashing stops; empty nodes call UseNode and occupied ones TurnOnLight.
      m_slots[i].FlashInterval = 0f;
      if (m_slots[i].Grabber == null)
      {
        m_slots[i].UseNode();
      }
      else
      {
        m_slots[i].TurnOnLight();
      }
    }
  }

  internal void OnStartPachinko()
  {
    for (int i = 0; i < m_slots.Length; i++)
    {
      if (m_slots[i].Grabber.NotNull())
      {
        m_slots[i].Grabber.TriggerExpressionStimulus(CharacterDisposition.StimulusType.EXTERNAL_PACHINKO_EVENT, 12f);
      }
    }
  }
}
