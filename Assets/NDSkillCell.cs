/*
 * Displays a costume's passive or active skills as up to three formatted rows in one of two
 * layers. Setinfo hides every row and shows the layer chosen by index: 0 for passive, anything
 * else for active. It shows an empty marker when the list has no skills, then builds each row's
 * text with TextMeshPro rich-text color tags. Active skills also get an icon chosen by type and
 * part. Create instantiates the cell from a template under a parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class NDSkillCell : dTableViewCell {

	#region member variables

	[Space(10)]
	public GameObject _layerPSkill;
	public GameObject _layerASkill;

    public GameObject _objPEmpty;
    public GameObject _objAEmpty;

	[Space(10)]
	public Sprite _spCritial;
	public Sprite _spTime;
	public Sprite _spPer;
	public Sprite _spLife;
	public Sprite _spDur;

	[Space(5)]
	public TextMeshProUGUI[] _txtPSkill = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtPSkill_Stat = new TextMeshProUGUI[3];
	[Space(5)]
	public TextMeshProUGUI[] _txtASkill = new TextMeshProUGUI[3];
	public TextMeshProUGUI[] _txtASkill_Stat = new TextMeshProUGUI[3];
	public Image[] _imgASkill = new Image[3];

	#endregion

	#region create

	/// <summary>
	/// SetParent with false keeps the instance's local layout relative to the new parent, and the
	/// anchored position is set just before that.
	/// </summary>
	public static NDSkillCell Create(GameObject original, GameObject parent, Vector2 pos){
		GameObject go = GameObject.Instantiate(original) as GameObject;
		NDSkillCell cell = go.GetComponent<NDSkillCell>();
		RectTransform rfCell = go.transform as RectTransform;
		rfCell.anchoredPosition = pos;
		rfCell.SetParent(parent.transform, false);
		return cell;
	}

	#endregion

	#region Inherited Member Methods

	override protected void OnDestroy() {
		base.OnDestroy ();
		_layerPSkill = null;
		_layerASkill = null;
		for(int i=0; i<3; i++){
			_txtPSkill[i] = null;
			_txtPSkill_Stat[i] = null;
			_txtASkill[i] = null;
			_txtASkill_Stat[i] = null;
			_imgASkill[i] = null;
		}
		_spCritial = null;
		_spTime = null;
		_spPer = null;
		_spLife = null;
		_spDur = null;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Setinfo the specified index and item.(0: p스킬, 1: a스킬)
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="item">Item.</param>
	public void Setinfo(int index, NDCostume item){

		// A null costume leaves the cell as it was.
		if(item == null)
			return;

		// Rows of both layers are hidden first, so only rows that receive a skill become visible.
		// The arrays hold three entries, so each skill list must have at most three items.
		for(int i=0; i<3; i++){

			_txtPSkill[i].gameObject.SetActive(false);
			_txtASkill[i].gameObject.SetActive(false);
		}

		if(index == 0){
			_layerPSkill.SetActive(true);
			_layerASkill.SetActive(false);

			List<NDPSkill> arrPSkill = item.GetPSkillList();

            if (arrPSkill.Count == 0)
            {
                _objPEmpty.SetActive(true);
            }
            else
            {
                _objPEmpty.SetActive(false);
            }

			for(int i=0; i<arrPSkill.Count; i++){
				_txtPSkill[i].gameObject.SetActive(true);

				NDPSkill skill = arrPSkill[i];

				// The brand color tag comes from the brand's first value. A brand outside these
				// five leaves the tag empty.
				string brandColor = string.Empty;
				if(skill.Brand.First == NDInventoryManager.BRAND.CASUAL){
					brandColor = "<#FF0046>";
				}else if(skill.Brand.First == NDInventoryManager.BRAND.GORGEOUS){
					brandColor = "<#FFC000>";
				}else if(skill.Brand.First == NDInventoryManager.BRAND.MODE){
					brandColor = "<#82E800>";
				}else if(skill.Brand.First == NDInventoryManager.BRAND.PREMIUM){
					brandColor = "<#D818FF>";
				}else if(skill.Brand.First == NDInventoryManager.BRAND.STREET){
					brandColor = "<#1C8CF7>";
				}

				// TargetStat 0 and 1 get their own colors, and any other value shares the third.
				string statColor = string.Empty;
				if(skill.TargetStat == 0){
					statColor = "<#FFD51D>";
				}else if(skill.TargetStat == 1){
					statColor = "<#F40043>";
				}else{
					statColor = "<#7CD623>";
				}
				
				string strName = string.Empty;
				if(skill.Equip == false){
					// The row names the brand and part, and states whether the bonus applies when
					// that part is worn together or not worn.
					strName = " [<b>" + brandColor + skill.Brand.Second + "</color></b>]の[" + skill.Part + "]を未着用時  ";
				}else{
					strName = " [<b>" + brandColor + skill.Brand.Second + "</color></b>]の[" + skill.Part + "]と一緒に着用時  ";
				}

				string strBoost = string.Empty;
				// The sign follows IncreaseStat and Boost is printed as a percent. For example,
				// Boost 10 at Level 3 reads "+10%  Lv 3" after the stat name.
				if(skill.IncreaseStat == true){
					strBoost = statColor + skill.GetStatName() + " +" + skill.Boost + "%</color>  Lv " + skill.Level;
				}else{
					strBoost = statColor + skill.GetStatName() + " -" + skill.Boost + "%</color>  Lv " + skill.Level;
				}

				_txtPSkill[i].text = strName;
				_txtPSkill_Stat[i].text = strBoost;

			}
		}else{
			_layerPSkill.SetActive(false);
			_layerASkill.SetActive(true);

			List<WELTARENSkill> arrASkill = item.GetASkillList();

            if (arrASkill.Count == 0)
            {
                _objAEmpty.SetActive(true);
            }
            else
            {
                _objAEmpty.SetActive(false);
            }
			
			for(int i=0; i<arrASkill.Count; i++){
				_txtASkill[i].gameObject.SetActive(true);
				
				WELTARENSkill skill = arrASkill[i];
				
				string statColor = string.Empty;
				string strName = "  ";
				// Part picks both the dance name and the color. Anything other than PER or HP
				// falls to the third.
				if(skill.Part == WELTARENSkill.WELTARENSkill_Part.PER){
					strName = "スペクタクル・ダンス";
					statColor = "<#FFD51D>";
				}else if(skill.Part == WELTARENSkill.WELTARENSkill_Part.HP){
					strName = "チアフル・ダンス";
					statColor = "<#F40043>";
				}else{
					strName = "リミットレス・ダンス";
					statColor = "<#7CD623>";
				}

				_txtASkill[i].text = strName;

				// CRITICAL and TIME have fixed icons and units, percent and seconds. Every other
				// type uses an icon and label that depend on the part again.
				if(skill.Type == WELTARENSkill.WELTARENSkill_Type.CRITICAL){
					_imgASkill[i].sprite = _spCritial;
					_txtASkill_Stat[i].text = "ボーナス " + statColor + skill.Stat + "%</color>";
				}else if(skill.Type == WELTARENSkill.WELTARENSkill_Type.TIME){
					_imgASkill[i].sprite = _spTime;
					_txtASkill_Stat[i].text = "発動時間 " + statColor + skill.Stat + "S</color>";
				}else{
					if(skill.Part == WELTARENSkill.WELTARENSkill_Part.PER){
						_imgASkill[i].sprite = _spPer;
						_txtASkill_Stat[i].text = "能力 " + statColor + skill.Stat + "%</color>";
					}else if(skill.Part == WELTARENSkill.WELTARENSkill_Part.HP){
						_imgASkill[i].sprite = _spLife;
						_txtASkill_Stat[i].text = "活動力" + statColor + skill.Stat + "%</color>";
					}else{
						_imgASkill[i].sprite = _spDur;
						_txtASkill_Stat[i].text = "持久力" + statColor + skill.Stat + "%</color>";
					}
				}
			}
		}
	}

	#endregion
}
