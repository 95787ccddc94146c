/*
 * Handles social-network start-up and score sharing on the VK path. On a VK page, Start exchanges
 * the VK credentials with the chosen game server for an access token and then starts the game
 * connection; elsewhere it starts the connection directly. For sharing, NewRecord requests a
 * capture, LateUpdate renders the share camera into RenderedTexture, and Finish uploads that image
 * and posts it to the wall. The static fields carry this state between the static calls and the
 * single instance.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;

public class SocialWebManager : MonoBehaviour {


	private const string VK_HTTPS_SECURE_REDIRECT = "https://game-server.example/vk_secure_redirect.php";

	[SerializeField]
	public Camera ScoreShareCamera;
	[SerializeField]
	public Camera BattleCamera;
	[SerializeField]
	public GameObject ShareRoot;
	[SerializeField]
	public Text ScoreText;

	/// <summary>
	/// Static, so the best posted score lasts for the whole process rather than for one scene.
	/// </summary>
	private static int bestScoreEverPostedInSession;

	private static bool isReady;
	private static bool isSocial;

	private static bool captureScreenshot;
	private static int nextCaptureScore;
	private static float lastCaptureTime;
	private static int lastScore;

	private static Texture2D RenderedTexture;

	/// <summary>
	/// Referral id sent to the server in the ref field. It stays 0 when the VK referrer is missing
	/// or is not a number.
	/// </summary>
	public static int Referer = 0;

	[System.Serializable]
	class VkInfo {
		public string user_id;
		public string access_token;
	}

	private static bool IsVK() {
		return false;
	}

	private static string GetVKInfo() {
		return string.Empty;
	}

	private static string GetVKWallUploadUrl() {
		return string.Empty;
	}

	private static void PostVKWall(string photo, string server, string hash, string message, int playerId) {
	}

	private static string GetVKRef() {
		return string.Empty;
	}

	public static bool IsReady {
		get {
			return isReady;
		}
	}

	public static bool IsSocial {
		get {
			return isSocial;
		}
	}

	public int Width = 900;
	public int Height = 600;

	private static SocialWebManager instance;

	private void Awake() {
		instance = this;

		isSocial = false;
		isReady = true;
		ScoreShareCamera.gameObject.SetActive (false);
		ShareRoot.SetActive (false);

		// While the object stays inactive, Unity runs neither its Start nor its LateUpdate.
		this.gameObject.SetActive (false);
		Debug.Log ("Social: Not supported platform");
	}

	private void Start () {
		ScoreShareCamera.enabled = false;
		// Only the VK path sets isSocial, and NewRecord and Finish both require it.
		if (IsVK()) {
			isSocial = true;
			AuthVK ();

		} else {
			isSocial = false;
			ScoreShareCamera.gameObject.SetActive (false);
			ShareRoot.SetActive (false);
			Debug.Log ("Not social");

			this.gameObject.SetActive (false);
			GameBoard.instance.StartGameConnection ();
		}
	}

	private void AuthVK() {
		LoadingPopup.Show ();

		string vkJson = GetVKInfo ();
		string refer = GetVKRef ();
		if (!string.IsNullOrEmpty(refer)) {
			int.TryParse(refer, out Referer);
		}

		Debug.Log ("Got VK info");
		VkInfo info = JsonUtility.FromJson<VkInfo> (vkJson);
		// Only SUCCESS moves on, using the https address of the server that ServersHolder selects.
		// The other states take no action here.
		StartCoroutine(GameBoard.instance.DownloadServerlist(( state, list ) => {
			switch (state) {
			case GameBoard.ServerListState.SUCCESS:
				ServerEntry selectedServer = ServersHolder.GetServerToConnect();
				StartCoroutine (GetVKAccessToken (selectedServer.https, info));
				break;
			case GameBoard.ServerListState.ERROR:
				break;
			case GameBoard.ServerListState.NO_SERVERS:
				break;
			case GameBoard.ServerListState.NEED_UPDATE:
				break;
			}
		}));
	}

	/// <summary>
	/// Posts the VK token, the user id and the referrer to the server's /authVK endpoint and
	/// expects JSON with a deviceId. That value becomes the stored user access token before the
	/// game connection starts.
	/// </summary>
	private IEnumerator GetVKAccessToken(string serverAddress, VkInfo info) {
        WWWForm form = new WWWForm();
        form.AddField("access_token", info.access_token);
        form.AddField("user_id", info.user_id);
        form.AddField("ref", Referer);
		WWW www = new WWW(serverAddress + "/authVK", form);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            var json = JSON.Parse(www.text);
            // A response without deviceId is logged and ends the coroutine.
            if (json["deviceId"] == null) {
                Debug.LogError("Error parsing deviceId: " + www.text);
                yield break;
            }
            
            SettingsManager.userAccessToken = json["deviceId"].Value;

            isReady = true;

            LoadingPopup.Hide();
			GameBoard.instance.StartGameConnection ();
        } else {
            Debug.LogError("Error getting deviceId: " + www.error);
        }
    }

	private IEnumerator PostToWall() {
		string vkWallUrl = GetVKWallUploadUrl();
		WWWForm form = new WWWForm();
		// The VK upload URL is sent along as a form field. The response is read for photo, server
		// and hash, which PostVKWall needs.
		form.AddField("url", vkWallUrl);
		form.AddBinaryData("photo", RenderedTexture.EncodeToPNG());
		WWW www = new WWW(VK_HTTPS_SECURE_REDIRECT, form);

		yield return www;
		// A failed upload posts nothing.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error uploading screenshot: " + www.error);
			yield break;
		}
		var json = JSON.Parse(www.text);

		PostVKWall(json["photo"].Value, json["server"].Value, json["hash"].Value, "Сможешь лучше? Попробуй!", GameBoard.playerId);

		// Clearing the texture means Finish can post again only after a new capture.
		RenderedTexture = null;
	}

	private void LateUpdate() {
		// Captures are limited to one per two seconds. A request at t = 10.5 after a capture at t
		// = 9 waits until Time.time passes 11, and the newest score requested by then is used.
		if (captureScreenshot && Time.time - lastCaptureTime > 2) {
			Debug.Log("capture");
			lastCaptureTime = Time.time;
			lastScore = nextCaptureScore;

			ScoreText.text = lastScore.ToString ();

			//create a temporary RenderTexture of the same size as the texture
			RenderTexture tmp = new RenderTexture(
				Width,
				Height,
				24);

			ScoreShareCamera.targetTexture = tmp;

			// Matching the battle camera's orthographic size keeps the share image framed like the
			// game view.
			ScoreShareCamera.orthographicSize = BattleCamera.orthographicSize;

			// The camera is enabled only for this Render call, so it draws only when a capture is
			// taken.
			ScoreShareCamera.enabled = true;
			ScoreShareCamera.Render();
			ScoreShareCamera.enabled = false;

			// ReadPixels reads from the active render texture, so tmp must be active here; it is
			// set back to null once the pixels are copied.
			RenderTexture.active = tmp;

			// The previous capture is released first; its upload has already encoded it.
			if (RenderedTexture != null) {
				Destroy(RenderedTexture);
			}
			RenderedTexture = new Texture2D (Width, Height, TextureFormat.RGB24, false);

			RenderedTexture.ReadPixels(new Rect(0,0,Width,Height), 0, 0);
			RenderedTexture.Apply();

			RenderTexture.active = null;

			GameObject.Destroy (tmp);

			captureScreenshot = false;
		}
	}

	public static void NewRecord(int score) {
		// Scores below 5000 are never shared. Only a strictly higher best blocks a score: with a
		// best of 7000, a score of 6500 is rejected and 7000 is accepted.
		if (score < 5000) {
			return;
		}

		if (!isSocial || bestScoreEverPostedInSession > score) {
			return;
		}

		// The capture itself happens in the first LateUpdate that the two-second limit allows.
		nextCaptureScore = score;
		captureScreenshot = true;
	}

	public static void Finish() {
		if (!isSocial || lastScore == 0) {
			return;
		}

		// Posts only a captured image whose score beats the best posted so far. Recording the best
		// and zeroing lastScore before the upload starts makes repeated Finish calls return early.
		if (lastScore > 0 && RenderedTexture != null && bestScoreEverPostedInSession < lastScore) {
			bestScoreEverPostedInSession = lastScore;
			lastScore = 0;
			instance.StartCoroutine(instance.PostToWall());
		}
	}
}
