/*
 * A row for one song in an album. SetCell registers the cell with the album, fills in the 1-based
 * index, name, price and one star per difficulty point, and picks one of three button looks from
 * Purchased and Cash. btnSelectTouch follows the same three-way split. An owned or free song goes
 * straight to the deck view, a Cash of -1 opens the album's package popup, and any other price
 * asks for gem payment, or offers the shop when the user has too little. When the album sends a
 * refresh, the cell rebuilds itself from the saved album and index, and OnDestroy unregisters it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class NDStorySongCell : dTableViewCell
{
    public GameObject _viewDifficulty;
    public GameObject _viewCash;
    public TextMeshProUGUI _txtIndex;
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtSelect;
    public TextMeshProUGUI _txtCash;
    public Button _btnOk;
    
    private NDAlbum _album;
    private NDSong _song;
    /// <summary>
    /// Kept so that notifyRefresh can call SetCell again for the same row.
    /// </summary>
    private int _songIndex;

    public void SetCell( NDAlbum album, int index )
    {
        _album				= album;
        // Registration lets the album call notifyRefresh on this cell. OnDestroy removes the
        // registration.
        _album.AddComponent( this );

        NDSong		tmpSong		= album.ArrSong[ index ] as NDSong;
        _song					= tmpSong;
        _songIndex				= index;

        // The displayed index is 1-based, so row 0 shows "1".
        _txtIndex.text			= ( index + 1 ).ToString( );
        _txtName.text			= tmpSong.Name;
        _txtCash.text			= "x" + _song.Cash;

        NDGame.Type type			= NDGameManager.Instance.GameType;
        // Existing stars are destroyed before new ones are added, so a refresh does not stack
        // them.
        foreach ( Transform child in _viewDifficulty.transform )
        {
            Object.Destroy( child.gameObject );
        }

        // One star prefab per difficulty point. For example, Difficulty 3 gives three stars, and 0
        // or less gives none.
        for ( int i = 1; i <= tmpSong.Difficulty; i++ )
        {
            GameObject		starObj			= ( GameObject )Object.Instantiate( Resources.Load( "Prefab/NDDifficultStar" ) );
            starObj.transform.SetParent( _viewDifficulty.transform, false );
        }

        // A Cash of 0 counts as owned even when Purchased is false. A Cash of -1 selects the
        // second look. Any other price shows the cash view instead of the select text.
        if ( _song.Purchased || _song.Cash == 0 )
        {
            _viewCash.SetActive( false );
            _txtSelect.gameObject.SetActive( true );
            _txtSelect.text = "選択";

            _btnOk.GetComponent< Image >( ).material		= Resources.Load< Material  >( "UI/Material/UIGradient_Color_2" ) as Material;
        }
        else if ( !_song.Purchased && _song.Cash == -1 )
        {
            _viewCash.SetActive( false );
            _txtSelect.gameObject.SetActive( true );
            _txtSelect.text = "購入";

            _btnOk.GetComponent< Image >( ).material		= Resources.Load< Material  >( "UI/Material/UIGradient_Color_3" ) as Material;
        }
        else
        {
            _viewCash.SetActive( true );
            _txtSelect.gameObject.SetActive( false );

            _btnOk.GetComponent< Image >( ).material		= Resources.Load< Material  >( "UI/Material/UIGradient_Color_4" ) as Material;
        }

        _btnOk.GetComponent< Animator >( ).Rebind( );
    }
	
    public override void OnClick()
    {
        dLog.Debug( "Test Onclick" );
    }


    public void btnSelectTouch()
    {
        // Does nothing until SetCell has set a song.
        if ( _song == null )
        {
            return;
        }
		
        NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );
		
        // These branches use the same tests as SetCell, so the action matches the button look.
        if ( _song.Purchased || _song.Cash == 0 )
        {
            // The album and song are stored on the game manager before the deck view opens, so the
            // deck view can use that selection.
            NDGameManager.Instance.SelectAlbum      = _album;
            NDGameManager.Instance.SelectSong       = _song;

            var		deckView	= NDUIManager.Instance.FindView< NDStoryDeckView >( "NDStoryDeckView" );
            deckView.AddView( NDUIManager.Instance.UI_Content );
        }
        else if ( !_song.Purchased && _song.Cash == -1 )
        {
            var package = NDUIManager.Instance.FindView< NDShopPackageDetailPopup >( "NDShopPackageDetailPopup" );
            package.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
            package.InitView( _album );
        }
        else
        {
            // The song counts as affordable when its price is at most the user's Cash. For
            // example, a price of 50 with exactly 50 passes.
            if ( _song.Cash <= NDAccountManager.Instance.MainUser.Cash  )
            {
                var		popup	= NDUIManager.Instance.FindView< NDPurchasePopup >( "NDPurchasePopup" );
                popup.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
                // On confirm, the popup closes at once and the deck view opens with this song
                // selected. On cancel, the popup closes through RemoveView.
                popup.SetInfo( NDPurchasePopup.PURCHASE_TYPE.JEM, _song.Cash.ToString( ), ( isOk, popup2 ) =>
                {
                    if ( isOk )
                    {
                        popup2.RemoveViewImmediate( );
						
                        NDGameManager.Instance.SelectAlbum      = _album;
                        NDGameManager.Instance.SelectSong       = _song;
						
                        var		deckView	= NDUIManager.Instance.FindView< NDStoryDeckView >( "NDStoryDeckView" );
                        deckView.AddView( NDUIManager.Instance.UI_Content );
                    }
                    else
                    {
                        popup2.RemoveView( );
                    }
                } );
            }
            else
            {
                NDDefaultDialog.Create( "ジェムが不足しています。\n購入しますか?", false, ( dlg, isOk ) =>
                {
                    if ( isOk )
                    {
                        // The shop list is requested first, and the shop opens in the callback
                        // whatever status comes back.
                        NDShopManager.Instance.GetShopList( ( int status, JObject json ) =>
                        {
                            var		shop	= NDUIManager.Instance.FindView< NDShopView >( "NDShopView" );
                            shop.AddRootView( NDUIManager.Instance.UI_Content, 2 );
                        } );
                    }

                    // The dialog is removed whether or not the user agreed.
                    dlg.RemoveView( );
                } );
            }
        }
    }
	
    protected override void notifyRefresh( object source )
    {
        // Only sources whose exact type is NDAlbum rebuild the cell. Other sources are ignored.
        if ( source.GetType( ) == typeof( NDAlbum ) )
        {
            SetCell( _album, _songIndex );
        }
    }

    protected override void OnDestroy()
    {
        // Unregisters from the album before the base teardown, so no more refreshes reach this
        // cell.
        if ( _album != null )
        {
            _album.RemoveComponent( this );
        }

        base.OnDestroy( );
    }
}
