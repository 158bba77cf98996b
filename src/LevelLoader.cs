/*
 * Runs the loading screen. It saves when the target level name ends in 0, frees memory and reports
 * scores and kill achievements. It then loads DataManager.LevelToLoad asynchronously and shows a
 * fresh random tip about every five seconds.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	public float DebugTime = 0f;
	public UILabel TipText;
	private int mLastTip = 0;
	
	/// <summary>
	/// Reads the last character as a digit. A name ending in "_0" gives 0, and a non-digit gives
	/// -1, so no save happens for it.
	/// </summary>
	private int GetSublevel(string level) {
		return (int)char.GetNumericValue(level[level.Length - 1]);
	}
	
    IEnumerator Start() {
		if (GetSublevel(DataManager.Instance.LevelToLoad) == 0) {
			DataManager.Instance.SaveGame();
		}
		
		yield return new WaitForSeconds(0.05f);

		System.GC.Collect();
        Resources.UnloadUnusedAssets();

        DataManager.Instance.ReportScores();
		
	    DataManager.Instance.UpdateKillsAchievements();
	    DataManager.Instance.CheckKillsAchievements();

        yield return new WaitForSeconds(0.1f);
		
		// A non-zero DebugTime skips the load entirely and cycles tips forever.
		if (DebugTime == 0f) {
	        AsyncOperation ao = Application.LoadLevelAsync(DataManager.Instance.LevelToLoad);

	        StopCoroutine("FadeInText");
	        StartCoroutine("FadeInText");
	        float lastTime = Time.time;
	        // Progress is polled every 0.5 seconds of scaled time, so a tip changes after roughly
	        // 5 to 5.5 seconds.
	        while (!ao.isDone) {
	            if (Time.time - lastTime > 5f) {
	                StopCoroutine("FadeInText");
	                StartCoroutine("FadeInText");
	                lastTime = Time.time;
	            }
	            yield return new WaitForSeconds(0.5f);
	        }
		} else {
			StopCoroutine("FadeInText");
	        StartCoroutine("FadeInText");
	        float lastTime = Time.time;
	        while (true) {
	            if (Time.time - lastTime > 5f) {
	                StopCoroutine("FadeInText");
	                StartCoroutine("FadeInText");
	                lastTime = Time.time;
	            }
	            yield return new WaitForSeconds(0.5f);
	        }
		}
    }

    IEnumerator FadeInText() {
        int tip = Random.Range(0, DataManager.Instance.Tips.Length);
        // With more than one tip, the index is rerolled until it differs from the previous one.
        // Because mLastTip starts at 0, the first tip shown is then never index 0. Tips needs at
        // least one entry.
        while (DataManager.Instance.Tips.Length > 1 && tip == mLastTip) {
            tip = Random.Range(0, DataManager.Instance.Tips.Length);
        }
        mLastTip = tip;
        if(TipText != null) {
            TipText.text = DataManager.Instance.Tips[tip];

            TipText.color = new Color(1, 1, 1, 1);
        }
        yield return null;
    }
}
