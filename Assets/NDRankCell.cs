/*
 * Ranking list cell for one NDFriend. It shows rank, top percentage, name, comment and fan count,
 * and requests a rendered profile picture for the raw image. The info button opens the user info
 * view for the stored friend. OnDestroy releases the render texture kept from the picture callback
 * and detaches it from the image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// ----------------------------------------------

public class NDRankCell : dTableViewCell {

	// Field -----------------------------------
	public TextMeshProUGUI	_txtRank;
	public TextMeshProUGUI	_txtPercent;

	public TextMeshProUGUI	_txtName;
	public TextMeshProUGUI	_txtMessage;

	public TextMeshProUGUI	_txtFan;

	public RawImage			_imgProfile;
	public NDFriend 		_user;
	// ------------------------------------------

	private dRenderTexture	_profile;
	
	// Init ------------------------------------
	public void SetCell(NDFriend user) {
		_user = user;

		_txtRank.text = "ランク\n" + user.Rank.ToString();
		_txtPercent.text = "上位\n" + user.RankPercent.ToString() + " %";

		_txtName.text = user.UserName;
		_txtMessage.text = user.UserComment;
		
		_txtFan.text = user.RankFan.ToString() + " Fan";

		// The picture arrives in a callback and is kept in _profile so OnDestroy can release it.
		// The image is tinted white only once a texture is present.
		NDDollProfileScene.TakeShot(user, (picture) => {
			_profile = picture;
			_imgProfile.texture = picture.Texture;
			_imgProfile.color = Color.white;
		});
	}

	public override void OnClick() {
	}

	// Button Event ----------------------------
	public void btnInfoTouch() {
		NDUserInfoView view = NDUIManager.Instance.FindView<NDUserInfoView>("NDUserInfoView");

		// Nothing happens if the view cannot be found.
		if (view != null) {
			view.AddView(NDUIManager.Instance.Dialog_Canvas.gameObject);
			view.InitView(_user);
		}
    }

	// Release ----------------------------
	protected override void OnDestroy() {
		base.OnDestroy();

		// Released only if the picture callback has already run, and the image's texture reference
		// is cleared either way.
		if (_profile != null) _profile.Release();
		_profile = null;
		_imgProfile.texture = null;
	}
}
