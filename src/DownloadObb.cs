using UnityEngine;
using System.Collections;

public class DownloadObb : MonoBehaviour
{
  private string expPath;

  public Texture2D splashLogo;
  private Rect splashLogoPos = new Rect();
  void Awake()
	{
    // Off Android, or with no expansion path, nothing loads from here.
    if (GooglePlayDownloader.RunningOnAndroid())
    {
      expPath = GooglePlayDownloader.GetExpansionFilePath();
      if (expPath != null)
      {
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (mainPath != null)
        {
          // A non-empty path means the main OBB is present, while empty or null starts a fetch.
          if (mainPath != string.Empty)
          {
            Application.LoadLevel("Intro");
          }
          else
          {
            //Fetch obb
            GooglePlayDownloader.FetchOBB();
            StartCoroutine(LoadLevel());
          }
        }
        else
        {
          //Fetch obb
          GooglePlayDownloader.FetchOBB();
          StartCoroutine(LoadLevel());
        }
      }
    }
	}
  IEnumerator LoadLevel()
  {
    string mainPath;
    // Polls once a second, with no limit, until the path is non-empty.
    do
    {
      yield return new WaitForSeconds(1);
      mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
    } while (string.IsNullOrEmpty(mainPath));
    Application.LoadLevel("Intro"); //Wait for file to be fully downloaded
  }
}
