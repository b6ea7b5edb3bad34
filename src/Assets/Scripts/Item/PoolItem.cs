//Holds an item spawned by PoolMaster (a Transform) and gives its GameObject.
using UnityEngine;

public class PoolItem
{
	Transform _trans;

	public GameObject gameObject
	{
		get { return _trans.gameObject; }
	}

	public static implicit operator PoolItem(Transform trans)
	{
		PoolItem item = new PoolItem();
		item._trans = trans;
		return item;
	}
}
