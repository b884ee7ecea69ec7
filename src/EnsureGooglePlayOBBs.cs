/*
 * Holds start-up until the main expansion file exists. Awake quits when no expansion path is
 * reported, or starts a fetch when the file is absent. Update then polls every frame and loads the
 * Login scene once the file is found.
 */
using System.Threading;
using UnityEngine;


public class EnsureGooglePlayOBBs : MonoBehaviour
{
    private string m_expansionPath;

    public void Awake()
    {
        this.m_expansionPath = GooglePlayDownloader.GetExpansionFilePath();
        if (this.m_expansionPath == null)
        {
            Debug.LogError("Google Play expansion file(s) path not available");
            Application.Quit();
        }
        else if(this.MissingObbs)
        {
            GooglePlayDownloader.FetchOBB();
        }
    }
	
    public void Update()
    {
        if (!this.MissingObbs)
        {
            Application.LoadLevel("Login");
        }
		
        // Stop cpu from spinning
        Thread.Sleep(100);
    }

    /// <summary>
    /// True whenever GetMainOBBPath gives null for the path stored in Awake.
    /// </summary>
    bool MissingObbs
    {
        get
        {
            var mainObbPath = GooglePlayDownloader.GetMainOBBPath(this.m_expansionPath);
            if (mainObbPath == null)
            {
                return true;
            }

            return false;
        }
    }
}
