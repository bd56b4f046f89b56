/*
 * A table cell that shows one cost entry: an item image loaded from the network and the amount as
 * text. Create clones a prefab under a parent at a given anchored position. SetItem then stores
 * the entry and refreshes the cell's scale, image and label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class NDCostCell : dTableViewCell
{
	public Image _imgItem;
	public TextMeshProUGUI _txtCost;

	private NDGift.Type _type;
	private float _scale;
	private string _url;
	private int _amount;
	public int _index = -1;

	#region static function

	public static NDCostCell Create(GameObject original, GameObject parent, Vector2 pos = default(Vector2))
	{
		GameObject create = Instantiate(original) as GameObject;
		NDCostCell cell = create.GetComponent<NDCostCell>();
		RectTransform origTransform = create.transform as RectTransform;
		origTransform.anchoredPosition = pos;
		origTransform.SetParent(parent.transform, false);
		return cell;
	}

	#endregion

	public void SetItem(NDGift.Type type, int index, float scale, string url, int amount)
	{
		_type = type;
		_index = index;
		_scale = scale;
		_url = url;
		_amount = amount;
		transform.localScale = new Vector3(_scale, _scale, 1.0f);
		// The image path is appended to dHttpPost.ASSET_CDN, and the image's current rect size is
		// passed to the loader.
		_imgItem.GetComponent<dSprite>().LoadNetImage(dHttpPost.ASSET_CDN + _url, new Vector2(_imgItem.rectTransform.sizeDelta.x, _imgItem.rectTransform.sizeDelta.y));
		_txtCost.text = _amount.ToString();
	}
}
