/*
 * Shows an item's power number as a corner badge. setCorner adds to the item's ItemManager power,
 * writes the text and parents the badge under the item's "Item" child at a fixed offset.
 * changePower only updates the text.
 */
using UnityEngine;

public class CornerManager : MonoBehaviour {
	
	private Transform m_transform;
	// Use this for initialization
	void Start () {
		m_transform = transform;
		
		// Draws the text at the same sorting order as the badge sprite.
		m_transform.FindChild ("CornerText").GetComponent<MeshRenderer> ().sortingOrder = GetComponent<SpriteRenderer> ().sortingOrder;
	}

	public void setCorner(GameObject m_item , int n)
	{
		// For example, power 3 with n = 2 becomes 5 and uses character size 7; 12 uses size 5 to
		// fit two digits.
		int new_power = n + m_item.GetComponent<ItemManager> ().m_Power;
		
		m_item.GetComponent<ItemManager> ().m_Power = new_power;
		
		// Set here so the method works even if it runs before Start.
		m_transform = transform;
		
		Transform corner_text = m_transform.FindChild ("CornerText");
		
		corner_text.GetComponent<TextMesh>().text = new_power.ToString();
		
		Vector3 new_position = new Vector3 (40f,-56f,-.5f);
		
		
		if (new_power < 10) {
			corner_text.GetComponent<TextMesh>().characterSize = 7;
			
		} else {
			corner_text.GetComponent<TextMesh>().characterSize = 5;
		}
		
		GameObject item_img = m_item.transform.FindChild ("Item").gameObject;
		
		m_transform.parent = item_img.transform;
		
		m_transform.localPosition = new_position;
	}

	public void changePower(int newPower)
	{
		Transform corner_text = m_transform.FindChild ("CornerText");
		corner_text.GetComponent<TextMesh>().text = newPower.ToString ();
		
		// At power 1 or below the badge removes itself; m_Power on the item is not changed here.
		if (newPower <= 1)
		{
			Destroy (this.gameObject);	
		}
		else if (newPower < 10) {
			corner_text.GetComponent<TextMesh>().characterSize = 7;
			
		} else {
			corner_text.GetComponent<TextMesh>().characterSize = 5;
		}
	}
}
