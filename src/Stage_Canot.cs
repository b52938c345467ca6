/*
 * Runs one stage as a step machine kept in m_iStep. At step 0, Play removes Occhi, saves and shows
 * the intro cutscene with the HUD locked; two seconds after the intro ends, the CanotOcchi
 * dialogue plays. When that dialogue ends, the HUD and gazette page 3 are unlocked, step 1 is
 * saved and the riddle starts. OnGetObject then puts Occhi back and saves step 2. Clicking Occhi
 * at step 2 plays the second Occhi dialogue, whose end sets step 20; the next level begin turns 20
 * into 21 and plays the end cutscene, after which the chapter moves on.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Stage_Canot : Stage
{
    /// <summary>
    /// Stage progress: 0 before the intro, 1 after the first Occhi dialogue, 2 after the riddle
    /// object, 20 after the second dialogue, 21 once the end cutscene is launched.
    /// </summary>
    private int m_iStep;
    /// <summary>
    /// Set when the second Occhi dialogue ends, so a later click on Occhi falls back to the
    /// no-action line; it is not passed to Save.
    /// </summary>
    private bool isDialFinish;
    /// <summary>
    /// Occhi's object, taken from interactive slot 0 in Play before it is removed at step 0, so
    /// OnGetObject can add the same object back.
    /// </summary>
    private UnityEngine.GameObject goOcchi;

    public Stage_Canot(Chapter chap) :
        base(chap)
    {
        m_strLevel = "Canot";
        m_strName = "Canot";
        m_iPageGazette = 3;

        m_strAmbienceSFX = "Chap3_Ambiance_Canot";

        m_aCutscene = new string[2];
        m_aCutscene[0] = "CUT_Chap3_Cut1";//cutscene c√īte Yeats Occhi qui fume
        m_aCutscene[1] = "ACT_Chap3_Intro";//intro chapitre

        m_aDialog = new string[5];
        m_aDialog[0] = "DIALINGAME_NoAction";//refus d'intervention
        m_aDialog[1] = "DIALinGame_Chap3_CanotOcchi";//Occhi vous ecoutez
        m_aDialog[2] = "Trigger_Chap3_crosse";//D√©s calepin - touch√© crosse
        m_aDialog[3] = "Trigger_Chap3_caisse";//calepin AVPD - touch√© caisse
        m_aDialog[4] = "DIALinGame_Chap3_CanotOcchi2";//occhi passe au lieu de rdv

        m_aSoundsDelayed = new string[5];
        m_aSoundsDelayed[0] = "Chap3_Ambiance_Canot_Floorish01";
        m_aSoundsDelayed[1] = "Chap3_Ambiance_Canot_Floorish02";
        m_aSoundsDelayed[2] = "Chap3_Ambiance_Canot_Floorish03";
        m_aSoundsDelayed[3] = "Chap3_Ambiance_Canot_Floorish04";
        m_aSoundsDelayed[4] = "Chap3_Ambiance_Canot_Floorish05";

        m_aRiddle = new string[1];                              
        m_aRiddle[0] = m_strName;
    }
    protected override int[] GetTriggers()
    {
        int[] triggers = null;

        return triggers;
    }
    protected override void SetTriggers(int[] triggers)
    {
        if (triggers == null)
        {
            return;
        }
        foreach (int iTrigger in triggers)
        {
            switch (iTrigger)
            {
                case 0:
                    break;
                case 1:
                    break;
            }
        }
    }
	protected override void SetStep(int iStep)
	{
		switch (iStep)
		{
        case 0:
			break;
        case 1:
			break;
        }
        m_iStep = iStep;
    }
	
    void  LaunchDialog0(){
        LaunchDialogInGame(m_aDialog[1]);
    }
    
    protected override void OnLevelBegin()
    {
		if (m_iStep<1){
			Singleton<HUDManager>.Instance.Stop(true);
		}
		
		// Moving the step to 21 before launching keeps a later level begin from playing the end
		// cutscene again.
		if(m_iStep== 20)
        {
			m_iStep = 21;
            // LAUNCH CUTSCENE END CANOE
			LaunchCutscene(m_aCutscene[0],true);
        }
    }
    
    protected override void OnDialogInGameEnd(string strDialog)
    {
        switch (strDialog)
        {
            //-----------------------------
            //OCCHI VOUS ECOUTEZ
            case "DIALinGame_Chap3_CanotOcchi":
                Singleton<HUDManager>.Instance.Lock(false);
                Singleton<GazetteManager>.Instance.UnlockPage(3);
                m_iStep = 1;
                Save(m_iStep);
                Singleton<RiddleManager>.Instance.StartRiddle(false);
                break;
            //-----------------------------
            //OCCHI ET YEATS TRAVAILLENT
            case "DIALinGame_Chap3_CanotOcchi2":
                isDialFinish = true;
				m_iStep = 20;
                break;
        }
        StopDialogInGame(strDialog);
    }

    public override void Play()
    {
        goOcchi = m_Level.GetInteractiveObject(0);
		if(m_iStep== 0)
        {
            m_Level.RemoveInteractiveObject(goOcchi);
			Save(m_iStep);
            LaunchCutscene ("ACT_Chap3_Intro", false);
            Singleton<HUDManager> .Instance .Lock (true);
        }
        else
        {
            LaunchLevel ();
        }
        base.Play();
    }

    protected override void OnCutsceneEnd (string strCutscene)
    {
        if (strCutscene =="ACT_Chap3_Intro")
        {
            StopCutscene (strCutscene, this.Level, false);
            // LaunchDialog0 opens m_aDialog[1], whose end is handled by the first case of
            // OnDialogInGameEnd.
            WaitAndDo (2f, LaunchDialog0);
        }
        else
        {
            // Any cutscene other than the intro can here only be the end cutscene launched from
            // step 20, so its end closes the stage by advancing the chapter.
            m_Chapter.Next(true);
        }
    }

    protected override void OnHUDEnd (string strName, int iAnswer)
    {
        StopHUD (strName);
    }

    public override void OnInteractiveObjectClick (UnityEngine.GameObject objClick)
    {
        switch (objClick.name)
        {
            //----
            case "Canot_ElementAVPD":
                LaunchDialogInGame(m_aDialog[3]);
                m_Level.RemoveInteractiveObject(objClick);
                break;
            //----
            case "Occhi":
                   // Occhi gives m_aDialog[4] only at step 2 and before that dialogue has
                   // finished; at any other step the no-action dialogue plays.
                   if (m_iStep==2 && !isDialFinish){
					LaunchDialogInGame(m_aDialog[4]);}
				else{LaunchDialogInGame(m_aDialog[0]);}
				break;
            //----
            case "Crosse":
                LaunchDialogInGame(m_aDialog[2]);
                m_Level.RemoveInteractiveObject(objClick);
                break;
        }
    }

    public override void OnGetObject (string strName)
    {
        m_Level.AddInteractiveObject(goOcchi);
        Singleton<GazetteManager> .Instance .UnlockRiddle (3);
        m_iStep = 2;
        Save (m_iStep);
    }

} //class
