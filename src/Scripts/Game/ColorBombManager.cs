//Colour bomb on the board: one piece per colour to clear; when M_GamePlay starts it, it bursts and calls back ColorBombStart.
using UnityEngine;
using DG.Tweening;

public class ColorBombManager : MonoBehaviour
{
	ColorBombItem _bomb;
	Transform[] _pieces;

	public void InitBomb(ColorBombItem bomb)
	{
		_bomb = bomb;
		_pieces = new Transform[bomb.ColorLefts.Length];
		for (int i = 0; i < _pieces.Length; ++i)
		{
			_pieces[i] = transform.FindChild("Color" + i);
			_pieces[i].gameObject.SetActive(bomb.ColorLefts[i] != M_ItemColor.Color_Null);
		}
	}

	public void CleanColor(int index, bool isLast)
	{
		_pieces[index].gameObject.SetActive(false);
	}

	public void BombStart()
	{
		transform.DOScale(1.3f, 0.3f).OnComplete(() =>
		{
			M_GamePlay.Instance.ColorBombStart(_bomb.Bomb_Pos);
			Destroy(gameObject);
		});
	}
}
