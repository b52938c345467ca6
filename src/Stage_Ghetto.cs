/*
 * Drives a stage where two ingredients must be collected before the rose starts the minigame;
 * progress is kept in m_iStep and the ingredient flags are saved as triggers. The first rose click
 * with both ingredients moves step 0 to 1, unlocks an article and starts the riddle, and winning
 * the minigame at step 1 saves step 2. Each later level begin plays the piece for the current
 * step: the win dialogue (its end gives 3), the incursion cutscene (its end gives 4) and the
 * OcchiEnd dialogue (its end gives 5). Any step above 4 advances the chapter.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Stage_Ghetto : Stage
{
    private int m_iStep;
    private bool bRose;
    private bool bAgaric;
    /// <summary>
    /// True only from a step 0 play until LaunchDialog0 runs two seconds later; while it is set, a
    /// level begin stops the HUD.
    /// </summary>
    private bool bWait;

    public Stage_Ghetto(Chapter chap) :
        base(chap)
    {
        m_strLevel = "Ghetto";
        m_strLevelMG = "GhettoGame";
        m_strName = "Ghetto";
        m_iPageGazette = 3;

        m_strAmbienceMusic = "Chap3_Musique_Place";
        m_aCutscene = new string[1];
        m_aCutscene[0] = "CUT_Chap3_Incursion3";

        m_aDialog = new string[5];
        m_aDialog[0] = "DIALINGAME_NoAction";
        m_aDialog[1] = "DIALmonologue_Chap3_CampoGheto";
        m_aDialog[2] = "DIAL_Chap3_OcchiEnd";
        m_aDialog[3] = "Guetto_NoRose";
        m_aDialog[4] = "DIAL_Chap3_GhettoWin";

        m_aRiddle = new string[1];                              
        m_aRiddle[0] = m_strName;
    }
    protected override int[] GetTriggers()
    {
        // Slot 0 holds the rose flag and slot 1 the agaric flag, as 1 or 0; SetTriggers reads the
        // same slots.
        int[] triggers = new int[2];
        triggers[0] =(bRose == true)?1:0;
        triggers[1] = (bAgaric == true)?1:0;
        return triggers;
    }
    protected override void SetTriggers(int[] triggers)
    {
        if (triggers == null)
        {
            return;
        }

		bRose = (triggers[0] == 1);
		bAgaric = (triggers[1] == 1);
        // A restored flag hides the Ing_Rose pickup or removes interactive object 2, so the scene
        // matches what the click handlers leave after a pickup.
        if(bRose==true)
        {
            m_Level.SetEditableObjectVisible("Ing_Rose", false);
        }
        if(bAgaric==true)
        {
            m_Level.RemoveInteractiveObject(m_Level.GetInteractiveObject(2));
        }
    }
	protected override void SetStep(int iStep)
	{
		m_iStep = iStep;
    }
    void  LaunchDialog0(){
        // LAUNCH DIALOG 0
		bWait = false;
        LaunchDialogInGame(m_aDialog[1]);
    }

    protected override void OnLevelBegin()
    {
        if(bWait == true)
        {
            Singleton<HUDManager>.Instance.Stop(true);
        }

        // STEP 2
        if (m_iStep == 2)
        {
            LaunchDialogInGame(m_aDialog[4]);
        }
        // STEP 3
        if (m_iStep == 3)
        {
            LaunchCutscene("CUT_Chap3_Incursion3", true);
        }
        // STEP 4
        if (m_iStep == 4)
        {
            LaunchDialog(m_aDialog[2]);
        }
        if (m_iStep > 4)
        {
            m_Chapter.Next(true);
        }
    }
    protected override void OnDialogEnd (string strDialog)
    {
        // Any full dialogue end advances the step; in this class only the step 4 OcchiEnd dialogue
        // is launched this way, so 4 becomes 5 and the next level begin advances the chapter.
        m_iStep++;
        StopDialog(strDialog);
    }
    protected override void OnDialogInGameEnd(string strDialog)
	{
		// Only the win dialogue advances the step, from 2 to 3; the other in-game dialogues leave
		// it alone.
		if(strDialog == m_aDialog[4]){m_iStep++;}
		StopDialogInGame(strDialog);
    }
    public override void Play()
    {
        if (m_iStep == 0)
        {
            Save(m_iStep);
			bWait = true;
			WaitAndDo(2f, LaunchDialog0);
        }
		else
		{
			bWait = false;
		}
		base.Play();
        LaunchLevel ();
	}
    protected override void OnCutsceneEnd (string strCutscene)
    {
        switch (strCutscene)
        {
            case "CUT_Chap3_Incursion3":
                // Moving 3 to 4 makes the next level begin play the OcchiEnd dialogue instead of
                // replaying the cutscene.
                m_iStep++;
				break;
            default :
                break;
        }
        StopCutscene(strCutscene, this.Level, true);
    }

    protected override void OnHUDEnd (string strName, int iAnswer)
    {
        StopHUD (strName);
    }
    public override void OnInteractiveObjectClick (UnityEngine.GameObject objClick)
	{
        switch (objClick.name)
        {
            case "Rose":
			// Without both ingredients, the rose only plays the Guetto_NoRose line. Once both are
			// held, every click relaunches the minigame, and only the first click, at step 0,
			// moves to step 1.
			if(bRose==true && bAgaric ==true)
			{
				if(m_iStep==0)
				{
					m_iStep++;
					Singleton<GazetteManager>.Instance.UnLockArticle(3, 8, true);
					Singleton<RiddleManager>.Instance.StartRiddle(false);
				}
				LaunchMinigame();
			}
			else
			{LaunchDialogInGame(m_aDialog[3]);}
				break;
                //---
            case "Ing_Rose":
                if (bRose == false)
                {
                    bRose = true;
                    Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_ROSES_ROUGES, true);
                    m_Level.SetEditableObjectVisible("Ing_Rose", false);
                }
                break;
                //---
            case "Ing_Agaric":
                if (bAgaric == false)
                {
                    bAgaric = true;
                    Singleton<GazetteManager>.Instance.UnLockIngredient(EIngredients.ING_AGARIC, true);
                    m_Level.RemoveInteractiveObject(objClick);
                }
                break;
        }
    }

    public override void OnMinigameEnd(string strLevelMG)
    {
        // At step 1 a win gives step 2, which opens the win dialog on the next level begin; a
        // replay later on leaves the step where it is.
        if (m_iStep == 1)
            m_iStep++;
        Singleton<GazetteManager>.Instance.UnLockArticle(3, 9, true);
        Save(m_iStep);
        StopMinigame();
    }
}//class
