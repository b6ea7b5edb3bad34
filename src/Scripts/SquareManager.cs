/*
 * Holds one board square's state and turns it into visibility, sprites and a set of movement
 * flags. Other code calls setState, or the stepwise helpers cleanBlock and cleanLock, and each
 * call rewrites isEmpty, isBlocked, CanMove, isFrozen and isLock together from the chosen state.
 * The boss helpers mark a square as boss-occupied by switching it to BossBlock, and switch it back
 * to Normal later. Start must run first so the upper and lower renderers are found on the "Upper"
 * and "Lower" children.
 */
using UnityEngine;
using DG.Tweening;

public class SquareManager : MonoBehaviour {
	/// <summary>
	/// Changes go through setState so that the flags below stay in step with this value.
	/// </summary>
	public M_SquareState SquareState = M_SquareState.Normal;
	public GameObject[] m_Blocks;
	/// <summary>
	/// Frozen states read entries 0 to 3, MagicGrass reads entry 5 and the cookie states read
	/// entries 6 and 7, so the array needs at least eight sprites.
	/// </summary>
	public Sprite[] m_lowerSprites;

	Transform m_transform;
	public SpriteRenderer m_upperSpriteRender;
	public SpriteRenderer m_lowerSpriteRender;
	public SpriteRenderer m_lowerSpriteRender2;
	/// <summary>
	/// These flags are outputs of setState, and most cases assign all of them, so setting one by
	/// hand is overwritten by the next state change.
	/// </summary>
	public bool CanMove = true;
	public bool isEmpty;
	public bool isLock;
	public bool isBlocked;
	public bool isFrozen;
	public bool isBossHurtPosition;
	public bool isBossPosition;
	public bool isModGrow;
	// Use this for initialization
	void Start () {
		m_transform = transform;
		m_transform.localScale = Vector3.one;
		// FindChild looks only at direct children, and these lookups replace whatever renderers
		// were assigned in the Inspector.
		m_upperSpriteRender = m_transform.FindChild("Upper").GetComponent<SpriteRenderer>();
		m_lowerSpriteRender = m_transform.FindChild("Lower").GetComponent<SpriteRenderer>();
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Sets the state, shows or hides the square and fills in the flags for that state; for example
	/// Frozen2 shows the lower renderer with sprite 1 and leaves the square movable but frozen.
	/// </summary>
	public void setState(M_SquareState newState)
	{
		// ItemNull is stored as Normal, so it is never kept as a state and never takes the hidden
		// path below.
		if (newState == M_SquareState.ItemNull) {
			SquareState = M_SquareState.Normal;
		} else {
			SquareState = newState;
		}
		// Any state at or after PassObj_Bossin in the enum's order hides the square and returns
		// early, so the order of the enum members decides which states take this path.
		if(SquareState >= M_SquareState.PassObj_Bossin){
			gameObject.SetActive(false);
			isEmpty = true;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			return;
		}
		// Reactivates the object, which a hidden or Empty state may have switched off.
		gameObject.SetActive(true);
		switch(SquareState)
		{
		case M_SquareState.Normal:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = false;
			isLock = false;
			break;
		// The three lock levels give identical flags and renderers; only the stored state, which
		// cleanLock reads, tells them apart.
		case M_SquareState.Lock1:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = true;
			break;
		case M_SquareState.Lock2:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = true;
			break;
		case M_SquareState.Lock3:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = true;
			break;
		case M_SquareState.Frozen1:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[0];
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Frozen2:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[1];
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Frozen3:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[2];
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Frozen4:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[3];
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Cookie1:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[6];
			// Cookie states reset the lower renderer's scale to one, which the frozen cases leave
			// as it is.
			m_lowerSpriteRender.transform.localScale = Vector3.one;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Cookie2:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[7];
			m_lowerSpriteRender.transform.localScale = Vector3.one;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		// Empty hides the object here even though it already passed the SetActive(true) above.
		case M_SquareState.Empty:
			gameObject.SetActive(false);
			isEmpty = true;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Block1:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Block2:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Block3:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Boss:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.BossBlock:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		// Uses the second lower renderer instead of a sprite from m_lowerSprites, and counts as
		// frozen while staying movable.
		case M_SquareState.ScorchedPlace:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = true;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = true;
			isLock = false;
			break;
		case M_SquareState.Book1:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Book2:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.Book3:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.SantaGift:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.MagicGrass:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = true;
			m_lowerSpriteRender.sprite = m_lowerSprites[5];
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = false;
			CanMove = true;
			isFrozen = false;
			isLock = false;
			break;
		case M_SquareState.ColorBomb:
			m_upperSpriteRender.enabled = false;
			m_lowerSpriteRender.enabled = false;
			m_lowerSpriteRender2.enabled = false;
			isEmpty = false;
			isBlocked = true;
			CanMove = false;
			isFrozen = false;
			isLock = false;
			break;
		// A state with no case keeps the state value but leaves the renderers and flags as they
		// were, apart from the object being made active.
		default:
			break;
		}
	}
	/// <summary>
	/// Marks the square as boss-occupied and turns it into a BossBlock, which blocks movement.
	/// </summary>
	public void setBossPosition(){
		isBossPosition = true;
		switch (SquareState) {
		case M_SquareState.Lock1:
			// A lock square's "Lock(Clone)" child is destroyed first; if no such child exists the
			// exception from the missing lookup is swallowed and the method carries on.
			try{
				GameObject.Destroy(transform.FindChild("Lock(Clone)").gameObject);
			}catch{

			}
			break;
		default:
			break;
		}
		setState (M_SquareState.BossBlock);
	}
	/// <summary>
	/// Only acts on squares flagged by setBossPosition, and always restores Normal rather than the
	/// state the square had before.
	/// </summary>
	public void resetBossPosition(){
		if (isBossPosition) {
			Debug.Log("reset a boss pos:"+transform.localPosition);
			isBossPosition = false;
			setState (M_SquareState.Normal);
		}
	}
	/// <summary>
	/// Only records the flag; it changes no state or renderer.
	/// </summary>
	public void setBossHurtPosition(){
		isBossHurtPosition = true;
	}
	public void resetBossHurtPosition(){
		if (isBossHurtPosition) {
			isBossHurtPosition = false;
		}
	}

	/// <summary>
	/// Sets the upper renderer's local depth to n minus 9; for example n = 3 gives z = -6.
	/// </summary>
	public void setPositionZ(int n)
	{
		Vector3 tmp = m_upperSpriteRender.transform.localPosition;
		tmp.z = -9 + n;
		m_upperSpriteRender.transform.localPosition = tmp;
	}


	/// <summary>
	/// Lowers a block or book by one level per call, so Block3 needs three calls to reach Normal;
	/// other states are left unchanged.
	/// </summary>
	public void cleanBlock()
	{
		switch (SquareState) {
		case M_SquareState.Block3:
			setState(M_SquareState.Block2);break;
		case M_SquareState.Block2:
			setState(M_SquareState.Block1);break;
		case M_SquareState.Block1:
			setState(M_SquareState.Normal);break;
		case M_SquareState.Book3:
			setState(M_SquareState.Book2);break;
		case M_SquareState.Book2:
			setState(M_SquareState.Book1);break;
		case M_SquareState.Book1:
			setState(M_SquareState.Normal);break;
		default:
			break;
		}
	}
	/// <summary>
	/// Lowers a lock by one level per call, in the same way, from Lock3 through Lock2 and Lock1 to
	/// Normal.
	/// </summary>
	public void cleanLock()
	{
		switch (SquareState) {
		case M_SquareState.Lock3:
			setState(M_SquareState.Lock2);break;
		case M_SquareState.Lock2:
			setState(M_SquareState.Lock1);break;
		case M_SquareState.Lock1:
			setState(M_SquareState.Normal);break;
		default:
			break;
		}
	}
	/// <summary>
	/// Shows the lower renderer with whatever sprite it last held, without changing the state or
	/// the flags.
	/// </summary>
	public void setModGrow()
	{
		isModGrow = true;
		m_lowerSpriteRender.enabled = true;
	}
}
