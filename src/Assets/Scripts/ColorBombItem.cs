using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ColorLefts has six slots, matching the starting ColorCount of six.
/// </summary>
public class ColorBombItem
{
	//컬러 폭탄 객체
	public GameObject Bomb_Go = null;
	//컬러 폭탄 위치
	public Vector2 Bomb_Pos = Vector2.zero;
	//터지는 그릇 리스트
	public List<Vector2> Destroy_PosList = new List<Vector2>();
	//조각난 컬러 객체
	public M_ItemColor[] ColorLefts = new M_ItemColor[6];
	//터저야 하는 개수
	public int ColorCount = 6;
}
