/*
 * Table cell that only writes its row index into its txtIndex label; clicking it does nothing.
 */
using UnityEngine;
using TMPro;

public class NDStoryDeckCell : dTableViewCell
{
    public void SetCell(int index)
    {
        TextMeshProUGUI txtIndex = transform.Find("txtIndex").GetComponent<TextMeshProUGUI>();

        txtIndex.text = index.ToString();
    }

    public override void OnClick ()
    {
    }
}
