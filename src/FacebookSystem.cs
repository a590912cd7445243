/*
 * Shares a screenshot with a caption to the user's photos through the Facebook SDK. It first makes
 * sure the SDK is initialized and the user is logged in with publish permission.
 * PerformActionAfterLogin calls itself again after Init or login succeeds, so the checks run in
 * order and the action runs only when all of them pass; every failure goes to the error callback.
 * HideUnityCallback mutes all audio while the SDK covers the game and restores the stored volume
 * when the game returns.
 */
using Facebook.Unity;
using System;
using System.Linq;
using UnityEngine;

public class FacebookSystem : MonoBehaviour {

	private static FacebookSystem _instance;

	public static FacebookSystem Instance {
		get {
			if (_instance == null) {
				_instance = GameObject.Find("FacebookSystem").GetComponent<FacebookSystem>();
			}
			return _instance;
		}
	}

	private void Start () {
		FB.Init(() => {
			FB.ActivateApp();
			Debug.Log("Fb unity auto initialized");
		}, this.HideUnityCallback);
	}

	/// <summary>
	/// requiredAction names a permission to check after login; null skips that check.
	/// </summary>
	private void PerformActionAfterLogin(Action action, Action<string> errorCallback, string requiredAction = "publish_actions")
    {
		if (action == null)
        {
			throw new ArgumentNullException("action");
        }
		if (errorCallback == null)
        {
			throw new ArgumentNullException("errorCallback");
		}

		if (!FB.IsInitialized)
        {
			// Init finishes later, so the retry runs from its callback.
			FB.Init(() => {
				PerformActionAfterLogin(action, errorCallback, requiredAction);
			}, HideUnityCallback);
		} else if (!FB.IsLoggedIn)
        {
			// Login always asks for publish_actions, whatever requiredAction holds.
			FB.LogInWithPublishPermissions(new[] { "publish_actions" }, (loginResult) => {
				// Success needs both a login and the granted permission; the whole chain is then
				// checked again.
				if (FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
                {
					PerformActionAfterLogin(action, errorCallback, requiredAction);
					return;
				}

				if (loginResult != null && loginResult.Cancelled)
                {
					errorCallback("You have cancelled Facebook authorization");
				}
				else if (loginResult != null)
				{
					// Otherwise the login result's error text is passed on.
					errorCallback(loginResult.Error);
				}
				else
                {
					errorCallback("You need to allow the app to publish contents on your behalf");
                }
					
			});
		}
		else if (requiredAction != null
				&& !AccessToken.CurrentAccessToken.Permissions.Contains(requiredAction))
        {
			errorCallback("You did not provide the required facebook permission to perform this action, please try again.");
		}
		else
        {
			action();
        }
	}

	/// <summary>
	/// errorCallback is not checked here, but PerformActionAfterLogin throws if it is null.
	/// </summary>
	public void SharePhoto(byte[] screenShot, Action startUploadingCallback, Action successCallback, Action<string> errorCallback)
    {
		if (successCallback == null)
        {
			throw new ArgumentNullException("successCallback");
		}
		if (screenShot == null) {
			throw new ArgumentNullException("screenShot");
		}
		if (startUploadingCallback == null) {
			throw new ArgumentNullException("startUploadingCallback");
		}
		PerformActionAfterLogin(delegate ()
        {
			var wwwForm = new WWWForm();
			// Sent as the form's image field under a fixed file name, with a caption built from
			// the app name and share URL.
			wwwForm.AddBinaryData("image", screenShot, "InteractiveConsole.png");
			wwwForm.AddField("caption", "Try beat my " + MyApplication.Name + " score! " + MyApplication.AppShareUrl);
			// When configured, a privacy field limits the post to the user alone.
			if (MyApplication.PrivacyOnlyMe)
            {
				wwwForm.AddField("privacy", "{value: \"SELF\"}");
			}
			// Runs only after every login check has passed, just before the request is sent.
			startUploadingCallback();
			FB.API("me/photos", HttpMethod.POST, (IGraphResult result) =>
            {
				if (result.Cancelled)
                {
					errorCallback("You have cancelled Facebook sharing");
					return;
				}
				else if (result.Error != null)
                {
					errorCallback(result.Error);
					return;
				}
				else
                {
					successCallback();
				}
                
			}, wwwForm);
		}, errorCallback, "publish_actions");
        }

	/// <summary>
	/// The SDK passes whether the game is visible again.
	/// </summary>
	private void HideUnityCallback(bool isUnityShown)
    {
		Debug.Log("FbShareCallback: isUnityShown=" + isUnityShown);
		if (!isUnityShown)
        {
			// Mute all audios
			AudioListener.volume = 0;
        }
        else
        {
			AudioListener.volume = DataStorageSystem.Instance.VolumeMultiplier;
		}
	}
}
