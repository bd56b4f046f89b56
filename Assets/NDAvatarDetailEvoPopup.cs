/*
 * Lists the materials needed to evolve a costume as a grid of NDItemCell objects, four per row.
 * Cells are created on demand and kept in _matCells. Opening the popup again with a shorter list
 * reuses the first cells and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NDAvatarDetailEvoPopup : NDView 
{
    [Space(10)]
    public GameObject _itemCell;

    private List<NDItemCell> _matCells = new List<NDItemCell>(); 
    
    #region NDView
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _itemCell = null;
        _matCells.Clear();
        _matCells = null;
    }
    #endregion

    public void SetInfo(NDCostume item)
    {
        int count = 0;

        List<NDMaterial> matList = item.EvolveMaterial;
        for (int i = 0; i < matList.Count; i++) 
        {
            NDMaterial mat = matList[i];
            NDItemCell matCell = null;

            // Columns repeat every four materials, 158 apart: i = 0 gives x = -237, i = 3 gives
            // 237, and i = 4 wraps back to -237.
            float x = -237 + (158 * (i % 4));
            float y = 163f;

            if (_matCells.Count > i)
            {
                matCell = _matCells[i];
                matCell.gameObject.SetActive(true);

                RectTransform rect = matCell.transform as RectTransform;
                // With fewer than four materials, the single row sits at y = 75. Otherwise the
                // first four sit at y = 163, and index 4 and later at y = -10.
                if (matList.Count < 4)
                {
                    rect.anchoredPosition = new Vector2(x, 75f);
                }
                else
                {
                    if (i > 3)
                    {
                        y = -10f;
                    }

                    rect.anchoredPosition = new Vector2(x, y);
                }
            }
            else
            {
                if (i > 3)
                {
                    y = -10f;
                }

                if (matList.Count < 4)
                {
                    matCell = NDItemCell.Create(_itemCell, gameObject, new Vector2(x, 75f));
                }
                else 
                {
                    matCell = NDItemCell.Create(_itemCell, gameObject, new Vector2(x, y));
                }
                _matCells.Add(matCell);
            }       

            matCell.SetItem(NDItemCell.CellType.MATERIAL, 0, 1f, mat);
            count++;
        }

        // count equals matList.Count here, so every cached cell past the current list is hidden.
        for (int i = count; i < _matCells.Count; i++)
        {
            _matCells[i].gameObject.SetActive(false);
        }
    }

    public void OnClickBtn(int index)
    {
		NDSoundManager.Instance.PlayEffect(NDSoundManager.EFFECT.BACK);
		RemoveView();
	}
}
