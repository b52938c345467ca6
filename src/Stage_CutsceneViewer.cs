/*
 * Stage that loads an empty level and plays the names in m_aCutscene one after another, drawing
 * the current position and name at the top left. Play hides the HUD and launches the level, and
 * OnLevelBegin calls LaunchNext after half a second. The index moves on when a cutscene ends, and
 * Q or D step back or forward during playback. Once the index leaves the array range, LaunchNext
 * stops the stage.
 */
using UnityEngine;

public class Stage_CutsceneViewer : Stage
{
    /// <summary>
    /// Index into m_aCutscene of the current cutscene, starting at 0; any value outside 0..Length-1
    /// makes LaunchNext stop the stage and OnGUI draw nothing.
    /// </summary>
    int m_iCutscene;
    GUIStyle mStyle;

    public Stage_CutsceneViewer(Chapter chap) : base (chap)
    {
        m_strLevel = "EmptyLevel";
        m_strName = "CutsceneViewer";
        m_aDialog = new string[0];
        m_aRiddle = new string[0];
        mStyle = new GUIStyle();
        mStyle.normal.textColor = Color.white;
        mStyle.fontSize = 22;
        mStyle.fontStyle = FontStyle.Bold;
    }

    public override void Play()
    {
        Singleton<HUDManager>.Instance.DisableAll(true);
        // The black texture becomes the label background, so the caption stays readable over any
        // cutscene.
        mStyle.normal.background = (Texture2D)Singleton<ResManager>.Instance.GetTexture("Black");
        LaunchLevel();
    }

    protected override void OnLevelBegin()
    {
        WaitAndDo(0.5f, LaunchNext);
    }

    public void LaunchNext()
    {
        if (m_iCutscene < m_aCutscene.Length && m_iCutscene >= 0)
        {
            LaunchCutscene(m_aCutscene[m_iCutscene], false);
        }
        else
        {
            Stop();
        }
    }

    public override void Update()
    {
        base.Update();

        if (GetState() == Cutscene)
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                StopCutscene(m_aCutscene[m_iCutscene], Level, false);
                // Q at index 0 moves the index to -1, which LaunchNext treats as the end of the
                // list.
                m_iCutscene--;
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                StopCutscene(m_aCutscene[m_iCutscene], Level, false);
                m_iCutscene++;
            }
        }
    }

    protected override void OnCutsceneEnd(string strCutscene)
    {
        StopCutscene(m_aCutscene[m_iCutscene], Level, false);
        m_iCutscene++;
    }

    public override void OnGUI()
    {
        if (m_iCutscene < m_aCutscene.Length && m_iCutscene >= 0)
        {
            Color c = GUI.backgroundColor;
            GUI.backgroundColor = Color.black;
            // Shows a 1-based position, e.g. index 1 of seven gives "2/7 : " followed by that
            // cutscene's name.
            GUI.Label(new Rect(0, 0, 300, 30), (m_iCutscene + 1) + "/" + m_aCutscene.Length + " : " + m_aCutscene[m_iCutscene], mStyle);
            GUI.backgroundColor = c;
        }
    }
}
