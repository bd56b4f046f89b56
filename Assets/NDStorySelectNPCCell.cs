/*
 * A table cell for one NPC. SetCell keeps the NPC, shows its Intimacy in the count text and loads
 * its cover from the asset CDN at the image's current size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NDStorySelectNPCCell : dTableViewCell
{
    public TextMeshProUGUI _txtConunt;
    public TextMeshProUGUI _txtName;
    public Image _imgCover;
	
    private NDNPC _npc;
	
    public void SetCell( NDNPC npc )
    {
        _npc				= npc;
        _txtConunt.text		= npc.Intimacy.ToString( );

        _imgCover.GetComponent< dSprite >( ).LoadNetImage( dHttpPost.ASSET_CDN + npc.Img, new Vector2( _imgCover.rectTransform.sizeDelta.x, _imgCover.rectTransform.sizeDelta.y ) );
    }

    public override void OnClick()
    {
		
    }
}
