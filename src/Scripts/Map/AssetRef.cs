//An asset named by its path under Resources, loaded the first time it is asked for.
using UnityEngine;

[System.Serializable]
public class AssetRef<T> where T : Object
{
	public string _path;
	T _loaded;

	public AssetRef(string path)
	{
		_path = path;
	}

	public T loaded
	{
		get
		{
			if (_loaded == null) _loaded = Resources.Load<T>(_path);
			return _loaded;
		}
	}
}

[System.Serializable]
public class AudioRef : AssetRef<AudioClip>
{
	public AudioRef(string path) : base(path)
	{
	}
}

[System.Serializable]
public class PrefabRef : AssetRef<GameObject>
{
	public PrefabRef(string path) : base(path)
	{
	}
}
