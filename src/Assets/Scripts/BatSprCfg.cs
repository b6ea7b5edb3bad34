//Sprites of a bat (square march item) of one colour: resting, and the three flying frames.
using UnityEngine;

[System.Serializable]
public class BatSprCfg
{
	public Sprite _sprBase;
	/// <summary>
	/// Three frames by default; Inspector data can change this length.
	/// </summary>
	public Sprite[] _sprList = new Sprite[3];
}
