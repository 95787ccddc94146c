/*
 * Drives a clan screen that switches between three panels: the current clan's details, a prompt to
 * create a clan, and a creation form. Awake stores the single live instance and subscribes to the
 * leave, info-updated and create-error events. The static handlers therefore do nothing until a
 * page has woken. OnEnable and the info-updated event fill the details panel from MyClanInfo and
 * rebuild the pooled member rows. Buttons send network requests or open popups, and the results
 * arrive only through later events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using events;

public class ClanPageUI : MonoBehaviour
{
	static ClanPageUI instance;

	public GameObject MyClanPage;
	public GameObject CreateClanPage;
	public ClanWindowEntry ClanEntryPrefab;
	public GameObject Contents;

	public GameObject CreateFormPage;

	public Text clanShortName;
	public Text clanLongName;
	public Text description;
	public InputField descriptionInput;
	public Text place;
	public Text rating;
	public Text members;

	public GameObject DissolveButton;
	public GameObject LeaveButton;
	public GameObject DissolveInfo;
	public Text DissolveText;
	public GameObject DissolveCancel;

	public InputField InputName;
	public InputField InputTag;
	public InputField InputDesc;
	ColorBlock normalColors;

	void Awake(){
		instance = this;
		// Saves the tag field's starting colours so ClanCreateError can reset both inputs before
		// highlighting the failing one.
		normalColors = InputTag.colors;
		BasicEventSystem.AddEventListener (BasicEvent.LEAVE_CLAN, ClanDissolved);
		BasicEventSystem.AddEventListener (BasicEvent.UPDATED_CLAN_INFO, ClanInfoUpdated);
		BasicEventSystem.AddEventListener (BasicEvent.CLAN_CREATE_ERROR, ClanCreateError);
	}

	void OnEnable(){
		CreateFormPage.SetActive (false);
		CreateClanPage.SetActive (false);
		if (MyClanInfo.haveClan) {
			CreateClanPage.SetActive (false);
			MyClanPage.SetActive (true);
			RefreshClanInfo ();
		} else {
			MyClanPage.SetActive (false);
			CreateClanPage.SetActive (true);
		}
	}

	void RefreshClanInfo(){
		var useEntries = MyClanInfo.members;

		//сортировка по экспе
		useEntries.Sort ((ClanEntry p1, ClanEntry p2) => { return p2.exp.CompareTo(p1.exp); } );


		clanLongName.text = MyClanInfo.longName;
		clanShortName.text = MyClanInfo.shortName;

		description.text = MyClanInfo.description;

		place.text = MyClanInfo.place.ToString();
		rating.text = utils.NumberUtils.FormatBigExp (MyClanInfo.power);
		members.text = useEntries.Count+"/"+MyClanInfo.maxMembers;
		// Leave is hidden only for the leader, who gets the dissolve controls instead.
		LeaveButton.SetActive (GameBoard.playerId != MyClanInfo.leaderId);

		if (MyClanInfo.dissolveTime > 0) {
			DissolveButton.SetActive (false);
			DissolveInfo.SetActive (true);
			DissolveCancel.SetActive (GameBoard.playerId == MyClanInfo.leaderId);
			// Seconds left before dissolution are the stored dissolve time minus the current GMT
			// seconds, so 7200 minus 3600 gives 3600.
			var diff = (int)(MyClanInfo.dissolveTime - TimeUtils.GetGMTInSec ());
			DissolveText.text = TranslationManager.GetTranslation ("@Clan_DissolveIn") + " " + TimeUtils.ConvertSecondsToString (diff);
		} else {
			DissolveButton.SetActive (GameBoard.playerId == MyClanInfo.leaderId);
			DissolveInfo.SetActive (false);
		}

		// spawn new entries
		foreach (ClanWindowEntry entry in GetComponentsInChildren<ClanWindowEntry> (false)) {
			Spawner.Return (Spawner.Type.ClanEntry, entry.gameObject);
		}

		foreach (ClanEntry entry in useEntries) {
			var newEntry = Spawner.Spawn (Spawner.Type.ClanEntry);
			newEntry.transform.localScale = Vector3.one;
			newEntry.transform.localPosition = Vector3.zero;
			newEntry.GetComponent<ClanWindowEntry> ().UpdateData (entry);
			// Moving each new row last keeps the on-screen order equal to the sorted exp order.
			newEntry.transform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// Does nothing until Awake has set the instance, because it is called through the event
	/// system.
	/// </summary>
	public static void ClanDissolved(System.Object ignore){
		if (instance == null)
			return;
		instance.CreateClanPage.SetActive (true);
		instance.CreateFormPage.SetActive (false);
		instance.MyClanPage.SetActive (false);
	}

	public static void ClanInfoUpdated(System.Object packet){
		if (instance == null)
			return;
		instance.CreateClanPage.SetActive (false);
		instance.CreateFormPage.SetActive (false);
		instance.MyClanPage.SetActive (true);
		instance.RefreshClanInfo ();
	}

	public void CancelDissolve(){
		NetworkManager.Instance.SendPacket (new CancelClanDissolve ());
	}

	public void ShowCreateForm(){
		CreateClanPage.SetActive (false);
		CreateFormPage.SetActive (true);
	}

	public void CreateClan(){
		string name = InputName.text;
		string shortName = InputTag.text;
		string descr = InputDesc.text;
		NetworkManager.Instance.SendPacket (new RequestCreateClan(name, shortName, descr));
	}

	public void DisbandPress(){
		if (GameBoard.playerId == MyClanInfo.leaderId) {
			ClanDissolvePopup.Show ();
		}
	}

	public void LeavePress(){
		ClanLeavePopup.Show ();
	}


	/// <summary>
	/// Only the leader can swap the description label for an input field prefilled with the current
	/// text.
	/// </summary>
	public void OnDescClick(){
		if (GameBoard.playerId != MyClanInfo.leaderId)
			return;
		description.gameObject.SetActive (false);
		descriptionInput.gameObject.SetActive (true);
		descriptionInput.text = description.text;
	}

	public void FinishEdit(){
		description.gameObject.SetActive (true);
		descriptionInput.gameObject.SetActive (false);
		// The label shows the new text at once, before the server answers the edit request.
		description.text = descriptionInput.text;
		NetworkManager.Instance.SendPacket (new RequestEditClan (RequestEditClan.FIELD_DESC, description.text));
	}

	void ClanCreateError(System.Object param){
		// Codes 1 and 2 tint the tag field light red and code 3 tints the name field; any other
		// code leaves both at the saved normal colours.
		int errorCode = (int)param;
		InputTag.colors = normalColors;
		InputName.colors = normalColors;

		if (errorCode == ClanCreateResult.ERROR_TAG_BUSY || errorCode == ClanCreateResult.ERROR_WRONG_TAG) {
			var tc = InputTag.colors;
			tc.normalColor = new Color(1f,0.5f,0.5f,1f);
			InputTag.colors = tc;
		}

		if (errorCode == ClanCreateResult.ERROR_WRONG_NAME) {
			var tc = InputName.colors;
			tc.normalColor = new Color(1f,0.5f,0.5f,1f);
			InputName.colors = tc;
		}
	}
}
