/*
 * An invite popup that shows the player's own code and shares an invite message that contains it.
 * AddView formats the code for display and puts the raw code in an input field for copying.
 * btnMenuTouch shares by type 1 to 4, through the plugin's native share views where available, and
 * otherwise through web share URLs opened in the browser.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json.Linq;

public class NDFriendInvitePopup : NDView
{
	[Space(10)]
	public TextMeshProUGUI _txtUserCode;
	public InputField _editCopy;
	public GameObject _objMail;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_txtUserCode = null;
	}
	
	public override void AddView (GameObject parent)
	{
		base.AddView (parent);
		
		string userCode = NDAccountManager.Instance.MainUser.UserTag.ToString();
		// The code needs at least nine characters, or Substring throws. Only the first nine are
		// shown, in groups of three: 123456789 becomes 123 456 789. The input field keeps the
		// whole code.
		string userCode_1 = userCode.Substring(0, 3);
		string userCode_2 = userCode.Substring(3, 3);
		string userCode_3 = userCode.Substring(6, 3);

		_txtUserCode.text = "マイコード\n" + userCode_1 + " " + userCode_2 + " " + userCode_3;
		_editCopy.text = userCode;
	}

	#region Edit

	public void CallBackEndEdit(InputField input)
	{
		// Text typed into editCopy is replaced by the code when editing ends, so the field only
		// serves for selecting and copying.
		if (input.name == "editCopy")
		{
			string userCode = NDAccountManager.Instance.MainUser.UserTag.ToString();
			_editCopy.text = userCode;
		}
	}

	private void FinishedSharing(eShareResult _result)
	{
		//share 完成回调
	}

	#endregion

	#region share


	#endregion

	#region Button

	public void btnMenuTouch(int type)
	{
		string shareMessage = "今大人気の「シェイミュロ」すごく楽しいよ！\n 一緒に遊ぼう♪ \nマイコード : [" + NDAccountManager.Instance.MainUser.UserTag + "]";
		if (type == 1) // Line
		{
			shareMessage += "\nDLリンク : " + NDApplication.Instance.UrlAppStore;
			// The whole message, store link included, is URL-escaped and sent as the text of a
			// LINE message URL.
			shareMessage = @"http://line.me/R/msg/text/?" + WWW.EscapeURL(shareMessage);
			dLog.Debug("shareMessage Line : " + shareMessage);
			Application.OpenURL(shareMessage);
		}
		else if (type == 2) // Twitter
		{
			if ( NPBinding.Sharing.IsTwitterShareServiceAvailable() )
			{
				TwitterShareComposer _shareContent		= new TwitterShareComposer();
				_shareContent.Text						= shareMessage;
				_shareContent.URL 						= NDApplication.Instance.UrlAppStore;
				
				NPBinding.Sharing.ShowView(_shareContent, FinishedSharing);
			}
			else
			{
				// Only the message is escaped; the store URL is appended unescaped as a separate
				// url parameter.
				shareMessage = WWW.EscapeURL(shareMessage) + "&url=" + NDApplication.Instance.UrlAppStore;
				shareMessage = @"http://twitter.com/share?text=" + shareMessage;
				dLog.Debug("shareMessage Twitter : " + shareMessage);
				Application.OpenURL(shareMessage);
			}
		}
		else if (type == 3) // FaceBook
		{
			if( NPBinding.Sharing.IsFBShareServiceAvailable() )
			{
				FBShareComposer _shareContent	= new FBShareComposer();
				_shareContent.Text				= shareMessage;
				_shareContent.URL 				= NDApplication.Instance.UrlAppStore;
				
				NPBinding.Sharing.ShowView(_shareContent, FinishedSharing);
			}
			else
			{
				// This fallback shares only the store URL, without the message or the code.
				shareMessage = @"http://www.facebook.com/sharer/sharer.php?u=" + NDApplication.Instance.UrlAppStore;
				dLog.Debug("shareMessage FaceBook : " + shareMessage);
				Application.OpenURL(shareMessage);
			}
		}
		else if (type == 4) // emial
		{
			if ( NPBinding.Sharing.IsMailServiceAvailable() )
			{
				// _objMail is shown only when mail is available. The mail body also gets the store
				// link, and the subject carries the user's name.
				_objMail.SetActive(true);
				shareMessage += "\nDLリンク : " + NDApplication.Instance.UrlAppStore;
				string subject		= "「" + NDAccountManager.Instance.MainUser.UserName + "」さんからのアプリ招待状";

				MailShareComposer _shareContent	= new MailShareComposer();
				_shareContent.Subject 			= subject;
				_shareContent.Body				= shareMessage;
				_shareContent.IsHTMLBody		= false;
				
				NPBinding.Sharing.ShowView(_shareContent, FinishedSharing);
			}
			else
			{
				_objMail.SetActive(false);
			}
		}
	}
	#endregion

}
