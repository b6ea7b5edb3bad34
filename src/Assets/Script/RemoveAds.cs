using UnityEngine;

public class RemoveAds : MonoBehaviour {
	GameObject Button_Close;
	GameObject Button_Buy;
	
	Transform m_transform;
	
	ShopManager m_shopManager;

	bool isEnd = false;
	
	// Use this for initialization
	void Start () {
		// The nested "Scaler" child is looked up twice; both buttons sit under that inner object,
		// and it is also what slides in and out.
		m_transform = transform.FindChild("Scaler").FindChild("Scaler");
		Button_Close = m_transform.FindChild ("Button_Close").gameObject;
		Button_Buy = m_transform.FindChild("Background_Level").FindChild("Buy").gameObject;
		
		addListener (Button_Close);
		addListener (Button_Buy);


		UIMovement.GetInstance().UI_MoveIn(m_transform.gameObject);
	}
	
	public void SetShopManager(ShopManager shop){
		m_shopManager = shop;
	}

	void addListener(GameObject m_obj){
		EventTriggerListener.Get (m_obj).onClick = OnButtonClick;
	}

	void OnButtonClick(GameObject go){
		// The click sound plays before the isEnd check, so taps after the panel has closed still
		// make a sound but do nothing else.
		Glb<CommonCode.SndMgr>.Inst.playSnd(Vals.Inst._sndList._btnClick.loaded, -1f, 1f);

		if (isEnd)
			return;

		if (go == Button_Close) {
			// Setting isEnd before the move-out makes any further taps during the exit animation
			// return early.
			isEnd = true;

			UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
		} else if (go == Button_Buy) {

            // When isTimeLock reports the "ads" key as locked, this tap is dropped without
            // starting a purchase.
            if (Common_Expand.isTimeLock("ads", 3f)) {
                return;
            }

			Glb<Aux_UnityAndroid>.Inst.iapBuy(Aux_UnityAndroid.product_noads, () => {
				M_GameData.SetIsPlayAds(false);
				//隐藏首页插屏广告
				Glb<Aux_UnityAndroid>.Inst.cancelAdInterHome();

				Glb<Aux_UnityAndroid>.Inst.umengPay(Aux_UnityAndroid.product_noads);
				
				// The shop is found by its instantiated name, so its ads button only refreshes if
				// a "Shop(Clone)" object exists.
				GameObject obj = GameObject.Find ("Shop(Clone)");
				if (obj != null) {
					obj.GetComponent<ShopManager>().refreshAdsBtn();
				}
				isEnd = true;
				
				UIMovement.GetInstance().UI_MoveOut(m_transform.gameObject);
			}, null);

		}
	}

}
