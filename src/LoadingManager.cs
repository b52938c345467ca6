using UnityEngine;

/// <summary>
/// Forwards loading-screen control to the UI registered by SetUI.
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{
    #region Properties
    ILoading m_UILoading;
    #endregion

    public void Load()
    {
        // Additive load keeps current scenes; the UI must call SetUI before Start, Stop or
        // IsPlaying.
        Application.LoadLevelAdditive("ILoading");
    }

    public void SetUI(ILoading ui)
    {
        m_UILoading = ui;
    }

    /// <summary>
    /// Permet de gérer le start de l'UI de Loading
    /// </summary>
    /// <param name="bIntro"> bIntro </param>
    public void Start(bool bIntro = false)
    {
        m_UILoading.Start(bIntro);
    }

    /// <summary>
    /// Permet de gérer le stop de l'UI de Loading
    /// </summary>
    /// <param name="bExtro"> bExtro </param>
    public void Stop(bool bExtro = false)
    {
        m_UILoading.Stop(bExtro);
    }

    /// <summary>
    /// Permet de savoir si on est en train de jouer l'UI Loading
    /// </summary>
    /// <returns> true ou false </returns>
    public bool IsPlaying()
    {
        return m_UILoading.IsPlaying();
    }
}
