/*
 * Starts the idle animation with a clamped drop state prepared on layer 10 but disabled, then
 * counts down two seconds each cycle to re-enable that state, and logs every new highest local Y.
 */
using UnityEngine;

public class Items : MonoBehaviour {

	private Animation animation;
	private float maxY;
	AnimationState Drop1;
	float time = 2f;
	// Use this for initialization
	void Start () {
		animation = GetComponent<Animation>();
		Drop1 = animation ["ItemDrop 1"];
		Drop1.layer = 10;
	
		Drop1.wrapMode = WrapMode.ClampForever;
		Drop1.enabled = false;
		Drop1.weight = 1;
		
		animation.Play ("ItemIdle");
		Drop1.normalizedTime = -1;
	}
	// Update is called once per frame
	void Update () {
		if (transform.localPosition.y > maxY) {
			maxY = transform.localPosition.y;
			Debug.Log(maxY);
		}
		time -= Time.deltaTime;
		if(time<0){
			Drop1.enabled = true;
			time = 2;
		}
	}
}
