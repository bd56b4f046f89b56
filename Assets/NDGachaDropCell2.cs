/*
 * Fills a compact drop cell with grade marks, a brand-tinted part background, an ID and name line,
 * and an icon for the costume's part or for a set. It loads no assets, so OnDestroy only drops its
 * references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDGachaDropCell2 : dTableViewCell
{
    public GameObject[] _imgGrade = new GameObject[6];

    [Space(10f)]
    public Image _imgPart;
    public Image _imgPartBg;
    public TextMeshProUGUI _txtId;

    public Sprite _spTop;
    public Sprite _spBottom;
    public Sprite _spHead;
    public Sprite _spShoes;
    public Sprite _spGloves;
    public Sprite _spSet;

    protected override void OnDestroy ()
    {
        base.OnDestroy();

        _imgPart = null;
        _imgPartBg = null;
        _txtId = null;
        for(int i = 0; i < 6; i++) _imgGrade[i] = null;
        _spTop = null;
        _spBottom = null;
        _spHead = null;
        _spShoes = null;
        _spGloves = null;
        _spSet = null;
	}

    public void SetInfo (NDCostume item)
    {
        // As in the larger cell, Grade should be 0 to 6; Grade 2 lights slots 0 and 1 and hides
        // slots 2 to 5.
        int i = 0;
        for(; i < item.Grade; i++) {
            _imgGrade[i].SetActive(true);
        }
        for(; i < 6; i++) {
            _imgGrade[i].SetActive(false);
        }

        // The tint is set as a direct color, not a material, and a brand matching no case keeps
        // the previous color.
        switch(item.Brand.First) {
            case NDInventoryManager.BRAND.CASUAL:
                _imgPartBg.color = new Color32(255, 0, 70, 255);
                break;

            case NDInventoryManager.BRAND.GORGEOUS:
                _imgPartBg.color = new Color32(28, 140, 247, 255);
                break;
            case NDInventoryManager.BRAND.MODE:
                _imgPartBg.color = new Color32(126, 211, 33, 255);
                break;

            case NDInventoryManager.BRAND.PREMIUM:
                _imgPartBg.color = new Color32(216, 24, 255, 255);
                break;

            case NDInventoryManager.BRAND.STREET:
                _imgPartBg.color = new Color32(214, 177, 24, 255);
                break;
        }

        // For CostumeId 5 this reads "ID 5 / " followed by the name.
        _txtId.text = "ID " + item.CostumeId + " / " + item.Name;

        // A costume covering two or more parts shows the set icon; otherwise Part must hold at
        // least one entry, and a part matching no case keeps the old sprite.
        if(item.Part.Count >= 2) {
            _imgPart.sprite = _spSet;
        } else {
            switch(item.Part[0]) {
                case NDInventoryManager.PART.HEAD:
                    _imgPart.sprite = _spHead;
                    break;

                case NDInventoryManager.PART.TOP:
                    _imgPart.sprite = _spTop;
                    break;

                case NDInventoryManager.PART.BOTTOM:
                    _imgPart.sprite = _spBottom;
                    break;

                case NDInventoryManager.PART.SHOES:
                    _imgPart.sprite = _spShoes;
                    break;

                case NDInventoryManager.PART.GLOVE:
                    _imgPart.sprite = _spGloves;
                    break;
            }
        }
    }
}
