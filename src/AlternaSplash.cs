/*
 * Runs a two-stage splash sequence at startup: it loads saved settings, applies quality and
 * full-screen resolution, shows the first splash, fades to black, swaps in the second splash and
 * fades back in, then fades out again and loads the loading scene with "Intro_pc" queued as the
 * next level. One timer drives both stages and is reset between them, and tapjoySplash being null
 * marks the second stage.
 */
using System;
using UnityEngine;

public class AlternaSplash : MonoBehaviour
{
    public GameObject tapjoySplash;
    public GameObject galbelorSplash;
    public CameraFade fadeScript;
    private bool isFading;
    /// <summary>
    /// Seconds elapsed in the current stage, counted in real time by Update.
    /// </summary>
    public float count;

    private void Start()
    {
        if (!MainScript.IsPlayerPrefsLoaded())
        {
            MainScript.LoadAllPlayerPrefsVariables();
        }
        if (PlayerPrefs.HasKey("currentQuality"))
        {
            QualitySettings.SetQualityLevel(MainScript.currentQuality);
        }
        Screen.SetResolution(MainScript.currentResolutionWidth, MainScript.currentResolutionHeight, true);
        if (tapjoySplash != null)
        {
            tapjoySplash.SetActiveRecursively(true);
            galbelorSplash.SetActiveRecursively(false);
        }
        SendStatistics.send("Session_Started");
    }

    private void Update()
    {
        if (tapjoySplash != null)
        {
            // A click before 2.5 s jumps the timer to 2.5, so the fade begins as soon as the timer
            // passes 2.5 instead of after the full wait.
            if ((count < 2.5f) && Input.GetMouseButtonDown(0))
            {
                count = 2.5f;
            }
            if ((count > 2.5f) && (!isFading))
            {
                isFading = true;
                // isFading makes StartFade run once per stage rather than every frame while count
                // stays above the threshold.
                fadeScript.StartFade(Color.black, 5f);
            }
            if ((count > 3f) && isFading)
            {
                isFading = false;
                UnityEngine.Object.Destroy(tapjoySplash);
                count = 0f;
                tapjoySplash = null;
                galbelorSplash.SetActiveRecursively(true);
                fadeScript.StartFade(new Color(0f, 0f, 0f, 0f), 5f);
            }
        }
        else
        {
            if ((count < 3f) && Input.GetMouseButtonDown(0))
            {
                count = 3f;
            }

            if((count > 3f) && (!isFading))
            {
               isFading = true;
               fadeScript.StartFade(Color.black, 5f);
            }
            if (count > 4f)
            {

                LoadingManager.nextLevel = "Intro_pc";
                Application.LoadLevel(MainScript.loading); 
            }
        }
        // Dividing by timeScale turns scaled deltaTime back into real time: at timeScale 0.5 a
        // 0.02 s real frame reports 0.01, which becomes 0.02.
        count += Time.deltaTime / Time.timeScale;
    }
}
