/*
 * A cell for one album in the flip carousel. SetCell registers it with the album, loads the cover,
 * sets the name, shows a lock unless the album is purchased or free, and turns the highlight off.
 * The table turns the highlight and name on for the focused cell. Clicking the centred cell of an
 * unpurchased album opens its package popup, and album refreshes rebuild the cell.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class NDStorySongFlipCell : dTableViewCell
{
    public TextMeshProUGUI _txtname;
    public Image _imgCover;
    public Image _imgBgEffect;
    public GameObject _viewLock;
    public GameObject _viewFree;

    private int _index;
    private NDAlbum _album;
	
    protected override void OnDestroy()
    {
        // Unregisters from the album before the base teardown and before the fields are cleared.
        if ( _album != null )
        {
            _album.RemoveComponent( this );
        }
        base.OnDestroy( );
		
        _txtname	= null;
        _imgCover	= null;
        _imgBgEffect	= null;
        _viewLock	= null;
        _viewFree	= null;
    }
	
    public void SetCell( int index, NDAlbum album )
    {
        _index		= index;
        _album		= album;
        // Lets the album call notifyRefresh, which calls SetCell again with the stored index.
        _album.AddComponent( this );

        _imgCover.GetComponent< dSprite >( ).LoadNetImage( dHttpPost.ASSET_CDN + album.Img, new Vector2( _imgCover.rectTransform.sizeDelta.x, _imgCover.rectTransform.sizeDelta.y ) );

        _txtname.text	= album.Name;
        // Both branches hide _viewFree, so only _viewLock depends on ownership.
        if ( album.Purchased || album.IsFree )
        {
            _viewLock.SetActive( false );
            _viewFree.SetActive( false );
        }
        else
        {
            _viewLock.SetActive( true );
            _viewFree.SetActive( false );
        }

        AniEffect( false );
    }

    public void AniEffect( bool isOn )
    {
        iTween.Init( _imgBgEffect.gameObject );
        if ( isOn )
        {
            _imgBgEffect.gameObject.SetActive( true );
        }
        else
        {
            _imgBgEffect.gameObject.SetActive( false );
        }
    }

    public override void OnClick()
    {
        // The owning table's Delegate is expected to be NDStorySongFlipTblView. The as cast gives
        // null for any other delegate.
        NDStorySongFlipTblView	tblView				= _parent.Delegate as NDStorySongFlipTblView;

        // 무조건 가운데 거리만 확인해야 함
        if ( _index == tblView.CurIndex && !_album.Purchased )
        {
            var package	= NDUIManager.Instance.FindView< NDShopPackageDetailPopup >( "NDShopPackageDetailPopup" );
            package.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
            package.InitView( _album );
        }

        // base.OnClick runs whether or not the popup opened.
        base.OnClick( );
    }

    protected override void notifyRefresh( object source )
    {
        if ( source.GetType( ) == typeof( NDAlbum ) )
        {
            // Rebuilds the cell from its own stored index and album when the album reports a
            // change.
            SetCell( _index, _album );
        }
    }
}
