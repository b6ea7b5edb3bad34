/*
 * Shows one blood unit as a "full" child image over the root image. damageIt and fillBlood set
 * isDamaged right away and spawn a pooled effect with a loss or add animation, passing this
 * component along. Only _DoDamage and _DoFill switch the image itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodManager : MonoBehaviour {
    public bool isDamaged;

    private Image Ring;
    private Image m_Blood;
	// Use this for initialization
	void Start () {
        // Start also shrinks the whole marker to 85% of its size.
        m_Blood =  transform.FindChild("full").GetComponent<Image>();
        transform.localScale = Vector2.one * 0.85f;
    }

    public void SetSkillBlood(bool isSkillBlood)
    {
        // The root image shows only for skill blood; turning it off keeps whatever sprite "full"
        // has.
        GetComponent<Image>().enabled = isSkillBlood;
        if (isSkillBlood)
        {
            transform.FindChild("full").GetComponent<Image>().sprite = m_skillBloodSprite;
        }
    }
    public Sprite m_skillBloodSprite;


    // Update is called once per frame
    void Update () {
	
	}

    public void damageIt()
    {
        isDamaged = true;
        PoolItem m_poolitem = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, transform.position, Quaternion.identity);
        GameObject _explosion = m_poolitem.gameObject;
        _explosion.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.Boss_LossBlood, this);
        // Sorting order 300 draws the effect above renderers with a lower order.
        _explosion.GetComponent<MeshRenderer>().sortingOrder = 300;
    }

    public void _DoDamage()
    {
        // Looks the image up again if this runs before Start has cached it.
        if(m_Blood == null)
        {
            m_Blood = transform.FindChild("full").GetComponent<Image>();
        }
        m_Blood.enabled = false;
    }

    public void fillBlood()
    {
        isDamaged = false;
        PoolItem m_poolitem = PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, transform.position, Quaternion.identity);
        GameObject _explosion = m_poolitem.gameObject;
        _explosion.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.Boss_AddBlood, this);
        _explosion.GetComponent<MeshRenderer>().sortingOrder = 300;
    }

    public void _DoFill()
    {
        m_Blood.enabled = true;
    }
}
