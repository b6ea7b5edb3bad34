using UnityEngine;
using System.Collections;

public class TestFB : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine(findTex());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator findTex() {
		WWW www = new WWW ("https://images.example/profile/sample_200x200.jpg");
		yield return www;
		
		// Read the texture before Dispose, because the request is released right after.
		Texture2D m_tex = www.texture;
		www.Dispose();
		yield return m_tex;
		
		GetComponent<MeshRenderer>().material.mainTexture = m_tex;
	}
}
