/*
 * Handles items on a square that are cleared in stages: stone blocks, books and Santa gift boxes.
 * SetStone hooks the Spine handlers and sets up the look. Books get a sprite. Stones play an entry
 * animation or show a static image whose sprite matches their size. ClearBlock is called with a
 * stage value n. Books change sprite or fade out at zero. Stones play an exit sized by n, and its
 * end destroys the object. Gifts step through three box animations and then register with
 * LevelManager. isBlockChange, cleared in every Update, lets a gift advance at most one step
 * between consecutive Update calls.
 */
using UnityEngine;
using DG.Tweening;

public class StoneManager : MonoBehaviour {
    private SkeletonAnimation m_animation;
    public ItemManager m_itemManager;
    public Sprite[] m_sprites;

    private bool isBook = false;
    private LevelManager m_levelManager;
    private bool isBlockChange = false;

    // Use this for initialization
    void Start () {
        m_levelManager = LevelManager.Instance;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Each gift or chained animation is played on a fresh, increasing track number.
    /// </summary>
    private int Index = 1;
    /// <summary>
    /// This is the gift's current stage, from 1 to 3. It advances in ClearBlock and is reset to 1
    /// by SantaGiftPCing.
    /// </summary>
    private int SantaGiftCollect = 1;

    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.ToString())
        {
            // This event, fired while an animation plays, tells LevelManager to run its gift
            // creation.
            case "CX_yuanjian":
                m_levelManager.PositiveCreate_SantaGift();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// When a stone entry ends, the looping version starts and the static image shows sprite 2, 1
    /// or 0 for the plain, "_zhong" and "_xiao" sizes. Every stone exit destroys the object. Each
    /// "_TC" animation chains into the looping animation of the next lower stage, and "hezi_1_TC"
    /// wraps back to "hezi_3_XH", restarting the box.
    /// </summary>
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        string animationName = state.GetCurrent(trackIndex).ToString();
        switch (animationName)
        {
            case "shitou_ruchang":
                m_animation.state.SetAnimation(1, "shitou_xunhuan", false);
                m_item.SetActive(false);
                m_image.SetActive(true);
                m_ImageSprite.sprite = m_sprites[2];
                break;
            case "shitou_ruchang_zhong":
                m_animation.state.SetAnimation(1, "shitou_xunhuan_zhong", false);
                m_item.SetActive(false);
                m_image.SetActive(true);
                m_ImageSprite.sprite = m_sprites[1];
                break;
            case "shitou_ruchang_xiao":
                m_animation.state.SetAnimation(1, "shitou_xunhuan_xiao", false);
                m_item.SetActive(false);
                m_image.SetActive(true);
                m_ImageSprite.sprite = m_sprites[0];
                break;

            case "shitou_tuichang":
                Destroy(gameObject);
                break;
            case "shitou_tuichang_zhong":
                Destroy(gameObject);
                break;
            case "shitou_tuichang_xiao":
                Destroy(gameObject);
                break;
            case "shu_3_TC":
                m_animation.state.SetAnimation(Index++, "shu_2_XH", true);
                break;
            case "shu_2_TC":
                m_animation.state.SetAnimation(Index++, "shu_1_XH", true);
                break;
            case "hezi_3_TC":
                m_animation.state.SetAnimation(Index++, "hezi_2_XH", true);
                break;
            case "hezi_2_TC":
                m_animation.state.SetAnimation(Index++, "hezi_1_XH", true);
                break;
            case "hezi_1_TC":
                m_animation.state.SetAnimation(Index++, "hezi_3_XH", true);
                break;
            default:
                break;
        }
    }
    private bool isOpenGift = false;

    void Update()
    {
        isBlockChange = false;
    }

	public void ClearBlock(int n)
    {
        // A square counts as a book either from SetStone's state or from the item type.
        if(isBook || m_itemManager.ItemType == M_ItemType.Book)
        {
            SpriteRenderer m_book = transform.FindChild("Item").GetComponent<SpriteRenderer>();
            // n = 2 shows sprite 1 and n = 1 shows sprite 0, each with an ice-crash effect. n = 0
            // grows the book to 1.25x, fades it out and destroys it after 0.4 s, unless
            // LevelManager requires books to be collected; in that case only a sound plays and the
            // object stays.
            switch (n)
            {
                case 2:
                    m_book.sprite = Vals.Inst._bookSpr[1];
                    Instantiate(Vals.Inst._fxIceCrash, transform.position, Quaternion.identity);
                    break;
                case 1:
                    m_book.sprite = Vals.Inst._bookSpr[0];
                    Instantiate(Vals.Inst._fxIceCrash, transform.position, Quaternion.identity);
                    break;
                case 0:
                    LevelManager levelManager = LevelManager.Instance;
                    if (levelManager == null || !levelManager.rNeedColletBook)
                    {
                        m_book.transform.DOScale((Vector3.one) * 1.25f, 0.4f);
                        MyDotweenAdd.FadeTo(m_book.gameObject, 0f, 0.4f, Ease.Linear);
                        Common_Expand.delayCall(this, () => {
                            Destroy(gameObject);
                        }, 0.4f);
                    }
                    else
                    {
                        LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.SpecialItemDrop_Start);
                    }
                    break;
                default:
                    break;
            }
        }
        else if (m_itemManager.ItemType == M_ItemType.SantaGift)
        {
            // A second call before the next Update returns here, so one frame's clearing moves the
            // gift by a single stage.
            if(isBlockChange)
            {
                return;
            }
            isBlockChange = true;

            // Stage 1 plays "hezi_3_TC" and stage 2 plays "hezi_2_TC", each moving to the next
            // stage. Stage 3 loops "hezi_1_JH_XH" and registers this gift with LevelManager. The
            // stage stays at 3 until SantaGiftPCing resets it.
            switch (SantaGiftCollect)
            {
                case 1:
                    SantaGiftCollect += 1;
                    m_animation.state.SetAnimation(Index++, "hezi_3_TC", false);
                    break;
                case 2:
                    SantaGiftCollect += 1;
                    m_animation.state.SetAnimation(Index++, "hezi_2_TC", false);
                    break;
                case 3:
                    m_animation.state.SetAnimation(Index++, "hezi_1_JH_XH", true);
                    m_levelManager.AddPositiveCreate_SantaGift(this);
                    break;
                default:
                    break;
            }
        } 
        else
        {
            m_image.SetActive(false);
            m_item.SetActive(true);
            SpriteIndex--;
            string m_sizeSuffix = string.Empty;
            // n = 1 gives the "_zhong" exit, n = 0 the "_xiao" exit, and any other value the
            // unsuffixed one. The matching case in state_End destroys the object.
            switch (n)
            {
                case 1:
                    m_sizeSuffix = "_zhong";
                    break;
                case 0:
                    m_sizeSuffix = "_xiao";
                    break;
                default:
                    break;
            }
            m_animation.state.SetAnimation(2, "shitou_tuichang" + m_sizeSuffix, false);
        }
	}

    /// <summary>
    /// Restarts the gift cycle. The stage goes back to 1, and when "hezi_1_TC" ends, state_End
    /// loops "hezi_3_XH".
    /// </summary>
    public void SantaGiftPCing()
    {
        SantaGiftCollect = 1;
        isOpenGift = false;
        m_animation.state.SetAnimation(Index++, "hezi_1_TC", false);
    }

    private GameObject m_item;
    private GameObject m_image;
    private SpriteRenderer m_ImageSprite;
    private Transform m_ItemTransform;
    private Transform m_Trans;
    /// <summary>
    /// The handlers are added on every call, and OnDestroy removes them once.
    /// </summary>
    public void SetStone(M_SquareState state,bool isStart)
    {
        m_animation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
        if(m_animation != null)
        {
            m_animation.state.End += state_End;
        }
        if(m_animation != null)
        {
            m_animation.state.Event += state_Event;
        }

        // States ordered after M_SquareState.next are treated as books. Book1 to Book3 map to book
        // sprites 0 to 2. The early return leaves m_item, m_image and m_ImageSprite unset for
        // books.
        if (state > M_SquareState.next)
        {
            SpriteRenderer m_book = transform.FindChild("Item").GetComponent<SpriteRenderer>();
            switch (state)
            {
                case M_SquareState.Book1:
                    isBook = true;
                    m_book.sprite = Vals.Inst._bookSpr[0];
                    break;
                case M_SquareState.Book2:
                    isBook = true;
                    m_book.sprite = Vals.Inst._bookSpr[1];
                    break;
                case M_SquareState.Book3:
                    isBook = true;
                    m_book.sprite = Vals.Inst._bookSpr[2];
                    break;
                default:
                    break;
            }
            return;
        }

        m_item = transform.FindChild("Item").gameObject;
        m_image = transform.FindChild("Image").gameObject;
        m_image.SetActive(false);
        m_ImageSprite = m_image.GetComponent<SpriteRenderer>();
        string m_sizeSuffix = string.Empty;
        // Block1 uses "_xiao" with sprite 0, and Block2 uses "_zhong" with sprite 1. Any other
        // state keeps the unsuffixed animations and SpriteIndex's default of 2.
        switch (state)
        {
            case M_SquareState.Block1:
                m_sizeSuffix = "_xiao";
                SpriteIndex = 0;
                break;
            case M_SquareState.Block2:
                m_sizeSuffix = "_zhong";
                SpriteIndex = 1;
                break;
            default:
                break;
        }
        // isStart true plays the entry, and state_End later swaps in the image. Otherwise the
        // looping state and matching sprite are shown at once.
        if(isStart)
        {
            m_animation.state.SetAnimation(0, "shitou_ruchang" + m_sizeSuffix, false);
        }
        else
        {
            m_animation.state.SetAnimation(1, "shitou_xunhuan" + m_sizeSuffix, true);
            m_item.SetActive(false);
            m_image.SetActive(true);
            m_ImageSprite.sprite = m_sprites[SpriteIndex];
        }
    }

    /// <summary>
    /// The default of 2 selects the sprite for the unsuffixed, plain size.
    /// </summary>
    private int SpriteIndex = 2;

    void OnDestroy()
    {
        // m_animation is null if SetStone never ran, and the empty catch absorbs the resulting
        // exception.
        try
        {
            m_animation.state.End -= state_End;
            m_animation.state.Event -= state_Event;
        }
        catch
        {
        }
    }

    void OnMouseUp()
    {
        // Clicks are forwarded only while the game is in tool-use mode.
        if (M_GamePlay.Instance.m_gameState == M_GameState.useTools)
        {
            M_GamePlay.Instance.ClickUp(transform.gameObject);
        }
    }
}
