/*
 * Runs a well potion-mixing minigame. The player picks one of two spoons, picks an ingredient,
 * then clicks the container to add or remove that spoon's dose. OnIntroBegin, which also runs at
 * play start, picks the ingredient set by difficulty and sizes the container to the sum of needed
 * doses. OnPlayUpdate raycasts each click against spoons, ingredients, container and water, and
 * updates the shared selection indices and usage counters. CheckContainer checks dosage and the
 * rule that rare ingredients come last, loosely at checkpoints and strictly once water is added,
 * and any failure goes through Reset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class LevelMG_Well : LevelMG
{
    public GameObject goIng_P;
    public GameObject goIng_I;
    public GameObject goRecipe;
    public Well_Spoon[] aSpoon;
    public Well_Ingredient[] aIng_P;
    public Well_Ingredient[] aIng_I;
    /// <summary>
    /// Active ingredient list, copied from aIng_I or aIng_P in OnIntroBegin; m_iIngSelected indexes
    /// into it.
    /// </summary>
    private List<Well_Ingredient> aIng;
    public Well_Container container;
    public GameObject goWater;


    /// <summary>
    /// Count of distinct ingredients with a nonzero dose in the container; it drives checkpoints,
    /// the removal rules and whether water can be drawn.
    /// </summary>
    private int m_iIngUsed;
    /// <summary>
    /// Index into aSpoon, or -1 when no spoon is held.
    /// </summary>
    private int m_iSpoonSelected = -1;
    /// <summary>
    /// Index into aIng, or -1 when no ingredient is selected.
    /// </summary>
    private int m_iIngSelected = -1;
    /// <summary>
    /// Set when a dose is removed while several ingredients are mixed; the next CheckContainer then
    /// fails at once.
    /// </summary>
    private bool m_bRemoveError;
    /// <summary>
    /// Running counter stamped on each addition, so CheckContainer can compare when ingredients
    /// were last added.
    /// </summary>
    private int iOrder;
    private bool m_bStarted = false;
    /// <summary>
    /// Set when Reset is called while the puzzle is inactive; the next OnIntroBegin consumes it to
    /// restart the tutorial.
    /// </summary>
    private bool bReset = false;

    protected override void OnIntroBegin()
    {
        // The crank clips get their own layers so they can play alongside other clips on this
        // object.
        animation["Manivelle_On"].layer = 2;
        animation["ManivelleU_On"].layer = 3;

        if (bReset)
        {
            bReset = false;
            Singleton<TutoManager>.Instance.Start("TheriaqueTUTO");
        }
        // Only the OUT phase shows the puzzle; any other phase hides ingredients, recipe and
        // spoons, and clicks are then ignored.
        if (Singleton<RiddleManager>.Instance.GetPhaseType() == EPhaseType.OUT)
        {
            int iCapacity = 0;
            m_bStarted = true;
            if (Singleton<RiddleManager>.Instance.GetRiddleDifficulty() == EDifficultyType.INITIE)
            {
                aIng = new List<Well_Ingredient>(aIng_I);
                foreach (Well_Ingredient ingredient in aIng)
                {
                    // Capacity is the total of needed doses, so the container is full exactly when
                    // a whole recipe is in; needs of 2, 3 and 1 give a capacity of 6.
                    iCapacity += ingredient.iQuantityNeeded;
                    ingredient.SetSelected(false);
                }
                foreach (Well_Spoon spoon in aSpoon)
                {
                    spoon.gameObject.SetActive(true);
                    spoon.SetSelected(false);
                }

                goIng_P.SetActive(false);
                goIng_I.SetActive(true);
                goRecipe.SetActive(true);
                goRecipe.transform.GetChild(0).renderer.material.mainTexture = Singleton<ResManager>.Instance.GetTexture("Recette2");
            }
            else
            {
                aIng = new List<Well_Ingredient>(aIng_P);
                foreach (Well_Ingredient ingredient in aIng)
                {
                    iCapacity += ingredient.iQuantityNeeded;
                    ingredient.SetSelected(false);
                }
                foreach (Well_Spoon spoon in aSpoon)
                {
                    spoon.gameObject.SetActive(true);
                    spoon.SetSelected(false);
                }
                goIng_P.SetActive(true);
                goIng_I.SetActive(false);
                goRecipe.SetActive(true);
                goRecipe.transform.GetChild(0).renderer.material.mainTexture = Singleton<ResManager>.Instance.GetTexture("Recette1");
            }
            container.SetCapacity(iCapacity);
        }
        else
        {
            goIng_P.SetActive(false);
            goIng_I.SetActive(false);
            goRecipe.SetActive(false);

            foreach (Well_Spoon spoon in aSpoon)
            {
                spoon.gameObject.SetActive(false);
            }
            m_bStarted = false;
        }
    }
    
    protected override void OnPlayBegin()
    {
        base.OnPlayBegin();
        // Re-runs the intro setup so the puzzle state matches the phase that is current when play
        // begins.
        OnIntroBegin();
    }

    protected override void OnPlayUpdate()
    {
        if (m_bStarted && Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = usrCamera.ScreenPointToRay(Input.mousePosition);

            // Spoon indices 0 and 1 are hardcoded, so aSpoon must hold at least two spoons.
            if (aSpoon[0].collider.Raycast(ray, out hit, 1000))
            {
                OnSpoonClicked(0);
            }
            if (aSpoon[1].collider.Raycast(ray, out hit, 1000))
            {
                OnSpoonClicked(1);
            }
            bool bIngClicked = false;
            // While a spoon is held, the loop stops at the first ingredient hit; with no spoon
            // held, each ingredient hit launches its description dialog instead.
            for (int i = 0; (i < aIng.Count) && !bIngClicked; ++i)
            {
                if (aIng[i].collider.Raycast(ray, out hit, 1000))
                {
                    if (m_iSpoonSelected >= 0)
                    {
                        bIngClicked = true;
                        if (m_iIngSelected == i) // already selected
                        {
                            aIng[i].SetSelected(false);
                            m_iIngSelected = -1;
                        }
                        else
                        {
                            if (m_iIngSelected >= 0)
                            {
                                aIng[m_iIngSelected].SetSelected(false);
                            }
                            aIng[i].SetSelected(true);
                            m_iIngSelected = i;
                        }
                    }
                    else
                    {
                        // The dialog key takes the third underscore-separated part of the object
                        // name, so a name like A_B_C gives C; names need at least three parts.
                        m_Stage.LaunchDialogInGame("DialIG_Theriaque_ING_" + aIng[i].gameObject.name.Split('_')[2]);
                    }

                }
            }
            // Container clicks do nothing without a spoon; with an ingredient selected they add a
            // dose, otherwise they remove one.
            if (container.collider.Raycast(ray, out hit, 1000) && m_iSpoonSelected >= 0)
            {
                if (m_iIngSelected >= 0)
                {
                    int iDose = aSpoon[m_iSpoonSelected].iQuantity;
                    if (container.Add(iDose))
                    {
                        // The ingredient counts as newly used only on its first dose.
                        if (aIng[m_iIngSelected].iQuantityUsed == 0)
                        {
                            ++m_iIngUsed;
                        }
                        aIng[m_iIngSelected].Add(iDose, iOrder);
                        ++iOrder;

                        // Light checkpoint after each successful addition while the
                        // used-ingredient count is a multiple of five, such as 5 or 10; only
                        // overdose and order are checked here.
                        if (m_iIngUsed % 5 == 0)
                        {
                            CheckContainer(false);
                        }
                    }
                }
                else
                {
                    int iDose = aSpoon[m_iSpoonSelected].iQuantity;
                    if (container.Remove(iDose))
                    {
                        Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_Vider" + UnityEngine.Random.Range(0, 4));
                        // With a single ingredient in the mix, the removed dose is taken back from
                        // it, and once that reaches zero the mix counts as unused.
                        if (m_iIngUsed == 1)
                        {
                            var firstIng = GetFirstIngUsed();
                            aIng[firstIng].Remove(iDose);
                            if (aIng[firstIng].iQuantityUsed <= 0)
                            {
                                m_iIngUsed = 0;
                            }
                        }
                        else if (container.IsEmpty())
                        {
                            // Emptying the container completely after mixing several ingredients
                            // clears all usage and restarts the order counter.
                            ResetAllIngredientUsed();
                        }
                        else
                        {
                            // A partial removal from a mix of several ingredients cannot be
                            // charged to one of them, so it is flagged and the next CheckContainer
                            // fails.
                            m_bRemoveError = true;
                        }
                    }
                }
            }

            // Drawing water needs at least one ingredient in use; this only starts the crank
            // animations and the sound.
            if (m_iIngUsed > 0 && goWater.collider.Raycast(ray, out hit, 1000))
            {
                Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_Engrenage");
                animation.Play("Manivelle_On");
                animation.Play("ManivelleU_On");
                
            }
        }
    }

    /// <summary>
    /// Fails and resets on a flagged removal, on any ingredient over its needed dose (or, when
    /// bStrict, any dose not exactly equal), or when a non-rare ingredient was last added after the
    /// earliest last-added rare one. Unused rare ingredients report int.MaxValue and unused normal
    /// ones 0, so they never break the order rule. Normal ingredients added at 0 and 1 and a rare
    /// one at 2 give max 1 ≤ min 2 and pass; a normal one added at 3 would fail. Strict success
    /// advances the riddle phase and ends the minigame.
    /// </summary>
    protected void CheckContainer(bool bStrict = false)
    {
        int iMinRare = int.MaxValue;
        int iMaxNomral = 0;
        if (m_bRemoveError)
        {
            Debug.Log("Fail ! ErrorRemove");

            Reset();
            return;
        }
        foreach (Well_Ingredient ingredient in aIng)
        {
            if (ingredient.IsRare())
            {
                if (ingredient.GetOrder() < iMinRare)
                {
                    iMinRare = ingredient.GetOrder();
                }
            }
            else if (ingredient.GetOrder() > iMaxNomral)
            {
                iMaxNomral = ingredient.GetOrder();
            }

            if (bStrict)
            {
                if (ingredient.iQuantityUsed != ingredient.iQuantityNeeded)
                {
                    Debug.Log("Fail ! ErrorDosage " + ingredient.gameObject.name);

                    Reset();
                    return;
                }
            }
            else
            {
                if (ingredient.iQuantityUsed > ingredient.iQuantityNeeded)
                {
                    Debug.Log("Fail ! ErrorDosage " + ingredient.gameObject.name);

                    Reset();
                    return;
                }
            }
        }

        if (iMaxNomral > iMinRare)
        {
            Debug.Log("Fail ! ErrorRare ");
          
            Reset();
            return;
        }
        if (bStrict)
        {
            Singleton<RiddleManager>.Instance.ChangePhase();

            m_Stage.OnMinigameEnd(GetType().Name);
        }
        else
        {
            Debug.Log("CheckPoint OK");
        }
    }

    /// <summary>
    /// When the puzzle is inactive, only records the pending reset for OnIntroBegin. Otherwise it
    /// clears doses, selections and the removal flag, plays the failure sound and error clips when
    /// bError is set, and then empties the container. iOrder keeps counting, since ingredient
    /// orders are reset and only compared with each other.
    /// </summary>
    public void Reset(bool bError = true)
    {
        if (!m_bStarted)
        {
            bReset = true;
            return;
        }

        foreach (var ing in aIng)
        {
            ing.Reset();
            ing.SetSelected(false);
        }
        m_iIngUsed = 0;
        m_bRemoveError = false;
        m_iIngSelected = -1;
        foreach (var spoon in aSpoon)
        {
            spoon.SetSelected(false);
        }
        m_iSpoonSelected = -1;
        if (bError)
        {
            Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_MelangeEchec");
            container.ShowError();
        }
        
        container.Reset();
    }

    /// <summary>
    /// Returns the index of the first aIng entry with a nonzero dose, or -1 if none; the only
    /// caller uses it when exactly one ingredient is in use.
    /// </summary>
    protected int GetFirstIngUsed()
    {
        for (int i = 0; i < aIng.Count; ++i)
        {
            if (aIng[i].iQuantityUsed > 0)
            {
                return i;
            }
        }
        return -1;
    }

    protected void ResetAllIngredientUsed()
    {
        iOrder = 0;
        m_bRemoveError = false;
        foreach (var ing in aIng)
        {
            ing.Reset();
        }
        m_iIngUsed = 0;
    }
    /// <summary>
    /// Toggles the clicked spoon and deselects the other one through (iSpoon + 1) % 2, which
    /// assumes exactly two spoons; dropping a spoon also drops the ingredient selection, since a
    /// dose needs both.
    /// </summary>
    protected void OnSpoonClicked(int iSpoon)
    {
        if (aSpoon[iSpoon].SwitchSelection())
        {
            m_iSpoonSelected = iSpoon;
        }
        else
        {
            if (m_iIngSelected >= 0)
            {
                aIng[m_iIngSelected].SetSelected(false);
                m_iIngSelected = -1;
            }
            m_iSpoonSelected = -1;
        }
        aSpoon[(iSpoon + 1) % 2].SetSelected(false);
    }

    /// <summary>
    /// Strict final check once the water has been added.
    /// </summary>
    public void OnWaterAdded()
    {
        CheckContainer(true);
    }

    /// <summary>
    /// Only plays the well-water sound; checking waits for OnWaterAdded.
    /// </summary>
    public void OnWaterBeginAdd()
    {
        Singleton<SoundManager>.Instance.PlaySound("Chap5_EnigmePuits_EauPuits");
    }
}
