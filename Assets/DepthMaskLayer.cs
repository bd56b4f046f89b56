using System;
using System.Collections.Generic;
using UnityEngine;

public class DepthMaskLayer : MonoBehaviour
{
    private List<GameObject> MaskObject;
    private List<GameObject> CopyObject;

    public GameObject Rings = null;
    private GameObject _useRing = null;

    private bool _ignoreDisable;
    public bool IgnoreDisable
    {
        get { return _ignoreDisable; }
        set { _ignoreDisable = value; }
    }

    void Awake()
    {        
        Canvas parent = transform.parent != null ? transform.parent.GetComponentInParent<Canvas>() : null;
        Canvas me = GetComponent<Canvas>();
        if (me != null && parent != null)
        {
            me.renderMode = parent.renderMode;
            me.worldCamera = parent.worldCamera;
            if (parent.renderMode == RenderMode.ScreenSpaceCamera)
            {
                me.planeDistance = parent.planeDistance + 1;
                me.sortingOrder = parent.sortingOrder + 1000;
            }

            UnityEngine.UI.CanvasScaler ps = parent.GetComponent<UnityEngine.UI.CanvasScaler>();
            UnityEngine.UI.CanvasScaler ms = me.GetComponent<UnityEngine.UI.CanvasScaler>();

            ms.uiScaleMode = ps.uiScaleMode;

            if (ps.uiScaleMode == UnityEngine.UI.CanvasScaler.ScaleMode.ConstantPixelSize)
            {
                ms.scaleFactor = ps.scaleFactor;
                ms.referencePixelsPerUnit = ps.referencePixelsPerUnit;
            }
            else if (ps.uiScaleMode == UnityEngine.UI.CanvasScaler.ScaleMode.ConstantPhysicalSize)
            {
                ms.fallbackScreenDPI = ps.fallbackScreenDPI;
                ms.defaultSpriteDPI = ps.defaultSpriteDPI;
                ms.referencePixelsPerUnit = ps.referencePixelsPerUnit;
            }
            else
            {
                ms.referenceResolution = ps.referenceResolution;
                ms.screenMatchMode = ps.screenMatchMode;
                ms.matchWidthOrHeight = ps.matchWidthOrHeight;
                ms.referencePixelsPerUnit = parent.referencePixelsPerUnit;
            }
        }

        CopyObject = new List<GameObject>();
        MaskObject = new List<GameObject>();
    }

    public void Invalidate()
    {
        if (_useRing != null)
        {
            GameObject.Destroy(_useRing);
        }

        foreach (GameObject item in CopyObject)
        {
            GameObject.Destroy(item);
        }

        CopyObject.Clear();

        foreach (GameObject item in MaskObject)
        {            
            if (item == null)
            {
                continue;
            }

            GameObject one = (GameObject)GameObject.Instantiate(item, item.transform.position, item.transform.rotation);
           
            Component[] components = one.GetComponents<Component>();

            for (int i = one.transform.childCount - 1; i >= 0; --i)
            {
                Destroy((one.transform.GetChild(i) as Transform).gameObject);
            }

            for (int i = components.Length - 1; i >= 0; --i)
            {
                Component one_component = components[i];

                if (one_component.GetType() == typeof(UnityEngine.UI.Image))
                {
                    UnityEngine.UI.Image sp = (one_component as UnityEngine.UI.Image);
                    sp.material = Resources.Load("Shaders/Depth Mask", typeof(Material)) as Material;
                }
                else if (one_component.GetType() == typeof(UnityEngine.UI.RawImage))
                {
                    UnityEngine.UI.RawImage sp = (one_component as UnityEngine.UI.RawImage);
                    sp.material = Resources.Load("Shaders/Depth Mask", typeof(Material)) as Material;
                }
                else if (one_component.GetType() == typeof(RectTransform))
                {
                    RectTransform tr = (one_component as RectTransform);
                    tr.anchorMax = new Vector2(0.5f, 0.5f);
                    tr.anchorMin = new Vector2(0.5f, 0.5f);
                    tr.sizeDelta = item.GetComponent<RectTransform>().rect.size;
                }
                else if (one_component.GetType() == typeof(CanvasRenderer) || one_component.GetType() == typeof(dRelease))
                {
                    continue;
                }
                else
                {
                    Destroy(one_component);
                }               
            }

            one.transform.SetParent(transform, false);
            one.name = "Depth Mask(" + item.name + ")";
            CopyObject.Add(one);

            if (MaskObject.IndexOf(item) == MaskObject.Count - 1)
            {
                if (Rings != null)
                {           
#if UNITY_EDITOR
                    _useRing = Instantiate(Rings);
#else
                    _useRing = GameObject.Instantiate(Rings);
#endif
                    _useRing.transform.localPosition = new Vector3(0, 0, 0);
                    _useRing.transform.SetParent(one.transform, false);

                    _useRing.GetComponent<ParticleRenderer>().material.renderQueue += 50;
                    _useRing.GetComponent<ParticleRenderer>().sortingLayerName = "UI";
                }

            }
        }

        if (Rings != null)
        {
            Rings.gameObject.SetActive(true);
        }
    }

    public void Clear()
    {
        if (_useRing != null)
        {
            GameObject.Destroy(_useRing);
        }

        MaskObject.Clear();
    }

    public void AddMask(GameObject obj)
    {
        MaskObject.Add(obj);
    }

    void LateUpdate()
    {
        if (MaskObject.Count == CopyObject.Count)
        {
            for (int i = 0; i < MaskObject.Count; ++i)
            {
                GameObject me = MaskObject[i];
                GameObject target = CopyObject[i];

                target.transform.position = new Vector3(me.transform.position.x, me.transform.position.y, me.transform.position.z + 0.5f);
            }
        }

        if (_ignoreDisable == false)
        {
            UnityEngine.UI.Button[] buttons = FindObjectsOfType<UnityEngine.UI.Button>();

            foreach (UnityEngine.UI.Button one in buttons)
            {
                bool find = false;
                foreach (GameObject item in MaskObject)
                {
                    if (item == one.gameObject)
                    {
                        find = true;
                        break;
                    }
                }
                one.interactable = find;
            }

            UnityEngine.UI.ScrollRect[] rects = FindObjectsOfType<UnityEngine.UI.ScrollRect>();

            foreach (UnityEngine.UI.ScrollRect one in rects)
            {
                bool find = false;
                foreach (GameObject item in MaskObject)
                {
                    if (item == one.gameObject)
                    {
                        find = true;
                        break;
                    }
                }

                if (one.name == "tblBanner")
                {
                    find = true;
                }

                one.enabled = find;
            }
        }
    }

    public void SetEnable(bool isEnable)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(isEnable);
        }
    }

    void OnDestroy()
    {
        Clear();
    }
}
