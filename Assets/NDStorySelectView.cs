/*
 * The stage-select screen inside NDStoryView, with two modes chosen by whether the parent's game
 * has a GameStory. With a story, it lists the possible NPCs in its own table. Otherwise it shows a
 * drop panel that cycles through drop materials one at a time, driven by an animation callback.
 * InitView sets _parent and the fan bar and picks the mode. OnResume adds step-progress icons and
 * up to three drop costumes, and OnPause destroys those containers' children again. The start
 * button either starts the story and loads the game scene, or fetches friends and opens the friend
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NDStorySelectView : NDView, dTableViewDelegate
{
    /// <summary>
    /// Set by Parent or InitView. SetProgress and SetDropItem return early while it is null, but
    /// initMaterial, AddRootView and the button handlers use it directly.
    /// </summary>
    private NDStoryView _parent;

    // anim
    public GameObject _viewProgress;
    public GameObject _viewFan;
    public GameObject _viewDrop;
    public GameObject _viewNPC;
    public GameObject _viewDropItems;
    public GameObject _viewDropMaterial;
    public NDStorySelectBannerView _viewBanner;
    public TextMeshProUGUI _txtFanNext;
    public TextMeshProUGUI _txtFanCur;
    public Image _prgFan;
    public GameObject _itemCell;
    public Sprite _spIconPlus;
	
    [Header("TableView")]
    public dTableView _tblView	= null;
    public GameObject _cell		= null;

    /// <summary>
    /// Index into ArrDropMaterial of the material currently shown. It wraps back to 0 after the
    /// last one.
    /// </summary>
    private int _curMatIndex;
    /// <summary>
    /// Filled only in story mode. Otherwise it stays null and GetCellCount returns 0.
    /// </summary>
    private List< NDNPC > _arrNPC;
	
    public NDStoryView Parent { set{ _parent = value; } }

    public override void OnStart()
    {
        // The delegate is set once at start, and the invalidate in AddRootView depends on it.
        _tblView.Delegate = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy( );
		
        _parent			= null;
		
        // anim
        _viewProgress		= null;
        _viewFan			= null;
        _viewDrop			= null;
        _viewNPC			= null;
        _viewDropItems		= null;
        _viewDropMaterial	= null;
        _viewBanner			= null;
        _txtFanNext			= null;
        _txtFanCur			= null;
        _prgFan				= null;
        _itemCell			= null;

        _tblView			= null;
        _cell				= null;

        _arrNPC				= null;
    }

    public override void OnResume()
    {
        // Both calls add child objects. OnPause clears the same two containers, so the icons do
        // not pile up across pause and resume.
        SetProgress( );
        SetDropItem( );

        // set Title
        if ( _parent != null )
        {
            _parent.InitTitle( NDStoryView.ViewType.SELECT );
        }
    }

    protected override void appearAnimationFinished( Transform parent )
    {
        base.appearAnimationFinished( parent );

        // The tutorial view gets the enter event only while the user's TutorialStep is above 0.
        if ( NDAccountManager.Instance.MainUser.TutorialStep > 0 )
        {
            NDUIManager.Instance.TutorialView.EventListener( "enter_story_select" );
        }
       
        if ( NDGameManager.Instance.IsRetryConcert )
        {
            // The retry flag is cleared before the timer so the fan info popup opens only once
            // after a retry. The popup appears one second after the animation ends.
            NDGameManager.Instance.IsRetryConcert = false;

            dTimer.Timer( 1f, false, ( int repeatCount, dTimer runTimer ) => 
            {
                var popup	= NDUIManager.Instance.FindView< NDStoryFanInfoPopup >( "NDStoryFanInfoPopup" );
                popup.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject );
            } );
        }
    }

    public override void OnPause()
    {
        DestroyAllChild( _viewProgress );
        DestroyAllChild( _viewDropItems );
    }

    private void initMaterial()
    {
        // Clears the previous material cell before the next one is added.
        DestroyAllChild( _viewDropMaterial );
		
        // This guard keeps an empty ArrDropMaterial from being indexed. With no materials, the
        // panel stays empty.
        if ( _curMatIndex < _parent.Game.ArrDropMaterial.Count )
        {
            NDMaterial	item	= _parent.Game.ArrDropMaterial[ _curMatIndex ] as NDMaterial;
            NDItemCell	cell	= NDItemCell.Create( _itemCell, _viewDropMaterial, new Vector2( 0, 0 ) );
            
            cell.SetItem( NDItemCell.CellType.MATERIAL, true, 0, 1f, item );
            cell.SetMatCount( -1 );
        }
    }

#region anim
    public void SetProgress( )
    {
        if ( _parent == null )
        {
            return;
        }
		
        // Step.Second is the number of icons to build and Step.First is the icon whose effect is
        // lit. For example, Step (2, 4) builds imgProgress1 to imgProgress4, gives imgProgress4
        // the plus sprite and lights imgProgress2.
        int		firstPoint	= _parent.Game.Step.Second;
        int		secondPoint	= _parent.Game.Step.First;

        // imgProgress생성
        for ( int i = 1; i <= firstPoint; i++ )
        {
            // The prefab is loaded from Resources and cloned on every pass of the loop.
            GameObject		progressObj		= Object.Instantiate( Resources.Load< GameObject >( "Prefab/NDStorySelectProgress" ) ) as GameObject;

            // The lookup below finds the icon by this name, so the naming pattern must match
            // there.
            progressObj.name	= "imgProgress" + i.ToString( );
            progressObj.transform.SetParent( _viewProgress.transform, false );

            // Only the last icon gets the plus sprite. The others keep the prefab's sprite.
            if ( i == firstPoint )
            {
                progressObj.GetComponent< Image >( ).sprite	= _spIconPlus;
            }
        }

        // imgProgress의 이펙트 on
        Image	img		= _viewProgress.transform.FindChild( "imgProgress" + secondPoint.ToString( ) ).GetComponent< Image >( );
        // Step.First must be between 1 and Step.Second, because only those icon names exist.
        img.transform.FindChild( "imgEffect" ).gameObject.SetActive( true );
    }

    public void SetDropItem( )
    {
        if ( _parent == null )
        {
            return;
        }
		
        for ( int i = 0; i < _parent.Game.ArrDropItem.Count; i++ )
        {
            // At most three costumes are shown: indices 0, 1 and 2. The loop stops at 3 even when
            // ArrDropItem is longer.
            if ( i >= 3 )
            {
                break;
            }
			
            NDCostume	item	= _parent.Game.ArrDropItem[ i ] as NDCostume;
            NDItemCell	cell	= NDItemCell.Create( _itemCell, _viewDropItems, new Vector2( 0, 0 ) );

            cell.SetItem( NDItemCell.CellType.NONE, i, 1f, item );
        }
    }
#endregion anim

    public override void AddRootView( GameObject parent )
    {
        base.AddRootView( parent );
		
        // The NPC table is refreshed only in story mode, matching InitView, which fills _arrNPC
        // only in that case.
        if ( _parent.Game.GameStory != null )
        {
            _tblView.invalidate( );
        }
    }
	
    public void InitView( NDStoryView parent )
    {
        _parent			= parent;

        _txtFanCur.text			= _parent.Game.Fan.First.ToString( );
        _txtFanNext.text		= _parent.Game.Fan.Second.ToString( );

        // Current fans divided by the next target. For example, 30 and 120 fill the bar to 0.25.
        // Both values are cast to float so integer division does not round the result down to 0.
        float		mat		= ( float )_parent.Game.Fan.First / ( float )_parent.Game.Fan.Second;
        _prgFan.fillAmount	= mat;

        _viewBanner.InitView( );
        // Both panels are hidden first, and then only the panel for the current mode is shown.
        _viewNPC.SetActive( false );
        _viewDrop.SetActive( false );

        // Song류 를 스토리 화면에서 출력시
        if ( parent.Game.GameStory != null )
        {
            _arrNPC						= _parent.Game.GameStory.PossibleNPC( );
            _viewNPC.SetActive( true );
        }
            // 굿즈 화면에서 출력시
        else
        {
            _viewDrop.SetActive( true );
			
            // The material cycle restarts from the first material each time the view is
            // initialised.
            _curMatIndex			= 0;
            initMaterial( );
			
            // Each animation callback advances the index and wraps it. With three materials the
            // sequence runs 0, 1, 2, 0, and so on, and the cell is rebuilt each time.
            _viewDropMaterial.GetComponent< dAnimation >( ).AniCallBack = ( int step ) => 
            {
                _curMatIndex ++;

                if ( _curMatIndex >= _parent.Game.ArrDropMaterial.Count )
                {
                    _curMatIndex	= 0;
                }

                initMaterial( );
            };
        }
    }

    public void AniStartgame( )
    {
        // Each panel is pushed one screen width to the right, keeping its height, before it slides
        // back to x = 0.
        _viewProgress.GetComponent< RectTransform >( ).localPosition	=
            new Vector3( NDUIManager.Instance.ScreenSize.x, _viewProgress.GetComponent< RectTransform >( ).localPosition.y ,0f );

        _viewBanner.GetComponent< RectTransform >( ).localPosition		=
            new Vector3( NDUIManager.Instance.ScreenSize.x, _viewBanner.GetComponent< RectTransform >( ).localPosition.y ,0f );

        _viewFan.GetComponent< RectTransform >( ).localPosition			=
            new Vector3( NDUIManager.Instance.ScreenSize.x, _viewFan.GetComponent< RectTransform >( ).localPosition.y  ,0f );

        // After 0.2 s each panel moves back to x = 0 over 0.3 s. The last MoveTo argument steps
        // through 0, 0.1 and 0.2 across the three panels.
        StartCoroutine( dTimer.Start( 0.2f, false, ( int repeatCount, dTimer runTimer ) =>
        {
            Vector3 val;
            val													= new Vector3( 0, _viewProgress.GetComponent< RectTransform >( ).localPosition.y ,0f);
            _viewProgress.GetComponent< dAnimation >( ).MoveTo( 0.3f, val, iTween.EaseType.easeOutQuart, string.Empty, null, 0f );

            val													= new Vector3( 0, _viewBanner.GetComponent< RectTransform >( ).localPosition.y ,0f);
            _viewBanner.GetComponent< dAnimation >( ).MoveTo( 0.3f, val, iTween.EaseType.easeOutQuart, string.Empty, null, 0.1f );

            val													= new Vector3( 0, _viewFan.GetComponent< RectTransform >( ).localPosition.y ,0f);
            _viewFan.GetComponent< dAnimation >( ).MoveTo( 0.3f, val, iTween.EaseType.easeOutQuart, string.Empty, null, 0.2f );
        } ) );
    }
	
#region btn click event
	
    public void btnStartTouch()
    {
        NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );
		
        // Song류 선택시
        if ( _parent.Game.GameStory != null )
        {
            // The world state changes and the story scene loads only when the server reports
            // status 1. Any other status leaves the screen as it is.
            NDGameManager.Instance.StartStory( ( int status, JObject json ) => 
            {
                if ( status == 1 )
                {
                    NDApplication.Instance.WorldState       = NDWorldManager.State.GAME;
                    NDStoryScene.LoadLevel( NDUIManager.Instance.GetBluredScreen( ) );
                }
            } );
        }
        // 굿즈 선택시
        else
        {
            NDGameManager.Instance.GetFriend(( int status, JObject json, List<NDFriend> value ) => 
            {
                // The friend view is added only when the friend request returns status 1.
                if ( status == 1 )
                {
                    _parent.AddContents( NDStoryView.ViewType.FRIEND );
                }
            } );
        }
    }

    public void btnInfoYouch()
    {
        NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.CLICK );
        var		popup	= NDUIManager.Instance.FindView< NDStorySelectDropPopup >( "NDStorySelectDropPopup" );
        // The popup takes its lists from NDGameManager, not from _parent.Game.
        popup.AddView( NDUIManager.Instance.Dialog_Canvas.gameObject, NDGameManager.Instance.ArrDropItem, NDGameManager.Instance.ArrDropMaterial );
    }

    public void btnBackTouch()
    {
        NDSoundManager.Instance.PlayEffect( NDSoundManager.EFFECT.BACK );
        // The story view is removed first, and then the main view is added back as the root
        // content.
        _parent.RemoveViewImmediate( );
		
        // event - main화면 활성화
        var		mainView	= NDUIManager.Instance.FindView< NDMainView >( "NDMainView" );
        mainView.AddRootView( NDUIManager.Instance.UI_Content );
    }
	
#endregion btn click event
	
#region dTableViewDelegate
    public int GetCellCount( )
    {
        // Returns 0 while no NPC list is set, which is the case whenever there is no GameStory.
        if ( _arrNPC != null )
        {
            return _arrNPC.Count;
        }

        return 0;
    }

    public Rect GetCellRect( )
    {
        return _cell.GetComponent< RectTransform >( ).rect;
    }

    public float GetCellHeight( int index )
    {
        return 0f;
    }

    public GameObject GetCell( int index )
    {
        GameObject				instObject	= Object.Instantiate( _cell ) as GameObject;
        NDStorySelectNPCCell	cell		= instObject.GetComponent< NDStorySelectNPCCell >( );

        // Builds one cell per NPC, in the order of _arrNPC.
        cell.SetCell( _arrNPC[ index ] );

        return instObject;
    }

    public void FocusCellIndex( int index )
    {

    }

    public void onCellClicked( dTableViewCell cell, int index )
    {
		
    }
#endregion dTableViewDelegate
}
