/*
 * Controls one board item. Legacy Animation clips on its "Item" child play the click, hint, drop,
 * punch and explosion reactions. Bomb boxes and magic bottles instead drive a Spine skeleton,
 * whose event and end callbacks change power, clear the item's ItemPool cell and destroy the
 * object. Start caches the child objects the other methods use, including the nest, egg and baby
 * for dragon items. Falling runs in Update: droping stores a path, Update walks it at the gameplay
 * drop speed, and on arrival DropItem plays a landing clip chosen from the fall height. Board
 * cells are found by dividing local position by UnitScale and adding 4.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class ItemManager : MonoBehaviour
{
	public M_ItemType ItemType = M_ItemType.Normal;

	public M_ItemAnimState AnimState = M_ItemAnimState.stay;

	public M_ItemColor m_Color;

    public SpriteRenderer m_spriteRenderer;

	void Start ()
	{
		 m_transform = transform;
		 m_itemTransform = m_transform.FindChild("Item");
		 animation = m_itemTransform.GetComponent<UnityEngine.Animation>();
		 // ChangeBombPower later retags a detonating bomb as "Item_Bomb".
		 gameObject.tag = "Items";
         // Dragon items need their three child objects cached before RefreshDragon can switch them
         // on and off.
         if (ItemType == M_ItemType.Dragon)
         {
             m_DragonBaby = m_itemTransform.FindChild("Dragon").gameObject;
             m_DragonManager = m_DragonBaby.GetComponent<DragonManager>();
             m_DragonNest = m_itemTransform.FindChild("DragonNest").gameObject;
             m_DragonEgg = m_itemTransform.FindChild("DragonEgg").gameObject;
             RefreshDragon();
         }

		 m_transform.localScale = Vector3.one;
	}

		public Sprite[] m_sprites;

		private GameObject m_hint;
		private Transform m_transform;
	
		private UnityEngine.Animation animation;
		private Transform m_itemTransform;
	
		private bool isClickStart = false;
		private bool isItemClicked = false;
		private bool isCollectSpecail = false;
	
		private bool isDrop = false;
		private bool isDroping = false;
		private int index = 0;
		/// <summary>
		/// DropingOrSlip stores the slide direction here. Update compares it with 0 to decide when
		/// to start or stop a sideways slide clip.
		/// </summary>
		private int DropState = 0; //0:stay 1:L 2:R 3:S normal:10000
		private float speed = 0.0f;
		private float localPosY = 0.0f;
		private Vector3[] paths;

        //Bomb Related
        private float x0 = 10000;
        private float x1 = 10000;
        /// <summary>
        /// origPower is the countdown value that reSetBombPower and resetPower restore.
        /// </summary>
        private int origPower = 5;//Bomb origPower

        private TextMesh m_BombPower;

		//magic bottle param
		private SkeletonAnimation m_ItemAnimation;
		/// <summary>
		/// AniIndex is post-incremented on each SetAnimation, so every new Spine clip starts on a
		/// fresh, higher track.
		/// </summary>
		private int AniIndex =1;
  		/// <summary>
  		/// The danger colour is applied when a bomb's power reaches 1; resetPower puts the safe
  		/// colour back.
  		/// </summary>
  		private Color ColorBomb_Danger = new Color (0xfa / 255f, 0x41 / 255f, 0x1 / 255f);
		private Color ColorBomb_Safe = new Color (0x5c / 255f, 0x36 / 255f, 0x4 / 255f);

		private int magicPower =0;
        //------------------------------------//

        #region 

        public void ClickedStart()
        {
            // Every type ordered at or after Specail skips click animations; this relies on the
            // enum's order.
            if (ItemType >= M_ItemType.Specail)
            {
                return;
            }
            animation.Play("ClickStart");
            animation.wrapMode = WrapMode.Once;

			// Update watches this flag and switches to the looping "ItemClicked" clip once
			// "ClickStart" has finished.
			isClickStart = true;
		}

		public void ClickedEnd ()
		{
			if (ItemType >= M_ItemType.Specail) {
				return;
			}
			animation.Stop ();
			animation.Play ("ClickEnd");
			animation.wrapMode = WrapMode.Once;
		}

	public void DropItem(int Height)
	{
        isDrop = false;
        resetRotation();
        resetScale();
		
		string animName = "Drop";
		// Height selects a clip from "Drop1" to "Drop9". Outside 1..9 it logs and uses "Drop1".
		// For example, Height 3 plays "Drop3" at 2.5x speed.
		if (Height > 0 && Height < 10) {
			animName += Height;
		} else {
			Debug.Log("drop height out of range!");
			animName += 1;
		}

		animation.Play(animName);
		animation[animName].wrapMode = WrapMode.Once;
        animation[animName].normalizedSpeed = 2.5f;
        // The sorting layer comes from the board row. For example, y = -2 * UnitScale gives row 2.
        M_Functions.SetItemLayer(this.gameObject, Mathf.RoundToInt(m_transform.localPosition.y / M_GamePlay.Instance.UnitScale + 4));
	}


    public void NewItemDrop()
    {
        isDrop = false;
        resetRotation();

        animation.Play("NewItemDrop");
        animation["NewItemDrop"].normalizedSpeed = 4.0f;
        animation.wrapMode = WrapMode.Once;
        M_Functions.SetItemLayer(this.gameObject, Mathf.RoundToInt(m_transform.localPosition.y / M_GamePlay.Instance.UnitScale + 4));

    }

    public void Punch(int n){
		isDrop = false;
		resetRotation ();
		
		animation.Play("Punch1");
		animation.wrapMode = WrapMode.Once;
	}

    public void explosionWave(int n)
    {
		// Stones ignore explosion waves. Otherwise n = 0 plays "ExplosionWave3", n = 1 plays
		// "ExplosionWave2", and any other value plays "ExplosionWave1".
		if (ItemType == M_ItemType.Stone)return;
		string animName = "ExplosionWave1";
        switch (n)
        {
            case 0:
                animName = "ExplosionWave3";
                break;
            case 1:
                animName = "ExplosionWave2";
                break;
            default:
                break;
        }

        isDrop = false;
        resetRotation();
        if (animation != null)
        {
            animation.Play(animName);
        }

        if (animation != null)
        {
            animation.wrapMode = WrapMode.Once;
        }
    }
	
	public void DropingStart(){
		isDrop = true;
		DropingOrSlip (0);
	}
	
	public void StartFiveMarchDance(){
        // AddMagic checks isFiveDance and stops the dance before changing a bottle's animation.
        isFiveDance = true;
		animation = transform.FindChild ("Item").GetComponent<UnityEngine.Animation>();
		try {
			animation.Play("FiveMarchDance");
			animation.wrapMode = WrapMode.Loop;
			// The speed is 5x with a random ±10% spread, so neighbouring items do not move in
			// lockstep.
			animation["FiveMarchDance"].normalizedSpeed = 5f*UnityEngine.Random.Range(0.9f,1.1f);
		} catch (UnityException) {
		 
		}

	}
	
	public void StopFiveMarchDance(){
		animation = transform.FindChild ("Item").GetComponent<UnityEngine.Animation>();
		animation.Play("ItemIdle");
		animation.wrapMode = WrapMode.Once;

		// The "FiveEffect" and "Lighting(Clone)" child effects are destroyed if present. A missing
		// child makes the .gameObject access throw, and the empty catch ignores it.
		try {
			if(m_transform.FindChild ("FiveEffect").gameObject != null){
				Destroy(m_transform.FindChild ("FiveEffect").gameObject);
			}
		} catch {
		}
		try {
			Destroy(m_transform.FindChild ("Lighting(Clone)").gameObject);
		} catch {
		}
	}
	
	public void DropingStart(int n){
		isDrop = true;
		DropingOrSlip (n);
	}
	
	/// <summary>
	/// 1 plays "DropingL", 2 plays "DropingR" and 3 plays "DropingS". Any other value plays plain
	/// "Droping" and resets x1 to the sentinel, so the next Update frame only re-samples position.
	/// </summary>
	private void DropingOrSlip(int n){
		DropState = n;
		animation = transform.FindChild ("Item").GetComponent<UnityEngine.Animation> ();
		string animName = "Droping";
		switch (n) {
		case 1: //L
			animName = animName + "L"; break;
		case 2: //R
			animName = animName + "R"; break;
		case 3: //S:stay
			animName = animName + "S"; break;
		default: //not exist
			x1 = 10000;	break;
		}
		// A 0.1-second cross-fade blends from whatever clip is playing, so changing direction
		// mid-fall does not snap.
		animation.CrossFade(animName,0.1f);
		animation.wrapMode = WrapMode.Loop;
		
	}
	
	public void DropingEnd(){
		isDrop = false;
		resetRotation ();
		// Ending a fall plays the NewItemDrop landing clip at 4x speed.
		NewItemDrop ();
	}
	
	private void resetScale(){
		m_itemTransform.localScale = Vector3.one;
	}
	private void resetRotation(){
		try {
		m_itemTransform.localRotation = Quaternion.identity;
		} catch {
		}
	}
	public void setSquareMarch(){
		BatSprCfg cfg = Vals.Inst.getBatSprCfg(m_Color);
		// The sprite comes from the colour's config in Vals, and the sort order is set to 101.
		m_spriteRenderer.sprite = cfg._sprBase;
        m_spriteRenderer.sortingOrder = 101;
	}

    public void setSprite()
    {
        // Colour maps to sprite index: B 0, G 1, O 2, R 3, V 4, Y 5, Bless 6. Any other colour
        // falls back to index 0, so m_sprites needs at least seven entries.
        int n = 0;
        switch (m_Color)
        {
            case M_ItemColor.Color_B:
                n = 0;
                break;
            case M_ItemColor.Color_G:
                n = 1;
                break;
            case M_ItemColor.Color_O:
                n = 2;
                break;
            case M_ItemColor.Color_R:
                n = 3;
                break;
            case M_ItemColor.Color_V:
                n = 4;
                break;
            case M_ItemColor.Color_Y:
                n = 5;
                break;
            case M_ItemColor.Color_Bless:
                n = 6;
                break;
            default:
                break;
        }
        m_spriteRenderer.sprite = m_sprites[n];
    }

    public int m_Power = 1;

    public void tryChangePower(int n)
    {
        int power = m_Power + n;
        // Bomb boxes take the new power unclamped, so it can reach 0 or below; state_End checks
        // for that. The text turns the danger colour exactly at 1.
        if (ItemType == M_ItemType.BombBox)
        {
            if (m_BombPower == null)
            {
                m_BombPower = transform.FindChild("Power").FindChild("Text").GetComponent<TextMesh>();
            }
            m_Power = power;
            m_BombPower.text = m_Power.ToString();
			if (m_Power==1) {
				m_BombPower.color = ColorBomb_Danger;
				m_BombPower.transform.localScale = Vector2.one;
			}
            return;
        }
        // Non-bomb items clamp power at 1 and pass it on to the corner child's CornerManager. If
        // that child is missing, the empty catch ignores the exception.
        if (power <= 1)
        {
            power = 1;
        }
        m_Power = power;
        try
        {
            m_transform.FindChild("Item").FindChild("Corner(Clone)").GetComponent<CornerManager>().changePower(power);
        }
        catch
        {

        }
    
    }

    public void tryGrow()
    {
        tryChangePower(1);
    }

    //Magic Bottle
    public void setSpecialAnim(M_SpecialAnim m_anim)
    {
		// This local string hides the animation field inside this method. Each case maps to a
		// looping Spine clip, and the bottle cases also set the colour and reset magicPower to 0.
		string animation = null;
        bool loop = true;
        switch (m_anim)
        {
            case M_SpecialAnim.Box:
				animation = "hezi_2_XH";
                break;

            case M_SpecialAnim.Pumpking:
				animation = "nangua_xunhuan";
                break;
			case M_SpecialAnim.PCItem_B:
				animation = "pingzi_xunhuan_lan";			
				m_Color = M_ItemColor.Color_B;
				magicPower=0;
				break;
			case M_SpecialAnim.PCItem_G:
				animation = "pingzi_XH_lv";
				m_Color = M_ItemColor.Color_G;
				magicPower=0;
				break;
			case M_SpecialAnim.PCItem_O:
				animation = "pingzi_xunhuan_cheng";
				m_Color = M_ItemColor.Color_O;
				magicPower=0;
				break;
			case M_SpecialAnim.PCItem_R:
				animation = "pingzi_xunhuan_hong";
				m_Color = M_ItemColor.Color_R;
				magicPower=0;
				break;
			case M_SpecialAnim.PCItem_V:
				animation = "pingzi_xunhuan_lv2";
				m_Color = M_ItemColor.Color_V;
				magicPower=0;
				break;
			case M_SpecialAnim.PCItem_Y:
				animation = "pingzi_xunhuan_huang";		
				m_Color = M_ItemColor.Color_Y;
				magicPower=0;
				break;
            default:
                break;
        }
        m_ItemAnimation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
        m_ItemAnimation.state.SetAnimation(AniIndex++, animation, loop);
        m_ItemAnimation.state.End += state_End;
        m_ItemAnimation.state.Event += state_Event;
    }

    public void BeScoreched()
    {
        m_Color = M_ItemColor.Color_specail_Scoreched;
        if (m_ScorechedSprite != null && m_spriteRenderer != null)
        {
            m_spriteRenderer.sprite = m_ScorechedSprite;
        }
    }

    public Sprite m_ScorechedSprite;
    public Sprite[] m_newSprChange;
    public bool m_batSprChange;


    private bool isNewCreate;
    /// <summary>
    /// Only bomb boxes are set up here. isNew makes the next ChangeBombPower skip one turn. A power
    /// above 1 shrinks the number to 0.8 scale, and a ±5% time scale keeps several bombs from
    /// animating in sync.
    /// </summary>
    public void SetBombBox(int n , bool isNew)
    {
        if (ItemType == M_ItemType.BombBox)
        {
            isNewCreate = isNew;
            m_BombPower = transform.FindChild("Power").FindChild("Text").GetComponent<TextMesh>();
            m_Power = n;
			if (m_Power>1) {
				m_BombPower.transform.localScale = Vector2.one*0.8f;
			}
            origPower = n;
            m_BombPower.text = m_Power.ToString();
            transform.FindChild("Power").FindChild("Text").GetComponent<MeshRenderer>().sortingOrder = 100;
            m_ItemAnimation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
			m_ItemAnimation.state.End += state_End;
			m_ItemAnimation.state.Event += state_Event;

			m_ItemAnimation.state.TimeScale = UnityEngine.Random.Range(0.95f,1.05f);
        }
    }
	
    private void state_Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
		// After BombClearance, events from the closing clip are ignored, so a cleared bomb cannot
		// count down or explode.
		if (isBeenClean) {
			return;
		}

        switch (e.ToString())
        {
            // "shuzi" is the countdown frame and lowers power by one. "UI" ends bombing and flags
            // game over.
            case "shuzi":
                tryChangePower(-1);
                break;
            case "UI":
                M_GamePlay.Instance.isBombing = false;
                LevelManager.Instance.isGameOver = true;
                break;
            case "bushu":
                float unitScale = M_GamePlay.Instance.UnitScale * 1.0f;
                // The cell index is the position divided by UnitScale, plus 4. For example, x = 2
                // * UnitScale and y = -3 * UnitScale clear ItemPool[6, 1]. The magic-bottle clean
                // starts only if it is not already running.
                M_GamePlay.Instance.ItemPool[Mathf.RoundToInt(transform.localPosition.x / unitScale) + 4, Mathf.RoundToInt(transform.localPosition.y / unitScale) + 4] = null;
                 
                if (!M_GamePlay.Instance.isDoMagicBottleChean)
                {
                    M_GamePlay.Instance.doMagicBottleClean();
                }
                break;
            case "baozha":
                float unitScale2 = M_GamePlay.Instance.UnitScale * 1.0f;
                M_GamePlay.Instance.ItemPool[Mathf.RoundToInt(transform.localPosition.x / unitScale2) + 4, Mathf.RoundToInt(transform.localPosition.y / unitScale2) + 4] = null;
                
                if (!M_GamePlay.Instance.isDoMagicBottleChean)
                {
                    M_GamePlay.Instance.doMagicBottleClean();
                }

                break;
            default:
                break;
        }




    }
    private void state_End(Spine.AnimationState state, int trackIndex)
    {
        // Branches on the name of the clip that just finished on that track.
        var m_state = state.GetCurrent(trackIndex).ToString();
        switch (m_state)
        {
			// Worked example with power 2: ChangeBombPower plays this clip, the "shuzi" event
			// lowers power to 1, and here the warning loop "xiangzi_2_XH" starts. On the next
			// turn, power 1 detonates at once through ChangeBombPower. Power at 0 or below starts
			// the explosion entry, sorted at 300 above other items.
			case "xiangzi_1_TZ":
				if (isBeenClean) {
					return;
				}
                if (m_Power <= 0)
                {
					m_itemTransform.GetComponent<MeshRenderer>().sortingOrder=300;
					
					state.SetAnimation (AniIndex++, "xiangzi_BZ_RC" , false);
					m_BombPower.text = string.Empty;
				}
				else if (m_Power == 1)
				{
					state.SetAnimation (AniIndex++, "xiangzi_2_XH", true);
				}
				else
				{
					state.SetAnimation (AniIndex++, "xiangzi_1_XH", true);
				}
				break;

			case "xiangzi_TC":
				Destroy(gameObject);
				break;

			// After the explosion entry, the bomb is destroyed if IfIsDeadBombing is true.
			// Otherwise it keeps looping "xiangzi_BZ_XH" with its number hidden.
			case "xiangzi_BZ_RC":
				if (M_GamePlay.Instance.IfIsDeadBombing())
				{
					Destroy(gameObject);
				}
				else
				{
					state.SetAnimation(AniIndex++, "xiangzi_BZ_XH", true);
					m_BombPower.text = string.Empty;
				} 
				break;

			case "xiangzi_BZ_TC":
				Destroy(gameObject);
				break;

			// Bottle growth step: when a charge clip ends, the next-level loop starts only if no
			// further charge has already arrived. The third charge's clip ends by destroying the
			// bottle.
			case "pingzi_XH_lv_TZ":
				if (magicPower > 1)
				{
					break;
				}
				state.SetAnimation(AniIndex++, "pingzi_XH_lv2",true);
				break;

			case "pingzi_XH_lv2_TZ":
				if (magicPower > 2)
				{
					break;
				}
				state.SetAnimation(AniIndex++, "pingzi_XH_lv3", true);
				break;

			case "pingzi_XH_lv3_TZ":
				Destroy(gameObject);
				break;

            default:
                break;
        }

    }

    public void reSetBombPower()
    {
        m_Power = origPower;
        m_BombPower.text = m_Power.ToString();
		if (m_Power>1) {
			m_BombPower.transform.localScale = Vector2.one*0.8f;
		}
    }

	/// <summary>
	/// A bomb created this turn skips its first countdown. Power above 1 counts down after a short
	/// random delay. Power 1 or below detonates: it lowers the level's bomb count, sets isBombing,
	/// raises the sort order and retags the object.
	/// </summary>
	public void ChangeBombPower()
	{
		if (isNewCreate) {
			isNewCreate = false;
			return;		
		}

		if (m_Power > 1) {
						StartCoroutine(_ChangeBombPower());
				}else{

			LevelManager.Instance.BombsInLevel--;
			M_GamePlay.Instance.isBombing=true;
			m_itemTransform.GetComponent<MeshRenderer>().sortingOrder=300;
			
			m_ItemAnimation.state.SetAnimation(AniIndex++, "xiangzi_BZ_RC" , false);
			m_BombPower.text = string.Empty;
			gameObject.tag = "Item_Bomb";
		}
		
	}

	IEnumerator _ChangeBombPower()
	{
		// A random delay of 0 to 0.25 seconds staggers bombs that count down on the same turn.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0,0.25f));

		m_ItemAnimation.state.SetAnimation(AniIndex++, "xiangzi_1_TZ", false);
		// The sound plays only when isTimeLock returns false for the "BombPowerChange" key.
		if (!Common_Expand.isTimeLock("BombPowerChange",1)) {
			LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.BombPowerChange);
		}
		
		
	}

	private bool isBeenClean;

	/// <summary>
	/// Lowers the bomb count and sets isBeenClean, which makes state_Event and the countdown-end
	/// branch return early. When "xiangzi_TC" ends, state_End destroys the object.
	/// </summary>
	public void BombClearance()
	{
		LevelManager.Instance.BombsInLevel--;

		isBeenClean = true;
		m_ItemAnimation.state.SetAnimation(AniIndex++, "xiangzi_TC", false);
		m_BombPower.text = string.Empty;
	}
	public void CleanBombFrog()
	{
		m_ItemAnimation.state.SetAnimation(AniIndex++, "xiangzi_BZ_TC", false);
	}

	/// <summary>
	/// Restores the safe colour. Power goes back up to origPower only if it had fallen below it,
	/// and is never lowered here.
	/// </summary>
	public void resetPower(){
		m_BombPower.color = ColorBomb_Safe;
		if (m_Power<origPower) {
			m_Power=origPower;
			m_BombPower.text = m_Power.ToString();
		}
		if (m_Power>1) {
			m_BombPower.transform.localScale = Vector2.one*0.8f;
		}

	}

	public void SetMagicBottle()
	{
		m_ItemAnimation = transform.FindChild("Item").GetComponent<SkeletonAnimation>();
		m_ItemAnimation.state.End += state_End;
		m_ItemAnimation.state.Event += state_Event;
		m_ItemAnimation.state.TimeScale = UnityEngine.Random.Range(0.95f,1.05f);
	}

	public void AddMagic()
	{
		// magicPower counts charges. Trace from 0: the first call builds "pingzi_XH_lv_TZ", the
		// second "pingzi_XH_lv2_TZ" and the third "pingzi_XH_lv3_TZ". Calls after the third return
		// early.
		if (magicPower>2) 	{		return;	}
		
		if(isFiveDance) 	{	StopFiveMarchDance ();}
		
		magicPower++;
		var animStr = string.Empty;
		
		var colorEnum = m_Color;
		// Only the green colour gets a clip name. Other colours leave animStr empty, so their
		// power rises without any animation.
		switch (colorEnum)
		{
			case M_ItemColor.Color_G:
				animStr = "pingzi_XH_lv";
				break;
			default:
				break;
		}
		
		
		if (animStr!=string.Empty &&magicPower < 4 )
		{
			animStr += (magicPower>1?magicPower.ToString():string.Empty)+"_TZ"; 
			m_ItemAnimation.state.SetAnimation(AniIndex++, animStr, false);
			// The third charge lifts the bottle 500 sort orders and starts the board-wide
			// magic-bottle clean.
			if (magicPower>2) {
				m_itemTransform.GetComponent<MeshRenderer>().sortingOrder+=500;
				M_GamePlay.Instance.magicBottleClean();
			}

		}

	}

	/// <summary>
	/// True from the second charge onward.
	/// </summary>
	public bool isMagicFull()
	{
		if (magicPower >= 2)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Types strictly after Specail are registered only when isLastState is true. The Contains
	/// check keeps each object in flyItems at most once.
	/// </summary>
	public void waitFlying(bool isLastState)
	{
		if (!isLastState && ItemType > M_ItemType.Specail)
		{
			return;
		}
		
			if(!M_GamePlay.Instance.flyItems.Contains(gameObject)){
				
				M_GamePlay.Instance.flyItems.Add(gameObject);
			}
		
	}

	private bool isFiveDance;

	/// <summary>
	/// Removing a flying item sets gameoverWaitTime to 0.3. The Spine handlers are detached so the
	/// skeleton stops calling into a destroyed component.
	/// </summary>
	private void OnDestroy(){

		if(M_GamePlay.Instance.flyItems.Contains(gameObject)){
			M_GamePlay.Instance.gameoverWaitTime = 0.3f;
            M_GamePlay.Instance.flyItems.Remove(gameObject);
		}
		if(m_ItemAnimation != null){
		m_ItemAnimation.state.End -= state_End;
		m_ItemAnimation.state.Event -= state_Event;
		}
	}
	#endregion
    /// <summary>
    /// Only normal items change their child renderer's order; ResetItemLayer puts it back to 100.
    /// </summary>
    public void SetItemLayer(int new_sortingOrder)
	{
        if (ItemType != M_ItemType.Normal)
        {
            return;
        }
        m_itemTransform.GetComponent<Renderer>().sortingOrder = new_sortingOrder;   
        
	}

    public void ResetItemLayer()
    {
        if (ItemType != M_ItemType.Normal)
        {
            return;
        }
        m_itemTransform.GetComponent<Renderer>().sortingOrder = 100; 
    }

    #region//屎蛋
    
    private GameObject m_DragonNest;
    private GameObject m_DragonEgg;
    private GameObject m_DragonBaby;

    private DragonManager m_DragonManager;

    /// <summary>
    /// Dragon1 shows the egg and nest, Dragon2 shows the egg only, and Dragon3 shows the baby only.
    /// Other colours change nothing.
    /// </summary>
    public void RefreshDragon()
    {
        if(ItemType == M_ItemType.Dragon){
            switch(m_Color)
            {
                case M_ItemColor.Color_Dragon1:
                     m_DragonEgg.SetActive(true);
                     m_DragonBaby.SetActive(false);
                     m_DragonNest.SetActive(true);
                     break;
                case M_ItemColor.Color_Dragon2 :
                      m_DragonEgg.SetActive(true);
                     m_DragonBaby.SetActive(false);
                     m_DragonNest.SetActive(false);
                     break;
                case  M_ItemColor.Color_Dragon3 :
                     m_DragonEgg.SetActive(false);
                     m_DragonBaby.SetActive(true);
                     m_DragonNest.SetActive(false);
                     break;
                default:
                break;
            }
        }
     
    }

    /// <summary>
    /// Level-ups go Dragon1 to Dragon2 to Dragon3, each breaking an egg with a sound. At Dragon3,
    /// DragonCollect is called and the colour is left unchanged. The sort layer is recomputed for
    /// every item type.
    /// </summary>
    public void DragonLevelUp()
    {
        if(ItemType == M_ItemType.Dragon){
            switch(m_Color)
            {
                case M_ItemColor.Color_Dragon1:
                m_Color = M_ItemColor.Color_Dragon2;
                 m_DragonManager.EggBreak(m_DragonBaby.transform.position);
                LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Egg1);
                     RefreshDragon();
                     break;
                case M_ItemColor.Color_Dragon2 :
                m_Color = M_ItemColor.Color_Dragon3;
                m_DragonManager.EggBreak(m_DragonBaby.transform.position);
                LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Egg1);
                  RefreshDragon();
                     break;
                case  M_ItemColor.Color_Dragon3 :
                LevelSounds.Instance.PlayAudio(M_Functions.M_AudioName.Voice_Egg2);
                m_DragonManager.DragonCollect();
                     break;
                default:
                break;
            }
        }
        M_Functions.SetItemLayer(this.gameObject, Mathf.RoundToInt(m_transform.localPosition.y / M_GamePlay.Instance.UnitScale + 4));
         
    }

     /// <summary>
     /// Returns the item to a normal idle state by clearing its type, power and the click, drop and
     /// hint flags.
     /// </summary>
     public void ResetNormalItem()
    {
        ItemType = M_ItemType.Normal;
        AnimState = M_ItemAnimState.stay;
        m_Power = 1;
        isClickStart = false;
        isItemClicked = false;
        isCollectSpecail = false;
        isDrop = false;
        isDroping = false;
        isHintStart = false;
        isHintStop = false;
        isHinting = false;
        index = 0;
        DropState = 0;
    }
    #endregion


    #region 5march
    private bool isHintStart = false;
    private bool isHintStop = false;
    private bool isHinting = false;

    void Update()
    {
        //当处于悬浮转圈圈时，则转圈圈
        if (isClickStart && animation["ClickStart"].normalizedTime >= 1.0f)
        {
            animation.Play("ItemClicked");
            animation.wrapMode = WrapMode.Loop;
            isItemClicked = true;
            isClickStart = false;
        }
        if (isDrop)
        {
            x0 = x1;
            x1 = m_transform.localPosition.x;
            if (x0 == 10000.0f)
            {
                return;
            }
            // Slide detection: a move of more than 8 units in x between frames starts the right
            // (positive) or left slide. For example, x going from 100 to 110 gives 10, which plays
            // "DropingR". Once sliding, a move under 8 returns to "Droping".
            if (DropState == 0 && Mathf.Abs(x1 - x0) > 8)
            {
                if (x1 - x0 > 0)
                {
                    DropingOrSlip(2);
                }
                else
                {
                    DropingOrSlip(1);
                }
            }
            else if (DropState != 0 && Mathf.Abs(x1 - x0) < 8.0f)
            {
                DropingOrSlip(0);
            }
        }
        //提示动画
        if (isHintStart && animation["HintStart"].normalizedTime >= 0.9f)
        {
            animation.CrossFade("HintLoop", 0.05f);
            animation["HintLoop"].normalizedSpeed = 0.7f*UnityEngine.Random.Range(0.98f,1.02f);
            animation["HintLoop"].wrapMode = WrapMode.Loop;
            isHintStart = false;
            isHinting = true;
        }
        if (isHintStop )
        {
			try {
				// Stopping waits until the loop is 90% through, so "HintEnd" joins near the loop's
				// end.
				if(animation["HintLoop"].normalizedTime >= 0.9f){


            animation.CrossFade("HintEnd", 0.03f);
            animation["HintEnd"].wrapMode = WrapMode.Once;
				animation["HintEnd"].normalizedSpeed = 0.75f*UnityEngine.Random.Range(0.95f,1.5f);
            isHintStop = false;

				}
			}
			catch {}
        }
        //提升落下效果
        if (isDroping)
        {
			// The drop speed is read every frame, so changes in gameplay speed apply mid-fall.
			speed = M_GamePlay.Instance.getDropSpeed();

            // Once the item is within 2 units above a waypoint's y, it moves on to the next
            // waypoint. The index stops at the last point.
            if (m_transform.localPosition.y <= paths[index].y + 2)
            {
                index++;
                if (index >= paths.Length)
                {
                    index = paths.Length - 1;
                }
            }
            // Moves along the unit direction to the waypoint by speed * deltaTime. For example,
            // speed 800 at 0.02 seconds per frame moves 16 units.
            m_transform.localPosition += (paths[index] - m_transform.localPosition) / (paths[index] - m_transform.localPosition).magnitude * (speed * Time.deltaTime);
            if (m_transform.localPosition.y <= paths[paths.Length - 1].y + 2)
            {
                m_transform.localPosition = paths[paths.Length - 1];
                isDroping = false;
                // The landing height is the fall distance divided by 160, rounded. For example, a
                // fall from y 480 to 0 gives 3, which plays "Drop3".
                DropItem(Mathf.RoundToInt((localPosY - paths[paths.Length - 1].y) / 160));
                if (isCollectSpecail)
                {
					// Special items of colour specail, Pos1 or Pos2 that were dropped with
					// isSpecail go to SpecialCollect once they land.
					if(m_Color == M_ItemColor.Color_specail ||m_Color == M_ItemColor.Color_specail_Pos1 ||m_Color == M_ItemColor.Color_specail_Pos2 ){
					MoveEffectManager.Instance.SpecialCollect(gameObject,0);
	               }
                  
                }              

            }
        }
    }

    public void droping(Vector3[] Path, bool isSpecail)
    {
        // The start y is kept so the landing height can be computed when the path ends.
        localPosY = transform.localPosition.y;
        isCollectSpecail = isSpecail;
        paths = Path;
        index = 0;
        isDroping = true;
        isDrop = true;
        DropingOrSlip(0);
    }

    public void hint()
    {
        // Specials skip hints. Update moves the hint through HintStart, then HintLoop, then
        // HintEnd.
        if (ItemType >= M_ItemType.Specail )
        {
            return;
        }
        isHintStart = true;
        isHintStop = false;
        animation.Play("HintStart");
        animation["HintStart"].wrapMode = WrapMode.Loop;
		animation["HintStart"].normalizedSpeed = UnityEngine.Random.Range(0.95f,1.05f);
    }

	/// <summary>
	/// After a random delay of up to 0.3 seconds, spawns a pooled effect that follows this item at
	/// offset (0, 5, -0.5) and loops the given clip. It also hides the item's own sprite.
	/// </summary>
	IEnumerator startAnimation(string m_animName)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f,0.3f));
		m_hint = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, Vector2.zero,Quaternion.identity ).gameObject;
		PoolMaster.GetInstance().SetFollowTarget(m_hint.transform,m_transform);
		m_hint.transform.localPosition =new Vector3(0, 5, -0.5f); 
		m_hint.GetComponent<SkeletonAnimation>().state.SetAnimation(0, m_animName, true);
		m_hint.GetComponent<SkeletonAnimation>().timeScale = UnityEngine.Random.Range(0.98f,1.02f);
		m_itemTransform.GetComponent<SpriteRenderer>().enabled = false;
	}

    public void stopAnimaiton()
    {
                // Specials and FiveMarch items are ignored. Otherwise HintLoop is set to play
                // once, and Update plays HintEnd when the loop is near its end.
                if (ItemType >= M_ItemType.Specail )
        {
            return;
        }
        if (ItemType == M_ItemType.FiveMarch)
        {
            return;
        }

        isHintStop = true;
        animation["HintLoop"].wrapMode = WrapMode.Once;
    }

    public bool CanItemMove()
	{
  		float UnitScale = M_GamePlay.Instance.UnitScale;
		// Reads the floor square under the item using the same position / UnitScale + 4 mapping as
		// ItemPool.
		SquareManager sqMag = M_GamePlay.Instance.FloorPool[Mathf.RoundToInt(m_transform.localPosition.x / UnitScale) + 4,
      	   Mathf.RoundToInt(m_transform.localPosition.y / UnitScale) + 4];

		bool isCanMove = sqMag.CanMove;

		return isCanMove;
    }



    #endregion
}
