/*
 * Plays UI sound effects and background music through two AudioSources on a singleton object that
 * is created on demand from a Resources prefab. Every AudioClip under Resources/Sound is loaded
 * once in Awake, and each play call looks its clip up by name. Volume comes from PlayerPrefs as a
 * 0–100 integer and is scaled to 0–1 on every call. Gacha music keeps repeating through a dTimer,
 * which StopBgm stops together with the BGM source.
 */
using UnityEngine;
using Newtonsoft.Json.Linq; 

/// <summary>
/// NDsoundmanager
/// This is a uti that takes the sound from Unity and controls it easily

/// </summary>
public class NDSoundManager : MonoBehaviour
{
	private static NDSoundManager _instance = null;
	public static NDSoundManager Instance
	{
		get
		{
			// The first access instantiates the prefab and takes its NDSoundManager component;
			// later accesses reuse that instance.
			if (_instance == null)
			{
				GameObject obj = Instantiate(Resources.Load("Prefab/NDSoundManager")) as GameObject;

				_instance = obj.GetComponent<NDSoundManager>();

			}
			return _instance;
		}
	}

	public enum EFFECT
	{
		CLICK , BACK , GAME_START , GIFT_GET ,
		EXP_UP , REWARD , USER_LEVELUP , ITEM_LEVELUP,
		ENCHANT , ENCHATN_EFT , ENCHATN_SELECT ,
        GACHA_GIFT , GACHA_SELECT , GACHA_FALL , GACHA_SURPRISE ,
        CAM_RECORD ,
	}
	
	/// <summary>
	/// Set only by playGachaBGM and cleared by StopBgm; while it is set, its callback keeps
	/// replaying the gacha music.
	/// </summary>
	private dTimer _timer;	// bgm 
	public AudioSource AudioBgm;		//BGM을 재생하는 Audio Source
	public AudioSource AudioFx;			// 효과음을 재생하는 Audio Source
	private AudioClip[] _arrAudio;	//모든 Audio를 가져와서 저장하는 변수

	void Awake()
	{
		//모든 Audio를 가져옴
		_arrAudio = Resources.LoadAll<AudioClip>("Sound");
	}

    //Audio의 이름으로 Audio를 찾아서 반환함
    AudioClip FindClip(string fileName)
    {
        AudioClip clip = null;
        // Linear search by clip name: with duplicate names the first loaded clip wins, and an
        // unknown name returns null.
        for (int i = 0; i < _arrAudio.Length; i++)
        {
            if (_arrAudio[i].name == fileName)
            {
                clip = _arrAudio[i];
                break;
            }
        }

        return clip;
    }

	/// <summary>
	/// 열거형으로 UI 효과음 재생
	/// </summary>
	public void PlayEffect(EFFECT effect)
	{
		switch (effect)
		{
			case EFFECT.CLICK:
				this.PlayEffect("UI_Btn");					break;
			case EFFECT.BACK:
				this.PlayEffect("UI_Btn_Back");				break;
			case EFFECT.GAME_START:
				this.PlayEffect("UI_Game_Start");				break;
			case EFFECT.GIFT_GET:
				this.PlayEffect("UI_Gift_Get");				break;
			case EFFECT.EXP_UP:
				this.PlayEffect("UI_Exp_Up");					break;
			case EFFECT.REWARD:
				this.PlayEffect("UI_Reward");					break;
			case EFFECT.USER_LEVELUP:
				this.PlayEffect("UI_User_LevelUp");			break;
			case EFFECT.ITEM_LEVELUP:
				this.PlayEffect("UI_Item_LevelUp");			break;
			case EFFECT.ENCHANT:
				this.PlayEffect("UI_Enchant");					break;
			case EFFECT.ENCHATN_SELECT:
				this.PlayEffect("UI_Enchant_Select");			break;
			case EFFECT.GACHA_GIFT:
				this.PlayEffect("UI_Gacha_Gift");				break;
			case EFFECT.GACHA_SELECT:
				this.PlayEffect("UI_Gacha_Select");			break;
			case EFFECT.GACHA_FALL:
				this.PlayEffect("UI_Gacha_Fall");				break;
            case EFFECT.GACHA_SURPRISE:
                this.PlayEffect("UI_Gacha_Surprise"); break;
            case EFFECT.CAM_RECORD:
                this.PlayEffect("UI_Cam_Record"); break;
		}
	}

	/// <summary>
	/// 이펙트 소리를 재생해준다
	/// </summary>
	public void PlayEffect(string fileName)
	{
		// The stored setting runs from 0 to 100, with 100 as the default; for example, 40 gives a
		// volume of 0.4. It is reread on every call, so a settings change applies to the next
		// sound.
		int volm = PlayerPrefs.GetInt( NDAccount.PREF_SETTING_FX, 100);
		AudioFx.volume = volm / 100.0f;
		AudioFx.PlayOneShot(FindClip ( fileName));
	}

	/// <summary>
	/// 음악을 재생해준다
	/// </summary>
	public void PlayMusic(string fileName)
	{
		int volm = PlayerPrefs.GetInt( NDAccount.PREF_SETTING_BGM, 100);
		AudioBgm.volume = volm / 100.0f;
		// Uses PlayOneShot instead of assigning a looping clip, so the music does not repeat by
		// itself.
		AudioBgm.PlayOneShot(FindClip ( fileName));
	}

    /// <summary>
    /// BGM을 플레이
    /// </summary>
    public void playBGM()
    {
        // Returns early while the BGM source is playing, so repeated calls do not restart the
        // loop.
        if( AudioBgm.isPlaying )
        {
            return;
        }
        int volm = PlayerPrefs.GetInt(NDAccount.PREF_SETTING_BGM, 100);
        AudioClip clip = FindClip("UI_BGM");

        AudioBgm.clip = clip;
        AudioBgm.loop = true;
        AudioBgm.volume = volm / 100.0f;
        AudioBgm.Play();
    }

    /// <summary>
    /// Plays the gacha clip once. A dTimer built with the clip's length then replays it through
    /// PlayMusic until StopBgm is called.
    /// </summary>
    public void playGachaBGM()
    {
        if (AudioBgm.isPlaying)
        {
            return;
        }
        AudioClip clip = FindClip("UI_Gacha_BGM");
        PlayMusic( "UI_Gacha_BGM" );

        _timer = new dTimer(clip.length, true, (int repeatCount, dTimer timer) =>
        {
            PlayMusic("UI_Gacha_BGM");
        });
        StartCoroutine(_timer.Start());
    }

    /// <summary>
    /// BGM을 멈춤
    /// </summary>
    public void StopBgm()
    {
        // Stopping the source alone would let the timer start the gacha clip again, so the timer
        // is stopped and dropped as well.
        AudioBgm.Stop();
        if (_timer != null)
        {
            _timer.Stop();
            _timer = null;
        }
    }

}
