/*
 * Holds one NDRGameSkillData for the skill slots and fills it before a game. setSeverData zeroes
 * each slot's gauge, status and activation timestamp, then picks a source. After the tutorial it
 * copies values from NDGameManager's GameMusic, or uses setTestData if GameMusic is null. Before
 * that it uses the fixed setTutoData values. Slot 0 gets the HP skill and stamina fields, slot 1
 * DEF and defence, slot 2 PER and performance.
 */
using UnityEngine;

public class NDRGameSkillDataManager {

	private NDRGameSkillData _rSkillData ;


	static NDRGameSkillDataManager _instance = null;

	// public
	public NDRGameSkillData R_SKILL_DATA{
		get {
			return _rSkillData;
		}
	}

	/// <summary>
	/// Created on first read; after Release clears it, the next read builds a new manager with
	/// freshly initialised data.
	/// </summary>
	public static NDRGameSkillDataManager Instance {
		get {
			if(_instance == null) {
				_instance = new NDRGameSkillDataManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Runs init on the data, then drops both it and the singleton; a caller still holding the old
	/// R_SKILL_DATA keeps that same object.
	/// </summary>
	public  void	Release()
	{
		if (_rSkillData != null) {
			_rSkillData.init ();
		}
		_rSkillData = null;


		_instance = null;
	}


	public	NDRGameSkillDataManager ()
	{
		_rSkillData = new NDRGameSkillData ();

		_rSkillData.init ();
	}

	~NDRGameSkillDataManager ()
	{
		// The check skips Release when the data was already dropped.
		if (_rSkillData != null) Release ();
	}


	public void	setSeverData(){

		// The reset covers SKILL_COUNT slots, while the loaders below write only indices 0 to 2.
		for (int i = 0; i < _rSkillData.SKILL_COUNT; i++) {

			_rSkillData.SKILL_GAUGE[i] = 0;
			_rSkillData.EACH_SKILL_STATUS[i] = NDRGameSkillData.R_SKILL_STATUS.RSS_STOP;
			_rSkillData.SKILL_ACTIVE_TIME_STAMP [i] = 0;
		}

		//튜토리얼 구간은 하드코딩으로 한다.

		if (NDRGameDataManager.Instance.R_GAME_DATA.IS_TUTO_CLEAR) {
		
			// When GameMusic is null, setTestData supplies every value instead.
			var GameMusic = NDGameManager.Instance.GameMusic;
		
			if(GameMusic != null){

				int skillindex =  0; // skill array idx

				// Critical and Time are read from all three skills without null checks.
				var skillPer =  GameMusic.GetASkill(NDGame.SkillType.PER);
				var skillHp =  GameMusic.GetASkill(NDGame.SkillType.HP);
				var skillDef =  GameMusic.GetASkill(NDGame.SkillType.DEF);

				// extract raw data from server data
				// data setting

				_rSkillData.STAMINA_CRI_PROB = skillHp.Critical;

				_rSkillData.SKILL_TIME[skillindex] = skillHp.Time;

				//Stamina skill active.
				//Value for Decreasing Boss HP.



				_rSkillData.SKILL_MAX_GAUGE[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.MAX];
				
				
				// All three slots read the same four DicGage entries, so their gauge settings end
				// up identical.
				_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.PERFECT];
				
				_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GREAT];
				
				_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GOOD];


				
				//skill feedback HP recovery amount. non-skill status
				
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [0] = GameMusic.DicRecoveryHp["normal"]["PERFECT"];
				// Recovery arrays go by judgement: 0 PERFECT, 1 GREAT, 2 GOOD; the outer key picks
				// the normal, boost or critical table.
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [1] = GameMusic.DicRecoveryHp["normal"]["GREAT"];
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [2] = GameMusic.DicRecoveryHp["normal"]["GOOD"];
				
				
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [0] = GameMusic.DicRecoveryHp["boost"]["PERFECT"];
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [1] = GameMusic.DicRecoveryHp["boost"]["GREAT"];
				_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [2] = GameMusic.DicRecoveryHp["boost"]["GOOD"];
				
				
				_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [0] = GameMusic.DicRecoveryHp["critical"]["PERFECT"];
				_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [1] = GameMusic.DicRecoveryHp["critical"]["GREAT"];
				_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [2] = GameMusic.DicRecoveryHp["critical"]["GOOD"];

	

				skillindex =  1;

				_rSkillData.DEFENCE_CRI_PROB = skillDef.Critical;

				_rSkillData.SKILL_TIME[skillindex] = skillDef.Time;


				// defence skill active.
				// damage receive reduce value.
				
				
				_rSkillData.SKILL_MAX_GAUGE[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.MAX];
				
				_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.PERFECT];
				_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GREAT];
				_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GOOD];


				// same as stamina feed back HP receoverring value setting

				_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [0]  = GameMusic.DicDecreaseHp["normal"]["GREAT"];
				// Decrease arrays shift one judgement down: 0 GREAT, 1 GOOD, 2 MISS, with no
				// PERFECT entry.
				_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [1]  = GameMusic.DicDecreaseHp["normal"]["GOOD"];
				_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [2]  = GameMusic.DicDecreaseHp["normal"]["MISS"];

				
				_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [0]  = GameMusic.DicDecreaseHp["boost"]["GREAT"];
				_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [1]  = GameMusic.DicDecreaseHp["boost"]["GOOD"];
				_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [2]  = GameMusic.DicDecreaseHp["boost"]["MISS"];
				
				
				_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [0]  = GameMusic.DicDecreaseHp["critical"]["GREAT"];
				_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [1]  = GameMusic.DicDecreaseHp["critical"]["GOOD"];
				_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [2]  = GameMusic.DicDecreaseHp["critical"]["MISS"];


				skillindex =  2;

				// Slot 2 has no recovery or decrease tables; it sets only the single life drop
				// rate besides its skill values.
				_rSkillData.PERFORMANCE_DROP_LIFE_RATE = GameMusic.HpReduceRate;
				
				_rSkillData.PERFORMANCE_CRI_PROB = skillPer.Critical;
				
				_rSkillData.SKILL_TIME[skillindex] = skillPer.Time;
				

				_rSkillData.SKILL_MAX_GAUGE[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.MAX];
				
				_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.PERFECT];
				_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GREAT];
				_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = (float)GameMusic.DicGage[NDGame.NoteGageType.GOOD];

			}
			else {

				// default values for test

				setTestData();

			}
		}
		else {
		
			// Before the tutorial is cleared, GameMusic is not read at all.
			setTutoData();
		}


	}


	/// <summary>
	/// Fixed values used when GameMusic is null after the tutorial. Every slot gets max 20, so one
	/// PERFECT increment (20) equals the max, while GREAT needs two (2 x 10) and GOOD four (4 x 5).
	/// </summary>
	void setTestData()
	{
		var skillindex =  0;





		// data setting
		
		_rSkillData.STAMINA_CRI_PROB = 50;
		
		_rSkillData.SKILL_TIME[skillindex] = 15;
		

		//Stamina skill active.
		//Value for Decreasing Boss HP.

		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 20;

		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 20;

		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 10;

		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 5;

		
		//skill feedback HP recovery amount. non-skill status

		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [0] = 3;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [1] = 2;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [2] = 1;


		// Recovery rises from non-skill to normal boost to critical boost; for PERFECT that is 3,
		// 3.5 and 7.
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [0] = 3.5f;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [1] = 2.5f;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [2] = 1.5f;


		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [0] = 7;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [1] = 5;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [2] = 3;




		skillindex =  1;

		_rSkillData.DEFENCE_CRI_PROB = 50;
		
		_rSkillData.SKILL_TIME[skillindex] = 15 ;
		
		// defence skill active.
		// damage receive reduce value.
		
		
		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 20;
		
		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 20;
		
		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 10;
		
		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 5;


		// same as stamina feed back HP receoverring value setting

		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [0] = 2.5f;
		// A higher index means a larger drop: non-skill GREAT, GOOD and MISS give 2.5, 4.5 and
		// 6.5, and the critical boost table lowers them to 1, 2 and 3.
		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [1] = 4.5f;
		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [2] = 6.5f;
		
		
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [0] = 2;
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [1] = 4;
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [2] = 6;
		
		
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [0] = 1;
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [1] = 2;
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [2] = 3;


		skillindex =  2;

		_rSkillData.PERFORMANCE_DROP_LIFE_RATE = 0.5f;
		
		_rSkillData.PERFORMANCE_CRI_PROB = 100f;
		
		_rSkillData.SKILL_TIME[skillindex] = 15 ;
		
		// performance skill active.
		// user life fallin rate
		// effect for hp skill
		
		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 20 ;
		
		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 20;
		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 10;
		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 5;



		
	}

	/// <summary>
	/// Tutorial values. Slot 0 has max gauge 1 and increments of 1, so any single PERFECT, GREAT or
	/// GOOD reaches the max, and its critical chance is 0.
	/// </summary>
	void setTutoData()
	{
		var skillindex =  0;

   
		
		// data setting

		_rSkillData.STAMINA_CRI_PROB = 0;
		
		_rSkillData.SKILL_TIME[skillindex] = 6.4f;
		
		//Stamina skill active.
		//Value for Decreasing Boss HP.
		
		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 1;
		
		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 1;
		
		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 1;
		
		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 1;
		
		
		//skill feedback HP recovery amount. non-skill status
		
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [0] = 3;
		// The recovery and defence drop tables here match setTestData exactly.
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [1] = 2;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NON_SKILL [2] = 1;
		
		
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [0] = 3.5f;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [1] = 2.5f;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_NORMAL_BOOST [2] = 1.5f;
		
		
		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [0] = 7;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [1] = 5;
		_rSkillData.STAMINA_RECOVERY_AMOUNT_CRITICAL_BOOST [2] = 3;
		
		
		
		
		skillindex =  1;
		
		_rSkillData.DEFENCE_CRI_PROB = 20;
		
		// Slots 1 and 2 get a skill time of 0 here, against 6.4 for slot 0.
		_rSkillData.SKILL_TIME[skillindex] = 0;
		
		// defence skill active.
		// damage receive reduce value.
		
		
		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 1;
		
		// These increments of 20, 10 and 5 all exceed this slot's max of 1.
		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 20;
		
		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 10;
		
		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 5;
		
		
		// same as stamina feed back HP receoverring value setting
		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [0] = 2.5f;
		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [1] = 4.5f;
		_rSkillData.DEFENCE_DROP_HP_VAL_NON_SKILL [2] = 6.5f;
		
		
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [0] = 2;
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [1] = 4;
		_rSkillData.DEFENCE_DROP_HP_VAL_NORMAL_BOOST [2] = 6;
		
		
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [0] = 1;
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [1] = 2;
		_rSkillData.DEFENCE_DROP_HP_VAL_CRITICAL_BOOST [2] = 3;
		
		
		skillindex =  2;
		
		// Apart from the skill time of 0, the performance values match setTestData.
		_rSkillData.PERFORMANCE_DROP_LIFE_RATE = 0.5f;
		
		_rSkillData.PERFORMANCE_CRI_PROB = 100f;
		
		_rSkillData.SKILL_TIME[skillindex] = 0;
		
		// performance skill active.
		// user life fallin rate
		// effect for hp skill
		
		_rSkillData.SKILL_MAX_GAUGE[skillindex] = 20;
		
		_rSkillData.INCREASE_GAUGE_PERFECT[skillindex] = 20;
		_rSkillData.INCREASE_GAUGE_GREAT[skillindex] = 10;
		_rSkillData.INCREASE_GAUGE_GOOD[skillindex] = 5;

		
		
		
	}
	
}
