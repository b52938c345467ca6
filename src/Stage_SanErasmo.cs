/*
 * Runs a stage of two riddles, a map minigame and two cutscenes, with progress in m_iStep and
 * Yeats shown angry or normal. Talking to the angry Yeats at step 0 plays a dialogue whose end
 * sets 10, and the next level begin starts the Password riddle. Its reward saves 20, after which
 * Yeats gives the win dialogue; that dialogue shows the map, makes Yeats normal and starts the
 * stage riddle. Any other reward saves 40, which ends the minigame level and, on level begin,
 * leads through a dialogue and two cutscenes to the next stage of the chapter.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Stage_SanErasmo : Stage {
    private int m_iStep;
    private UnityEngine.GameObject YeatsNormal;
    private UnityEngine.GameObject YeatsAngry;
    private UnityEngine.GameObject Trefle;
    private UnityEngine.GameObject Map;

    public Stage_SanErasmo(Chapter chap) :
        base(chap) {
        m_strLevel = "San_Erasmo";
        m_strName = "SanErasmo";
        m_iPageGazette = 2;
        m_strLevelMG = "MapGame";

        m_strAmbienceSFX = "Chap2_SanErasmo_Ambiance";
        m_strAmbienceMusic = "Chap2_SanErasmo_Musique";
        m_aSoundsDelayed = new string[0];

        m_aCutscene = new string[2];
        m_aCutscene[0] = "CUT_Chap2_Cut2";
        m_aCutscene[1] = "ACT_Chap2_Act3";

        m_aDialog = new string[5];
        m_aDialog[0] = "Trigger_Chap2_trefle";
        m_aDialog[1] = "DIAL_Chap2_Yeats";
        m_aDialog[2] = "DIAL_Chap2_YeatsWRONG";
        m_aDialog[3] = "DIAL_Chap2_YeatsWin";
        m_aDialog[4] = "DIAL_Chap2_YeatsGUNS";

        m_aRiddle = new string[2];
        m_aRiddle[0] = m_strName;
        m_aRiddle[1] = "Password";
    }

    protected override int[] GetTriggers() {
        int[] triggers = null;
        return triggers;
    }

    protected override void SetTriggers(int[] triggers) {
        if (triggers == null) {
            return;
        }
        foreach (int iTrigger in triggers) {
            switch (iTrigger) {
                case 0:
                    break;
                case 1:
                    break;
            }
        }
    }

    /// <summary>
    /// Exactly one of the two Yeats objects is active after a call.
    /// </summary>
    void SetYeatsState(bool bAngry) {
        YeatsNormal.SetActive(!bAngry);
        YeatsAngry.SetActive(bAngry);
    }

    protected override void SetStep(int iStep) {
        // Objects are refetched from fixed interactive slots on each call, so the other methods
        // that use them need SetStep to have run.
        YeatsNormal = m_Level.GetInteractiveObject(2);
        YeatsAngry = m_Level.GetInteractiveObject(1);
        Trefle = m_Level.GetInteractiveObject(0);
		Map = m_Level.GetInteractiveObject(3);
        // Only the saved values 0, 20 and 40 restore visibility: the map stays hidden in all
        // three, and Yeats is normal only from 40.
        switch (iStep) {
            case 0:
                Map.SetActive(false);
                SetYeatsState(true);
                break;
            case 20:
                Map.SetActive(false);
                SetYeatsState(true);
                break;
            case 40:
                Map.SetActive(false);
                SetYeatsState(false);
                break;
        }
        m_iStep = iStep;
    }

    void LaunchDialog0() {
        LaunchDialog(m_aDialog[1]);
    }

    protected override void OnLevelMGBegin() {
        // Once the step is 40, the minigame level is closed as soon as it begins.
        if (m_iStep == 40) // END THIS LEVEL
        {
            StopMinigame();
        }
    }

    protected override void OnLevelBegin() {
        // Each branch moves the step off its trigger value before launching, except step 20, which
        // stops the Password riddle on every level begin at that step.
        if (m_iStep == 10) {
            m_iStep = 11;
            Singleton<RiddleManager>.Instance.StartRiddle("Password");
        }
        if (m_iStep == 20) {
            Singleton<RiddleManager>.Instance.StopRiddle();
        }
        if (m_iStep == 40) {
            m_iStep = 41;
            LaunchDialog(m_aDialog[4]);
        }
        if (m_iStep == 50) {
            m_iStep = 51;
            LaunchCutscene(m_aCutscene[1], false);
        }
        if (m_iStep == 60) {
            m_iStep = 61;
            LaunchCutscene(m_aCutscene[0], true);
        }
    }

    protected override void OnDialogInGameEnd(string strDialog) {
        StopDialogInGame(strDialog);
    }

    protected override void OnDialogEnd(string strDialog) {
        switch (strDialog) {
            case "DIAL_Chap2_Yeats":
                // 10 starts the Password riddle on the next level begin.
                m_iStep = 10;
                break;
            case "DIAL_Chap2_YeatsWin":
                m_iStep = 25;
                Map.SetActive(true);
                Singleton<RiddleManager>.Instance.StartRiddle(m_strName);
                SetYeatsState(false);
                break;
            case "DIAL_Chap2_YeatsGUNS":
                m_iStep = 50;
                break;
        }
        StopDialog(strDialog);
    }

    public override void Play() {
        base.Play();
        LaunchLevel();

        if (m_iStep == 0) {
            Save(m_iStep);
        }
    }

    public override void OnInteractiveObjectClick(UnityEngine.GameObject objClick) {
        switch (objClick.name) {
            case "Map":
                LaunchMinigame();
                break;
            case "Trefle":
                Singleton<GazetteManager>.Instance.UnLockArticle(2, 9, true);
                m_Level.RemoveInteractiveObject(objClick);
                LaunchDialogInGame(m_aDialog[0]);
                break;

            case "Yeats_Angry":
                // Step 0 plays the first dialogue, step 20 plays the win dialogue once (the step
                // is 21 afterwards), and every other step plays the wrong-answer line.
                switch (m_iStep) {
                    case 0:
                        LaunchDialog(m_aDialog[1]);
                        break;
                    case 20:
                        LaunchDialog(m_aDialog[3]);
                        m_iStep = 21;
                        break;
                    default:
                        LaunchDialog(m_aDialog[2]);
                        break;
                }
                break;
        }
    }

    protected override void OnCutsceneEnd(string strCutscene) {
        // The end of the Act3 cutscene sets 60 so the next level begin plays the final cutscene;
        // any other cutscene end advances the chapter.
        if (strCutscene == m_aCutscene[1]) {
            m_iStep = 60;
            StopCutscene(m_strCutscene, this.Level, false);
        }
        else {
            m_Chapter.Next(true);
        }
    }

    public override void OnGetObject(string strName) {
        // Only the Password reward is named; any other object counts as the map reward and saves
        // 40.
        if (strName == "Password_Reward") {
            m_iStep = 20;
            Singleton<GazetteManager>.Instance.UnLockArticle(2, 7, true);
            Save(m_iStep);
        }
        else {
            Singleton<GazetteManager>.Instance.UnLockArticle(7, 8, true);
            m_iStep = 40;
            Save(m_iStep);
        }
    }

}
