/*
 * Sets a helper slot's images from its unlock info: the full image shows once help is received and
 * the head only when the slot is also bought; ChangeImage skips null sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelperManager : MonoBehaviour {

	public Image m_Image_Helper;

	public Image m_Image_Head;
	public Image m_Image_Full;

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetHelper(M_MapUnlockHelperInfo m_MapUnlockInfo)
	{
		if(!m_MapUnlockInfo.isGetHelp)
		{		
			m_Image_Full.enabled = false;
			m_Image_Head.enabled = false;
		}
		else
		{
			m_Image_Full.enabled = true;
			if(m_MapUnlockInfo.isBought)
			{
				m_Image_Head.enabled = true;
			}
			else
			{
				m_Image_Head.enabled = false;
			}
		}
	}
	
	void ChangeImage(Sprite m_HeadImage)
	{
		if(m_HeadImage != null)
		{			
			m_Image_Helper.sprite = m_HeadImage;
		}
	}
}
