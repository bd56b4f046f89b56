using System.Collections;
using UnityEngine;

public enum dAssetType
{
	MODEL,
	THUMB,
	SONG,
	NOTE
}

// 에셋 CDN 에서 받는 에셋. file 은 "번들" 또는 "번들|에셋이름", URL 은 ASSET_CDN + 번들[/에셋이름].
// 로딩이 끝나면 (실패해도) observer 에 REFRESH 를 알린다. 실패하면 Bundle 은 null.
public class dAsset<T> where T : Object
{
	dAssetType _type;
	string _file;
	T _bundle;

	public dAsset(dAssetType type, string file, int version)
	{
		_type = type;
		_file = file;
	}

	public T Bundle
	{
		get { return _bundle; }
	}

	public void LoadAsync(dComponent observer)
	{
		dTimer.Runner.StartCoroutine(load(observer));
	}

	IEnumerator load(dComponent observer)
	{
		// A loaded bundle is reused. A frame is still yielded, so the observer is always notified
		// after this call returns.
		if (_bundle == null)
		{
			// '|' becomes '/', so "pack|item" is fetched from ASSET_CDN + "pack/item".
			WWW www = new WWW(dHttpPost.ASSET_CDN + _file.Replace('|', '/'));
			yield return www;
			if (string.IsNullOrEmpty(www.error))
				_bundle = fromWWW(www);
			www.Dispose();
		}
		else
		{
			yield return null;
		}
		if (observer != null)
			observer.Notify(dComponent.Notification.REFRESH, this);
	}

	// 노트, 이미지, 사운드는 받은 내용으로, 모델은 이름만 가진 에셋으로 만든다.
	T fromWWW(WWW www)
	{
		// The name is the text after the last '|', or the whole file when there is none, because
		// LastIndexOf returns -1 and the start becomes 0.
		string name = _file.Substring(_file.LastIndexOf('|') + 1);
		Object asset;
		if (_type == dAssetType.NOTE)
			asset = new TextAsset(www.bytes);
		else if (_type == dAssetType.SONG)
			asset = www.GetAudioClip();
		else if (_type == dAssetType.THUMB)
			asset = www.texture;
		else
			asset = Resources.Load(name, typeof(T));
		if (asset != null)
			asset.name = name;
		// as T yields null when the made asset is not a T, and Bundle then stays null.
		return asset as T;
	}

	public void UnloadAsset()
	{
		_bundle = null;
	}
}
