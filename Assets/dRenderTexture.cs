/*
 * Reference-counts a RenderTexture, and construction counts as one Retain. The Release that brings
 * the count to zero releases the texture and clears the reference, and later Release calls do
 * nothing.
 */
using UnityEngine;

public class dRenderTexture
{
    public dRenderTexture(RenderTexture texture)
    {
        Texture = texture;
        Retain();
    }

    public int RetainCount{
        get { return _retainCount; }
    }

    public RenderTexture Texture{
        get;
        set;
    }

    public void Retain()
    {
        _retainCount++;
    }

    public void Release()
    {
        if (Texture != null)
        {
            if (--_retainCount == 0)
            {
                Texture.Release();
                Texture = null;
            }
        }
    }

    int _retainCount;
}
