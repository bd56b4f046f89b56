/*
 * Base data object that counts references and keeps a list of dComponent observers. NotifyRefresh
 * sends REFRESH to each live observer, and once Release drives the count below zero, NotifyDestroy
 * sends DESTROY and then clears and drops the list. Subclasses fill in both Init and SetValue from
 * JSON. Init(NDData) only stores another data object in _constData.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;


/// <summary>
/// Decorator Patternの元となるデータクラス。各データを継承して使用する。
/// </summary>
public abstract class NDData
{
	private int _retainCount = 0;
	private List<dComponent> _components = new List<dComponent>();
	protected NDData _constData = null;


	/// <summary>
	/// データの参照カウントを取得する
	/// </summary>
	public int RetainCount
	{
		get { return _retainCount; }
	}

	/// <summary>
	/// 参照数を増加する。各データのルートデータを参照
	/// </summary>
	public virtual void Retain()
	{
		_retainCount++;
	}

	/// <summary>
	/// 参照数を減らし、ゼロ未満の場合自身の参照を破棄する。各データのルートデータを参照
	/// </summary>
	public virtual bool Release()
	{
		// The count starts at zero, so destruction fires one step past zero. With no Retain, the
		// first Release gives -1 and notifies; after two Retains, it is the third Release that
		// does.
		_retainCount--;

		if (_retainCount < 0)
		{
			NotifyDestroy();
			return true;
		}

		return false;
	}

	public abstract void Init(JObject json);

	public virtual void Init(NDData data)
	{
		_constData = data;
	}
	/// <summary>
	/// 値の初期化
	/// </summary>
	public abstract void SetValue(JObject json);

	/// <summary>
	/// 参照中の監視者を追加する
	/// </summary>
	public void AddComponent(dComponent component)
	{
		// Comparing by reference keeps each observer in the list once, so adding the same
		// component again does nothing.
		foreach (var com in _components)
		{
			if (component == com)
				return;
		}

		_components.Add(component);
	}

	/// <summary>
	/// 参照中の監視者を削除する
	/// </summary>
	public void RemoveComponent(dComponent component)
	{
		if (_components != null)
			_components.Remove(component);
	}

	/// <summary>
	/// 参照中の監視者全てを消す
	/// </summary>
	public void ClearComponent()
	{
		if (_components != null)
			_components.Clear();
	}

	/// <summary>
	/// 参照物の破棄を各処理に通知する
	/// </summary>
	public virtual void NotifyDestroy()
	{
		foreach (var p in _components)
		{
			if (p != null && !p.IsDestroyed())
				p.Notify(dComponent.Notification.DESTROY, this);
		}

		_components.Clear();
		_components = null;
	}

	public void NotifyRefresh()
	{
		foreach (var p in _components)
		{
			if (p != null && !p.IsDestroyed())
				p.Notify(dComponent.Notification.REFRESH, this);
		}
	}

	public int ComponentsCount
	{
		get { return _components.Count; }
	}
}
