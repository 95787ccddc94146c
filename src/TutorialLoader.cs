/*
 * On start, tries to send tutorial analytics, then activates the battle object if the tutorial is
 * complete, otherwise the tutorial object.
 */
using UnityEngine;

public class TutorialLoader : MonoBehaviour
{
	public static TutorialLoader instance;
	public static TutorialLoader Instance { get { return instance; } }

	public GameObject battle;
	public GameObject tutorial;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		TutorialAnalytics.TrySendAnalytics();

		if (SettingsManager.tutorialComplete)
		{
			battle.SetActive(true);
		}
		else
		{
			tutorial.SetActive(true);
		}
	}
}
