/*
 * A three-team pie chart. Every 0.2 seconds while enabled, each radial image is filled to its
 * team's share of GameBoard.TeamMass and rotated to begin where the previous segment ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TeamsIndicator : MonoBehaviour
{
	public Image[] teams;

	static TeamsIndicator instance;

	void Start()
	{
		instance = this;
		Disable();
	}

	public static void Enable()
	{
		instance.gameObject.SetActive(true);
		instance.StartCoroutine(instance.Refresh());
	}

	public static void Disable()
	{
		instance.gameObject.SetActive(false);
		instance.StopAllCoroutines();
	}

	IEnumerator Refresh()
	{
		while (true)
		{
			//0.01f is small amount
			float sumMass = GameBoard.TeamMass[0] + GameBoard.TeamMass[1] + GameBoard.TeamMass[2] + 0.01f;

			float percent0 = GameBoard.TeamMass[0] / sumMass;
			float percent1 = GameBoard.TeamMass[1] / sumMass;
			float percent2 = GameBoard.TeamMass[2] / sumMass;

			teams[0].fillAmount = percent0;
			teams[1].fillAmount = percent1;
			teams[2].fillAmount = percent2;

			teams[1].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -360 * percent0));
			// With masses 50, 30 and 20, the shares are about 0.5, 0.3 and 0.2, so team 1 starts
			// at -180 degrees and team 2 at -288.
			teams[2].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -360 * (percent0 + percent1)));

			yield return new WaitForSeconds(0.2f);
		}
	}
}
