/*
 * Loads a costume's asset asynchronously and, when the asset reports back, wraps the whole texture
 * in a sprite pivoted at its center for the SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGachaItemSprite : dView
{
    public SpriteRenderer _spRenderer;

    private NDCostume _item;

    public void SetValue (NDCostume item)
    {
        _item = item;
        item.Asset.LoadAsync(this);
    }

    protected override void notifyRefresh (object source)
    {
        if(_item == null || source == null) return;

        if(source == _item.Asset) {
            // The sprite is built only when the bundle is present, and the bundle must be a
            // Texture2D.
            if(_item.Asset.Bundle != null) {
                Texture2D tex = _item.Asset.Bundle as Texture2D;
                _spRenderer.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
