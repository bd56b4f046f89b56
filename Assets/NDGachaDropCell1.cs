/*
 * Fills one table cell for a costume drop with its grade marks, brand-specific border, material
 * and text color, name, number, cost and three stats. SetInfo registers the cell with the costume
 * and starts an async load of its asset, and notifyRefresh puts the texture in place once that
 * asset reports back. OnDestroy undoes the registration, unloads the asset and drops every
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGachaDropCell1 : dTableViewCell
{
    /// <summary>
    /// Six slots, one for each grade step.
    /// </summary>
    public GameObject[] _imgGrade = new GameObject[6];
    
    [Space(10f)]
    public Image _imgItemBorder;
    public Image _imgGradeBg;
    public RawImage _imgItem;
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtId;
    public TextMeshProUGUI _txtCost;
    public TextMeshProUGUI _txtStat1;
    public TextMeshProUGUI _txtStat2;
    public TextMeshProUGUI _txtStat3;

    public Sprite _spCasual;
    public Sprite _spGorgeous;
    public Sprite _spMode;
    public Sprite _spPremium;
    public Sprite _spStreet;

    public Material _matCasual;
    public Material _matGorgeous;
    public Material _matMode;
    public Material _matPremium;
    public Material _matStreet;

    /// <summary>
    /// Kept so notifyRefresh can match the callback source and OnDestroy can unregister from it.
    /// </summary>
    private NDCostume _item;
    
    protected override void OnDestroy ()
    {
        base.OnDestroy();

        _imgItemBorder = null;
        _imgGradeBg = null;
        _imgItem = null;
        _txtName = null;
        _txtId = null;
        _txtCost = null;
        _txtStat1 = null;
        _txtStat2 = null;
        _txtStat3 = null;
        for(int i = 0; i < 6; i++) _imgGrade[i] = null;
        _spCasual = null;
        _spGorgeous = null;
        _spMode = null;
        _spPremium = null;
        _spStreet = null;
        _matCasual = null;
        _matGorgeous = null;
        _matMode = null;
        _matPremium = null;
        _matStreet = null;

        // The costume exists only if SetInfo ran, so this guard skips the unregister and unload on
        // cells that were never filled.
        if(_item != null) {
            _item.RemoveComponent(this);
            if(_item.Asset != null) {
                _item.Asset.UnloadAsset();
            }
            _item = null;
        }
    }

    public void SetInfo (NDCostume item)
    {
        _item = item;

        // Grade should be 0 to 6: for Grade 4 the first loop turns on slots 0 to 3 and the second
        // turns off slots 4 and 5.
        int i = 0;
        for(; i < item.Grade; i++) {
            _imgGrade[i].SetActive(true);
        }
        for(; i < 6; i++) {
            _imgGrade[i].SetActive(false);
        }

        _item.AddComponent(this);
        // The load reports back through notifyRefresh below, which checks that its source is this
        // costume's asset.
        _item.Asset.LoadAsync(this);

        // A brand matching no case leaves the color empty and keeps the border sprite and material
        // from the prefab or from earlier use.
        string brandColor = string.Empty;
        switch(item.Brand.First) {
            case NDInventoryManager.BRAND.CASUAL:
                _imgItemBorder.sprite = _spCasual;
                _imgGradeBg.material = _matCasual;
                brandColor = "<#FF0046>";
                break;

            case NDInventoryManager.BRAND.GORGEOUS:
                _imgItemBorder.sprite = _spGorgeous;
                _imgGradeBg.material = _matGorgeous;
                brandColor = "<#FFC000>";
                break;

            case NDInventoryManager.BRAND.MODE:
                _imgItemBorder.sprite = _spMode;
                _imgGradeBg.material = _matMode;
                brandColor = "<#82E800>";
                break;

            case NDInventoryManager.BRAND.PREMIUM:
                _imgItemBorder.sprite = _spPremium;
                _imgGradeBg.material = _matPremium;
                brandColor = "<#D818FF>";
                break;

            case NDInventoryManager.BRAND.STREET:
                _imgItemBorder.sprite = _spStreet;
                _imgGradeBg.material = _matStreet;
                brandColor = "<#1C8CF7>";
                break;
        }

        _txtName.text = item.Name;
        // The text uses rich-text tags, so the number shows in gray and Brand.Second in the brand
        // color; for number 12 and STREET it reads "<#9CA5A0>12 /  </color><#1C8CF7>" followed by
        // Brand.Second and "</color>".
        _txtId.text = "<#9CA5A0>" + item.No + " /  </color>" + brandColor + item.Brand.Second + "</color>";
        _txtCost.text = "コスト : " + item.Cost;
        // LastStat must hold at least three entries.
        _txtStat1.text = item.LastStat[0].ToString();
        _txtStat2.text = item.LastStat[1].ToString();
        _txtStat3.text = item.LastStat[2].ToString();
    }
    
    protected override void notifyRefresh (object source)
    {
        // Callbacks that arrive before SetInfo or with no source are ignored.
        if(_item == null || source == null) return;

        if(source == _item.Asset) {
            _imgItem.texture = _item.Asset.Bundle;
        }
    }
}
