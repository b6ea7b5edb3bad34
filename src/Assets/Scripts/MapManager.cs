/*
 * Measures distances between grid cells through a singleton that other code reaches via Instance.
 * Start copies UnitScale from M_GamePlay, so pixel-based checks depend on Start having run.
 */
using UnityEngine;

public class MapManager : MonoBehaviour {

	public static MapManager Instance = null;

	private M_GamePlay m_gamePlay = null;

	//거리 측정 시 사용
	private float UnitScale = 0;

	private void Awake(){
		
		Instance = this;
		
		m_gamePlay = M_GamePlay.Instance;

	}

	// Use this for initialization
	void Start () {
		
		UnitScale = M_GamePlay.Instance.UnitScale;
		
	}
	
	// Update is called once per frame
	void Update () {
	}

	//픽셀로 비교
	public int checkDistanceByPixel(Vector2 pos1, Vector2 pos2){
		
		// Dividing by UnitScale turns pixel positions into cell indices before the index distance
		// is taken.
		return checkDistanceByIndex(pos1 / UnitScale, pos2 / UnitScale);
		
	}

	//인덱스로 비교
	public int checkDistanceByIndex(Vector2 pos1, Vector2 pos2){
		
		// Manhattan distance with each axis rounded separately, e.g. (0,0) to (2,3) gives 5.
		return Mathf.RoundToInt(Mathf.Abs(pos2.x - pos1.x))
			+ Mathf.RoundToInt(Mathf.Abs(pos2.y - pos1.y));
		
	}

	public int checkLongDistanceByIndex(Vector2 pos1, Vector2 pos2){
		
		int distX = Mathf.RoundToInt(Mathf.Abs(pos2.x - pos1.x));
		int distY = Mathf.RoundToInt(Mathf.Abs(pos2.y - pos1.y));
		int distTarget = 0;
		
		if(distX > distTarget)
			distTarget = distX;
		if(distY > distTarget)
			distTarget = distY;
		
		// A diagonal tie counts one more, so (0,0) to (2,2) gives 3 while (0,0) to (2,1) gives 2.
		if(distX == distY)
			distTarget++;
		
		return distTarget;
		
	}

	/// <summary>
	/// Plain larger-axis distance without the tie bonus: (0,0) to (2,2) gives 2.
	/// </summary>
	public int checkNearbyDistanceByIndex(Vector2 pos1, Vector2 pos2){
		
		int distX = Mathf.RoundToInt(Mathf.Abs(pos2.x - pos1.x));
		int distY = Mathf.RoundToInt(Mathf.Abs(pos2.y - pos1.y));
		int distTarget = 0;
		
		if(distX > distTarget)
			distTarget = distX;
		if(distY > distTarget)
			distTarget = distY;
		
		return distTarget;
		
	}
}
