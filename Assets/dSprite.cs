using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.IO;

public class dSprite : MonoBehaviour
{
    public delegate void ResponseHandler();

    public Image _image;
    public RawImage _rawImage;

    /************ private *************/
    protected ResponseHandler _handler;

    private String _url;
    private Vector2 _size;
    private Coroutine _loadCoroutine;
    /************ public method *************/
    public void LoadNetImage(String url)
    {
        LoadNetImage(url, new Vector2(-1, -1), null);
    }

    public void LoadNetImage(String url, Vector2 size)
    {
        LoadNetImage(url, size, null);
    }

    //size: -1 is full size
    public void LoadNetImage(String url, Vector2 size, ResponseHandler handler)
    {
        this._handler = handler;
        this._url = url;
        this._size = size;
        // A coroutine can't start on an inactive component, so the request waits in _url and _size
        // for OnEnable.
        if (this.isActiveAndEnabled)
        {
            // Stops an earlier load so that only the latest URL applies its texture and fires the
            // handler.
            if (this._loadCoroutine != null)
                StopCoroutine(this._loadCoroutine);
            this._loadCoroutine = StartCoroutine(cacheImage(url, size));
        }
    }

    /************* private method *************/
    private IEnumerator cacheImage(String url, Vector2 size)
    {
        String encodeURL = dUtils.Md5(url);
        String path = dUtils.GetWritablePath(encodeURL);

        WWW www;

        // Only a successful download is written to disk, so a failed one is fetched again on the
        // next request.
        if (File.Exists(path) == false)
        {
            www = new WWW(url);
            yield return www;
            if (www != null && www.isDone && www.error == null)
            {
                File.WriteAllBytes(path, www.bytes);
            }
        }
        else
        {
            www = new WWW("file://" + path);
            yield return www;            
        }

        if (www != null && www.isDone && www.error == null)
        {
            // if it has an image component, replace the texture
            if (this._rawImage == null)
                this._rawImage = this.GetComponent<RawImage>();

            if (this._image == null)
                this._image = this.GetComponent<Image>();

            if (this._rawImage != null || this._image != null)
            {
                Texture2D tex = www.texture;
                Rect rect = new Rect(0, 0, tex.width, tex.height);

                // RawImage takes priority; Image is used only when no RawImage is found.
                if (this._rawImage != null)
                {
                    this._rawImage.texture = tex;
                }
                else if (this._image != null)
                {
                    this._image.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
                }

                // Fits the component inside the target by the smaller ratio. A size of (100, 50)
                // on a 200x200 rect gives 0.5 and 0.25, so the scale is 0.25.
                if (size.x > -1 && size.y > -1)
                {
                    RectTransform cardTrans = this.GetComponent<RectTransform>();
                    Rect cardSize = cardTrans.rect;

                    float width = size.x / cardSize.width;
                    float height = size.y / cardSize.height;

                    float scale = width < height ? width : height;
                    cardTrans.localScale = new Vector2(scale, scale);
                }
            }
            www.Dispose();
        }
        else
        {
            dLog.Debug("dSprite net error : " + url);
        }            

        // completion callback
        if (this._handler != null)
            this._handler();

        // Clearing _url stops OnEnable from loading the same image again.
        this._loadCoroutine = null;
        this._url = null;
    }

    void OnDestroy()
    {
        if (this._loadCoroutine != null)
        {
            this.StopCoroutine(this._loadCoroutine);
            this._loadCoroutine = null;
        }

        this._image = null;
    }

    void OnEnable()
    {
        if (String.IsNullOrEmpty(this._url) == false)
        {
            this._loadCoroutine = StartCoroutine(cacheImage(this._url, this._size));
        }
    }
}
