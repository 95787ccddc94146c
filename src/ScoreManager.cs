/*
 * Keeps, in static fields, the highest score passed to SetScore and shows it in the attached Text
 * with a translated format. Scores lower than or equal to the current high are ignored, and Reset
 * reports finish before showing zero.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ScoreManager : MonoBehaviour
{

    static Text text;
    private static int HiScore = 0;

    private void Start()
    {
        // The static methods use this reference, so Start must run before any of them is called.
        text = GetComponent<Text>();
        Reset();
    }

    public static int GetScore()
    {
        return HiScore;
    }

    public static void SetScore(int score)
    {
        if (HiScore < score)
        {
			text.text = string.Format(TranslationManager.GetTranslation ("@Misc_Score"), score);
            HiScore = score;
            SocialWebManager.NewRecord(HiScore);
        }
    }

    public static void Reset()
    {
        SocialWebManager.Finish();
		text.text = string.Format(TranslationManager.GetTranslation ("@Misc_Score"), 0);
		
        HiScore = 0;
    }
}
