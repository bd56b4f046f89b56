/*
 * Plays a full-screen result animation after a costume enchant or evolve, and closes it on a tap
 * once the animation says it has finished. SetAni fills two reusable item cells, picks the banner
 * text and gradient, fires the "run" trigger and registers a step callback on _dAni. In that
 * callback, step 1 shows the next-item cell, step 2 plays the enchant sound and step 0 sets
 * _isFinish. OnPointerDown ignores taps until _isFinish is true, then hides the layer, removes the
 * view and fires AniCallBack once. IsGrate must be set before SetAni, because only SetAni reads
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class NDAvatarAnimation : NDView, IPointerDownHandler
{
	public enum AnimationType
	{
		EVOLVE = 0,
		ENCHANT = 1
	}

	public delegate void didAniCallBack();
	public didAniCallBack AniCallBack { get; set; }

	[Space(5)]
	public GameObject _layerEnchant;
	public Animator _animatorEnchant;
	public dAnimation _dAni;
	public TextMeshProUGUI _txtEnchant;

	[Space(10)]
	public GameObject _itemCell;
	public GameObject _itemObj;

	/// <summary>
	/// Chooses between the "Stylish!" and "Very Stylish!" banner for ENCHANT; EVOLVE does not read
	/// it.
	/// </summary>
	private bool _isGreat;

	private AnimationType _aniType;
	/// <summary>
	/// SetAni sets this false and only animation step 0 sets it true, so taps made before the
	/// animation ends do nothing.
	/// </summary>
	private bool _isFinish;

	private NDItemCell _selectCell;
	private NDItemCell _nextCell;

	public bool IsGrate
	{
		set { _isGreat = value; }
	}

	#region NDView
	public override void OnCreate()
	{
		_aniEnable = false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_layerEnchant = null;
		_animatorEnchant = null;
		_dAni = null;
		_txtEnchant = null;
        _itemCell = null;
        _itemObj = null;
        _selectCell = null;
		_nextCell = null;
		AniCallBack = null;
	}
	#endregion

	public void SetAni(AnimationType aniType, NDCostume item, NDCostume nextItem)
	{
		_isFinish = false;
		_aniType = aniType;

		// Cells are instantiated on the first call only and reused later. They are parented under
		// _itemObj at the origin with worldPositionStays false, so the anchored position holds
		// under the new parent.
		if (_selectCell == null)
		{
			GameObject itemObj = Instantiate(_itemCell);
			_selectCell = itemObj.GetComponent<NDItemCell>();
			RectTransform rect = itemObj.transform as RectTransform;

			rect.anchoredPosition = new Vector2(0, 0);
			rect.SetParent(_itemObj.transform, false);
		}

		_selectCell.SetItem(NDItemCell.CellType.NONE, 0, 1.64f, item);
		_selectCell.SetInfoClear();
		_selectCell.gameObject.SetActive(true);

		if (_nextCell == null)
		{
			GameObject itemObj = Instantiate(_itemCell);
			_nextCell = itemObj.GetComponent<NDItemCell>();
			RectTransform rect = itemObj.transform as RectTransform;

			rect.anchoredPosition = new Vector2(0, 0);
			rect.SetParent(_itemObj.transform, false);
		}

		_nextCell.SetItem(NDItemCell.CellType.NONE, 0, 1.64f, nextItem);
		_nextCell.SetInfoClear();
		// Stays hidden until animation step 1 shows it next to the current cell.
		_nextCell.gameObject.SetActive(false);

		VertexGradient grandient = new VertexGradient();

        switch (aniType)
		{
			case AnimationType.ENCHANT:
				{
					if (!_isGreat)
					{
						_txtEnchant.text = "Stylish!";
						grandient = new VertexGradient(new Color32(255, 208, 54, 255), new Color32(255, 209, 58, 255), new Color32(255, 164, 0, 255), new Color32(255, 164, 0, 255));
					}
					else
					{
						_txtEnchant.text = "<size=85%>Very</size>\n Stylish!";
						grandient = new VertexGradient(new Color32(84, 248, 255, 255), new Color32(79, 255, 255, 255), new Color32(0, 156, 219, 255), new Color32(0, 157, 221, 255));
					}

					_txtEnchant.colorGradient = grandient;
					_layerEnchant.SetActive(true);
					_animatorEnchant.SetTrigger("run");
				}
				break;
			case AnimationType.EVOLVE:
				{
					_txtEnchant.text = "RESTYLE!";
					grandient = new VertexGradient(new Color32(247, 111, 255, 255), new Color32(253, 113, 225, 255), new Color32(164, 54, 255, 255), new Color32(158, 49, 255, 255));

					_txtEnchant.colorGradient = grandient;
					_layerEnchant.SetActive(true);
					_animatorEnchant.SetTrigger("run");
				}
				break;
		}

		// Replaces any earlier handler, so only the cells filled by the latest SetAni are driven.
		_dAni.AniCallBack = (step) =>
		{
			switch (step)
			{
				case 0:
					{
						_isFinish = true;
					}
					break;
				case 1:
					{
						_selectCell.gameObject.SetActive(true);
						_nextCell.gameObject.SetActive(true);
					}
					break;
				case 2:
					{
						NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.ENCHANT);
					}
					break;
			}
		};
	}

	#region IPointerDownHandler
	public void OnPointerDown(PointerEventData eventData)
	{
		if (_isFinish)
		{
			_layerEnchant.SetActive(false);

			Color color = _txtEnchant.color;
			// Only alpha is set to zero and RGB is kept; the gradient from SetAni is left as it
			// is.
			_txtEnchant.color = new Color(color.r, color.g, color.b, 0);

			RemoveView();
			if (AniCallBack != null)
			{
				AniCallBack();
				// Cleared after the call so a second tap cannot call it again.
				AniCallBack = null;
			}
		}
	}
	#endregion
}
