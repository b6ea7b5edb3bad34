//A float range.
using UnityEngine;

[System.Serializable]
public struct ValMinMax
{
	public float _min;
	public float _max;

	public ValMinMax(float min, float max)
	{
		_min = min;
		_max = max;
	}

	public float Dis
	{
		// Width of the range; it is negative when _max is below _min.
		get { return _max - _min; }
	}

	public float RandVal
	{
		// The float overload of Random.Range, which can return either bound.
		get { return Random.Range(_min, _max); }
	}
}
