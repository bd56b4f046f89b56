/*
 * Outside rehearsal, puts the preloaded album cover sprite on a material's main texture at start.
 * textureFromSprite returns the sprite's own texture when the sprite spans the full texture width.
 * Otherwise it copies the sprite's textureRect pixels into a new texture of the sprite's rect
 * size, which needs a readable source texture.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MSSound;
using UnityEngine.SceneManagement;

public class NDRGameOctaTopMonitorAlbumImageChangeControl : MonoBehaviour
{
    public Material mat;

    private bool isRehearsal;
    // Use this for initialization
    void Start()
    {
        isRehearsal = NDRGameDataManager.Instance.R_GAME_DATA.IS_REHEARSAL;
        if(!isRehearsal)
        {
            Sprite albumSprite = NDRPreLoadGameObjectManager.Instance.albumCoverSprite;
            Texture2D texture2d = null;
            if (albumSprite != null)
            {
                texture2d = textureFromSprite(albumSprite);
                mat.SetTexture("_MainTex", texture2d);
            }

            texture2d = null;
        }

    }

    public static Texture2D textureFromSprite(Sprite sprite)
    {
        // Only the width is compared, so a sprite as wide as its texture but shorter is still
        // returned as the whole texture.
        if (sprite.rect.width != sprite.texture.width)
        {
            Texture2D newText = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            Color[] newColors = sprite.texture.GetPixels(
                (int)sprite.textureRect.x,
                (int)sprite.textureRect.y,
                (int)sprite.textureRect.width,
                (int)sprite.textureRect.height
                );
            newText.SetPixels(newColors);
            newText.Apply();
            return newText;
        }
        else
            return sprite.texture;
    }

    private void OnDestroy()
    {
        mat = null;
    }


}
