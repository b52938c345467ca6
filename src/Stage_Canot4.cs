/*
 * Runs a short stage through m_iStep. At step 0, Play saves, locks the HUD and shows the intro
 * cutscene; two seconds after the intro ends, the first Occhi dialogue plays. Its end unlocks the
 * HUD and gazette page 2, sets step 1 and starts the riddle, and OnGetObject then unlocks riddle 2
 * and saves step 2. On the next level begin, step 2 becomes 10 and the second dialogue plays; its
 * end sets 20, and the following level begin sets 21 and plays the end cutscene, whose end
 * advances the chapter.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Stage_Canot4 : Stage {
    /// <summary>
    /// Progress values used: 0, 1, 2, 10, 20 and 21; each level-begin branch moves the step off its
    /// trigger value before launching, so each fires once.
    /// </summary>
    private int m_iStep;
    private bool isDialFinish;
    private UnityEngine.GameObject goOcchi;

    public Stage_Canot4(Chapter chap) :
        base(chap) {
        m_strLevel = "Canot4";
        m_strName = "Canot4";
        m_iPageGazette = 2;

        m_strAmbienceSFX = "Chap2_Ambiance_Canot";
        m_aSoundsDelayed = new string[0];

        m_aCutscene = new string[2];
        m_aCutscene[0] = "CUT_Chap2_Cut1";//cutscene c√īte Yeats Occhi qui fume
        m_aCutscene[1] = "ACT_Chap2_Intro";//intro chapitre

        m_aDialog = new string[2];
        m_aDialog[0] = "DIALinGAME_Chap2_OcchiTaxi";//Occhi vous ecoutez
        m_aDialog[1] = "DIALinGAME_Chap2_OcchiTaxi2";//occhi passe au lieu de rdv


        m_aRiddle = new string[1];
        m_aRiddle[0] = m_strName;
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
    protected override void SetStep(int iStep) {
        switch (iStep) {
            case 0:
                break;
            case 1:
                break;
        }
        m_iStep = iStep;
    }

    void LaunchDialog0() {
        // LAUNCH PREMIER DIALOGUE
        LaunchDialogInGame(m_aDialog[0]);
    }

    protected override void OnLevelBegin() {
        if (m_iStep < 1) {
            Singleton<HUDManager>.Instance.Stop(true);
        }
        if (m_iStep == 2) {
            m_iStep = 10;
            LaunchDialogInGame(m_aDialog[1]);
        }

        if (m_iStep == 20) {
            m_iStep = 21;
            // LAUNCH CUTSCENE END CANOE
            LaunchCutscene(m_aCutscene[0], true);
        }
    }

    protected override void OnDialogInGameEnd(string strDialog) {
        switch (strDialog) {

            //-----------------------------
            //OCCHI VOUS ECOUTEZ
            case "DIALinGAME_Chap2_OcchiTaxi":
                Singleton<HUDManager>.Instance.Lock(false);
                Singleton<GazetteManager>.Instance.UnlockPage(2);
                m_iStep = 1;
                Singleton<RiddleManager>.Instance.StartRiddle(false);
                break;
            //-----------------------------
            //OCCHI ET YEATS TRAVAILLENT
            case "DIALinGAME_Chap2_OcchiTaxi2":
                m_iStep = 20;
                break;
        }
        StopDialogInGame(strDialog);
    }

    public override void Play() {
        if (m_iStep == 0) {
            Save(m_iStep);
            // LAUNCH INTRO
            LaunchCutscene("ACT_Chap2_Intro", false);
            Singleton<HUDManager>.Instance.Lock(true);
        }
        else {
            LaunchLevel();
        }

        base.Play();
    }

    protected override void OnCutsceneEnd(string strCutscene) {
        if (strCutscene == "ACT_Chap2_Intro") {
            StopCutscene(strCutscene, this.Level, false);
            // LaunchDialog0 opens m_aDialog[0], whose end is handled by the first case of
            // OnDialogInGameEnd.
            WaitAndDo(2.0f, LaunchDialog0);
        }
        else {
            // Any cutscene but the intro, here the end cutscene launched at step 20, finishes the
            // stage.
            m_Chapter.Next(true);
        }
    }

    /// <summary>
    /// The object name is not checked: any object received unlocks riddle 2 and saves step 2.
    /// </summary>
    public override void OnGetObject(string strName) {
        Singleton<GazetteManager>.Instance.UnlockRiddle(2);
        m_iStep = 2;
        Save(m_iStep);
    }
}
