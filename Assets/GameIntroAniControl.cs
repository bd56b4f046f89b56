/*
 * Once the tutorial is cleared, sets up the pre-game intro panel. It fills the album cover, song
 * name, album name, best score and difficulty stars from the selected song, or uses fixed
 * placeholder text when none is selected. A dTimer started with 1 second shows the panel and plays
 * the intro sound. An animation callback switches the sound status to PLAY and hides the panel at
 * step 1. Before the tutorial is cleared, the panel is simply hidden.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MSSound;

public class NDRGameIntroAniControl : MonoBehaviour
{
    public GameObject gameIntro;

    public Image imgAlbumCover;
    
    public TextMeshProUGUI _tmTxtSongName;
    public TextMeshProUGUI _tmTxtAlbumName;
    public TextMeshProUGUI _tmTxtBestRecord;

    public GameObject[] difficulty_intro_star;

    public dAnimation _gameIntroEnd;

    // Use this for initialization
    void Start()
    {
        if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR)
        {
            // Only step 1 is handled; any other step value reported by the animation does nothing.
            _gameIntroEnd.AniCallBack = delegate (int step)
            {
                switch (step)
                {
                    case 1:
                        NDRGameDataManager.Instance.R_SOUND_DATA.CUR_SOUND_STATUS = SoundStatus.PLAY;
                        gameIntro.SetActive(false);
                        break;
                }
            };

            imgAlbumCover.sprite = NDRPreLoadGameObjectManager.Instance.albumCoverSprite;
            StartCoroutine(dTimer.Start(1f, false, delegate (int repeatCount1, dTimer runTimer1)
            {
                gameIntro.SetActive(true);
                NDRGameScript.Instance.playIntroSound();
            }));
            //난이도 별 출력
            int difficulty = 3;
            // Without a selected song, three stars are shown.
            if(NDGameManager.Instance.SelectSong != null)
            {
                difficulty = NDGameManager.Instance.SelectSong.Difficulty;
            }

            // Stars whose index is below the difficulty are shown and the rest hidden; for
            // example, difficulty 3 with five star objects shows indices 0 to 2.
            for(int i = 0; i < difficulty_intro_star.Length; i++)
            {
                if(i < difficulty)
                {
                    difficulty_intro_star[i].SetActive(true);
                }
                else
                {
                    difficulty_intro_star[i].SetActive(false);
                }
            }
            
            if (NDGameManager.Instance.SelectSong != null)
            {
                _tmTxtSongName.text = NDGameManager.Instance.SelectSong.Name;
                // SelectAlbum is read without a null check, so it must be set whenever SelectSong
                // is.
                _tmTxtAlbumName.text = "[" + NDGameManager.Instance.SelectAlbum.Name + "]";
                ulong score = (ulong)NDGameManager.Instance.SelectSong.BestScore;
                _tmTxtBestRecord.text = dUtils.getComma(score);
            }
            else
            {
                _tmTxtSongName.text = "Lil' Infinity";
                _tmTxtAlbumName.text = "[Lil' Infinity]";
                ulong score = 99999;
                _tmTxtBestRecord.text = dUtils.getComma(score);
            }
        }
        else
        {
            gameIntro.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the referenced intro objects and components immediately and clears each field.
    /// </summary>
    private void OnDestroy()
    {      
        UnityEngine.Object.DestroyImmediate(gameIntro);
        gameIntro = null;
        UnityEngine.Object.DestroyImmediate(imgAlbumCover);
        imgAlbumCover = null;
        UnityEngine.Object.DestroyImmediate(_tmTxtSongName);
        _tmTxtSongName = null;
        UnityEngine.Object.DestroyImmediate(_tmTxtAlbumName);
        _tmTxtAlbumName = null;
        UnityEngine.Object.DestroyImmediate(_tmTxtBestRecord);
        _tmTxtBestRecord = null;

        for(int i = 0; i  < difficulty_intro_star.Length; i++)
        {
            UnityEngine.Object.DestroyImmediate(difficulty_intro_star[i]);
            difficulty_intro_star[i] = null;
        }

        UnityEngine.Object.DestroyImmediate(_gameIntroEnd);
        _gameIntroEnd = null;
    }
}
