/*
 * Plays each mini-game in a hand-built scene of pixel-sized boxes and checks that only its winning
 * input reaches the stage. Riddle loads a chapter's riddles and restores one at a given code.
 * Launch binds the game to a RecordingStage and waits for its Play state. Click and Drag feed the
 * engine's mouse at an object's position, which under the pixel camera is its screen point.
 * Outcomes are read from the stage's "end" and "click" entries, whose order the tests check, and
 * from RiddleManager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelMiniGameTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty call list.
    /// </summary>
    RecordingStage m_Stage = new RecordingStage();

    /// <summary>
    /// The chapter's riddles as its stage loads them, at the out phase of the riddle of that code
    /// as a save restores it.
    /// </summary>
    static void Riddle(string strChap, string strRiddle, int iCode)
    {
        LoadBundle(strChap);
        Singleton<RiddleManager>.Instance.Load(strRiddle);
        Singleton<RiddleManager>.Instance.SetData(new[] { iCode, 0 });
    }

    /// <summary>
    /// Once the scene has started, the stage takes the mini-game (which hides it) and launches it.
    /// </summary>
    void Launch(LevelMG mg)
    {
        Engine.Frame();
        // The stage is given the game before Play so its end handler can stop it.
        m_Stage.MiniGame = mg;
        mg.SetStage(m_Stage);
        mg.Play();
        // GetState is null until the first state is entered, hence the null check before reading
        // its name.
        RunUntil(() => mg.GetState() != null && mg.GetState().Name == "Play");
        Engine.Run(2);
    }

    static void Click(GameObject go)
    {
        // Under the level's pixel camera a world x, y is the screen point, so the object's
        // position is where to click; z is dropped.
        Engine.Click(new Vector2(go.transform.position.x, go.transform.position.y));
    }

    /// <summary>
    /// Presses on an object, moves the mouse up by dy pixels and releases.
    /// </summary>
    static void Drag(GameObject go, float dy)
    {
        Input.mousePosition = go.transform.position;
        // Press, move and release each get their own frame so the game sees the button go down,
        // the drag, then the release.
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.mousePosition = go.transform.position + new Vector3(0, dy, 0);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    static GameObject Child(string strName, Component parent, bool bActive = true)
    {
        GameObject go = LevelScene.Child(strName, parent.transform);
        // Objects a game should reveal itself are made inactive, so the tests can check their
        // activeSelf.
        go.SetActive(bActive);
        return go;
    }

    static bool Ended(RecordingStage stage)
    {
        // An end is any call entry beginning with "end ", whatever follows.
        return stage.calls.Any(c => c.StartsWith("end "));
    }

    [Fact]
    public void DigicodeOpensOnItsCodeOnly()
    {
        LevelMG_Digicode mg = LevelScene.Level<LevelMG_Digicode>("DigicodeGame");
        LevelScene.Clips(mg.gameObject, "Greenlight_On", "Redlight_On");
        mg.renderCamera = mg.usrCamera;
        mg.textMesh = Child("Display", mg).AddComponent<TextMesh>();
        // Digit i's key sits at x 100 + 100i, so c - '0' picks the key for a typed character.
        mg.touches = Enumerable.Range(0, 10).Select(i => LevelScene.Box(i.ToString(), mg.transform, 100 + i * 100, 400).collider).ToArray();
        Launch(mg);

        System.Action<string> type = delegate (string strCode)
        {
            foreach (char c in strCode)
            {
                Click(mg.touches[c - '0'].gameObject);
                // Each key's clip must finish before the next press, or the press would not be the
                // next digit.
                RunUntil(() => !mg.animation.isPlaying);
            }
        };
        type("1234567");
        // Seven wrong digits leave the display empty and send nothing to the stage.
        Assert.Equal(string.Empty, mg.textMesh.text);
        Assert.Empty(m_Stage.calls);
        type("5537018");
        // The end can come frames after the last digit, so the test waits for it.
        RunUntil(() => m_Stage.calls.Count > 0);
        Assert.Equal(new[] { "end LevelMG_Digicode" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ArsenalRewardsTheDiscTurnedBackToItsMark()
    {
        Riddle("Chap4", "Arsenal", 411);
        LevelMG_Arsenal mg = LevelScene.Level<LevelMG_Arsenal>("ArsenalGame");
        LevelScene.Clips(mg.gameObject, "Lion_Initie_On", "Lion_Profane_On", "ArsenalGame_Reward");
        mg.renderCamera = mg.usrCamera;
        mg.planeEasy = Child("PlaneEasy", mg, false);
        mg.planeHard = Child("PlaneHard", mg, false);
        mg.allObject = LevelScene.Interactive("Lion", mg.transform, 1100, 700);
        mg.objectReward = Child("Reward", mg, false);
        mg.m_objDisc = new[] { LevelScene.Box("Disc0", mg.transform, 640, 400), Child("Disc1", mg, false), Child("Disc2", mg, false) };
        // All three discs start at 90 degrees about y, the starting point for the degree counts
        // below.
        foreach (GameObject disc in mg.m_objDisc)
            disc.transform.localEulerAngles = new Vector3(0, 90, 0);
        Launch(mg);
        // After launch the easy plane and the third disc are shown.
        Assert.True(mg.planeEasy.activeSelf);
        Assert.True(mg.m_objDisc[2].activeSelf);

        // A degree a pixel: up 45 turns the disc from 90 to 135, back down 135 brings it to 0.
        Drag(mg.m_objDisc[0], 45);
        Engine.Run(5);
        // At 135 degrees the reward stays hidden.
        Assert.False(mg.objectReward.activeSelf);
        Drag(mg.m_objDisc[0], -135);
        // The reward shows as soon as the disc is back at 0; the end follows later.
        Assert.True(mg.objectReward.activeSelf);
        RunUntil(() => m_Stage.calls.Count > 0);
        Assert.Equal(new[] { "end LevelMG_Arsenal" }, m_Stage.calls);
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BaronCorvoOpensTheNicheWhenEveryDiscIsInLine()
    {
        Riddle("Chap1", "BaronCorvo", 111);
        LevelMG_BaronCorvo mg = LevelScene.Level<LevelMG_BaronCorvo>("CimetiereGame");
        LevelScene.Clips(mg.gameObject, "CGPorte_I");
        mg.renderCamera = mg.usrCamera;
        mg.discEasy = Child("DiscEasy", mg);
        mg.discHard = Child("DiscHard", mg);
        // The easy set has two discs at x 400 and 880; the hard set has one at 640 and is hidden
        // after launch.
        mg.discEasyColliders = new[] { LevelScene.Box("DiscA", mg.discEasy.transform, 400, 400).collider, LevelScene.Box("DiscB", mg.discEasy.transform, 880, 400).collider };
        mg.discHardColliders = new[] { LevelScene.Box("DiscC", mg.discHard.transform, 640, 400).collider };
        GameObject key = LevelScene.Interactive("Key", mg.transform, 640, 150);
        key.SetActive(false);
        mg.aCustumInteractiveObjectsEasy = new[] { key };
        mg.aCustumInteractiveObjectsHard = new GameObject[0];
        Launch(mg);
        Assert.False(mg.discHard.activeSelf);

        // Each disc starts at a random angle; dragging up by dy pixels turns it by dy degrees.
        System.Func<int, float> angle = i => mg.discEasyColliders[i].transform.localEulerAngles.y;
        // This brings disc 0 to 90 degrees, which is not the lined-up angle, so the key stays
        // hidden.
        Drag(mg.discEasyColliders[0].gameObject, 90 - angle(0));
        Assert.False(key.activeSelf);
        // angle(0) is now 90, so the drag is -90 and the disc reaches 0; disc 1 is then dragged to
        // 0 the same way.
        Drag(mg.discEasyColliders[0].gameObject, -angle(0));
        Drag(mg.discEasyColliders[1].gameObject, -angle(1));
        Assert.True(key.activeSelf);
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());

        Click(key);
        // The end is reported when the key appears, before the key's own click.
        Assert.Equal(new[] { "end LevelMG_BaronCorvo", "click Key" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GhettoGameWinsOnThePetalsInTheInitieOrderThenItsRewardEndsIt()
    {
        Riddle("Chap3", "Ghetto", 312);
        LevelMG_GhettoGame mg = LevelScene.Level<LevelMG_GhettoGame>("GhettoGame");
        LevelScene.Clips(mg.gameObject, "Reward");
        mg.goHeart = Child("Heart", mg, false);
        mg.aLeaf = new Leaf[0];
        mg.aPetal = new Petal[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject petal = Child("AllPetale" + (i + 1), mg);
            LevelScene.Clips(petal, petal.name + "_Unity_On", petal.name + "_Unity_Off");
            mg.aPetal[i] = petal.AddComponent<Petal>();
            // Petal i's collider is on a Mesh child at x 200 + 200i, one petal every 200 pixels.
            mg.aPetal[i].RealCollider = LevelScene.Interactive("Collider", Child("Mesh", petal.transform).transform, 200 + i * 200, 400).collider;
        }
        GameObject reward = LevelScene.Interactive("objReward1", mg.transform, 640, 150);
        reward.SetActive(false);
        mg.aCustumInteractiveObjectsHard = new[] { reward };
        mg.aCustumInteractiveObjectsEasy = new GameObject[0];
        Launch(mg);

        System.Action<int[]> pick = delegate (int[] aPetals)
        {
            foreach (int i in aPetals)
            {
                // Petal numbers are 1-based, hence i - 1.
                Click(mg.aPetal[i - 1].RealCollider.gameObject);
                // The next pick waits until no petal is still switching on or off.
                RunUntil(() => mg.aPetal.All(p => !p.IsOnOff()));
            }
        };
        // The plain order 1 to 5 is wrong: no reward and no end.
        pick(new[] { 1, 2, 3, 4, 5 });
        Assert.False(reward.activeSelf);
        Assert.False(Ended(m_Stage));
        // The order 3, 5, 1, 4, 2 shows the reward and finishes the riddle.
        pick(new[] { 3, 5, 1, 4, 2 });
        Assert.True(reward.activeSelf);
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());

        // Once won, the petals are no reward to pick.
        pick(new[] { 1 });
        Assert.False(Ended(m_Stage));
        Click(reward);
        // Only the last two calls are compared, since clicks before them may also have been
        // recorded.
        Assert.Equal(new[] { "end LevelMG_GhettoGame", "click objReward1" }, m_Stage.calls.Skip(m_Stage.calls.Count - 2));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void IleMoineOpensTheBellOnTheThreePortraitsOfItsAnswer()
    {
        Riddle("Chap4", "Ile_Moine", 421);
        LoadTutorials("Chap4");
        // The tutorials and a story driver are in place before launch, so the gears' first showing
        // can start the bell's tutorial.
        new GameObject("Driver").AddComponent<StoryDriver>();
        LevelMG_IleMoine mg = LevelScene.Level<LevelMG_IleMoine>("ClocheGame");
        LevelScene.Clips(mg.gameObject, "Loupiotelight_On1", "Loupiotelight_On2", "Loupiotelight_On3", "ClocheGame_Open",
            "ClocheGame_Open2", "ClocheGame_On", "ClocheGame_TextOn", "ClocheGame_TextOff", "Pictures_Right_01",
            "Pictures_Right_02", "Pictures_Left_01", "Pictures_Left_02", "ButtonValide_On", "ButtonValide_Error");
        mg.picture1 = Child("Picture1", mg);
        mg.picture2 = Child("Picture2", mg);
        mg.picture1.AddComponent<MeshRenderer>();
        mg.picture2.AddComponent<MeshRenderer>();
        mg.dateWheel = Child("DateWheel", mg).AddComponent<CompassWheel>();
        mg.countryWheel = Child("CountryWheel", mg).AddComponent<CompassWheel>();
        mg.gearsObject = Child("Gears", mg, false);
        GameObject left = LevelScene.Interactive("ButtonLeft", mg.transform, 400, 200);
        GameObject right = LevelScene.Interactive("ButtonRight", mg.transform, 880, 200);
        GameObject valid = LevelScene.Interactive("ButtonValide", mg.transform, 640, 200);
        GameObject reward = LevelScene.Interactive("objReward1", mg.transform, 640, 500);
        mg.aCustumInteractiveObjects = new[] { left, right, valid, reward };
        mg.Initialize(0);
        Launch(mg);
        Assert.True(mg.gearsObject.activeSelf);
        // The gears' first showing starts the bell's tutorial; the player closes its popup.
        Assert.True(Singleton<TutoManager>.Instance.IsStarted());
        Engine.Run(40);
        Engine.Click(new Vector2(100, 700));
        RunUntil(() => !Singleton<TutoManager>.Instance.IsStarted());

        System.Action<GameObject, int> press = delegate (GameObject button, int iTimes)
        {
            for (int i = 0; i < iTimes; i++)
            {
                Click(button);
                // Each press waits for the game's clip to finish so presses are taken one at a
                // time.
                RunUntil(() => !mg.animation.isPlaying);
            }
        };
        // The first portrait is not the first of the answer, and the bell stays shut.
        Click(valid);
        // Validating at the starting portrait plays the error clip.
        Assert.True(mg.animation.IsPlaying("ButtonValide_Error"));
        // A reward click while the bell is shut ends nothing.
        press(reward, 1);
        Assert.False(Ended(m_Stage));

        // Portraits 9, 10 and 6.
        press(right, 9);
        press(valid, 1);
        press(right, 1);
        press(valid, 1);
        press(left, 4);
        press(valid, 1);
        // The bell is open: validating again has nothing left to check.
        press(valid, 1);
        Assert.Empty(Engine.Exceptions);
        press(reward, 1);
        Assert.Equal(new[] { "end LevelMG_IleMoine", "click objReward1" }, m_Stage.calls.Skip(m_Stage.calls.Count - 2));
        // Once the game ends the riddle manager reports no phase.
        Assert.Equal(EPhaseType.NULL, Singleton<RiddleManager>.Instance.GetPhaseType());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SalomonEndsOnceBothTheRewardAndTheLetterAreTaken()
    {
        Riddle("Chap5", "Lettre", 521);
        LevelMG_Salomon mg = LevelScene.Level<LevelMG_Salomon>("SalomonGame");
        LevelScene.Clips(mg.gameObject, "Door_On");
        mg.m_goKey = Child("Key", mg, false);
        mg.goPetal = LevelScene.Interactive("objReward1", mg.transform, 400, 400);
        mg.m_goLetter = LevelScene.Interactive("BKG", mg.transform, 880, 400);
        Launch(mg);
        Assert.True(mg.m_goKey.activeSelf);
        // At launch the key is already shown and the riddle reads finished.
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());

        Click(mg.goPetal);
        // Taking the reward hides it and reports only the click; it does not end the game alone.
        Assert.False(mg.goPetal.activeSelf);
        Assert.Equal(new[] { "click objReward1" }, m_Stage.calls);
        Click(mg.m_goLetter);
        // Taking the letter second adds "end 0" before its own click.
        Assert.Equal(new[] { "click objReward1", "end 0", "click BKG" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WellFailsARareIngredientBeforeANormalOneAndWinsOnTheRecipe()
    {
        Riddle("Chap5", "Cour", 511);
        LevelMG_Well mg = LevelScene.Level<LevelMG_Well>("TheriaqueGame");
        Animation anim = LevelScene.Clips(mg.gameObject, "ManivelleU_On");
        // The crank's clip pours the water at its end.
        AnimationClip crank = new AnimationClip { length = 0.1f };
        crank.AddEvent(new AnimationEvent { functionName = "OnWaterAdded", time = 0.1f });
        anim.AddClip(crank, "Manivelle_On");
        mg.goIng_P = Child("Ing_P", mg);
        mg.goIng_I = Child("Ing_I", mg);
        mg.goRecipe = Child("Recipe", mg);
        Child("Page", mg.goRecipe.transform).AddComponent<MeshRenderer>();
        mg.aSpoon = new Well_Spoon[2];
        for (int i = 0; i < 2; i++)
        {
            mg.aSpoon[i] = LevelScene.Child("Spoon" + i, mg.transform, 100 + i * 150, 150).AddComponent<Well_Spoon>();
            mg.aSpoon[i].transform.localScale = new Vector3(80, 80, 80);
            // Spoon 0 holds 1 measure and spoon 1 holds 2.
            mg.aSpoon[i].iQuantity = i + 1;
            Child("Selected", mg.aSpoon[i]).AddComponent<MeshRenderer>();
        }
        Well_Ingredient honey = LevelScene.Child("Ing_P_Miel", mg.goIng_P.transform, 200, 600).AddComponent<Well_Ingredient>();
        Well_Ingredient opium = LevelScene.Child("Ing_P_Opium", mg.goIng_P.transform, 400, 600).AddComponent<Well_Ingredient>();
        honey.transform.localScale = opium.transform.localScale = new Vector3(80, 80, 80);
        honey.iQuantityNeeded = 2;
        // Honey needs 2 measures and opium 1, and opium is marked rare.
        opium.iQuantityNeeded = 1;
        opium.bRare = true;
        mg.aIng_P = new[] { honey, opium };
        mg.aIng_I = new Well_Ingredient[0];
        GameObject well = Child("Well", mg);
        LevelScene.Clips(well, "Unity_Liquide", "Unity_Failed", "Max_Failed");
        mg.container = LevelScene.Box("Container", well.transform, 640, 400).AddComponent<Well_Container>();
        mg.goWater = LevelScene.Box("Water", mg.transform, 1000, 400);
        Launch(mg);

        // A spoon, an ingredient, then the container takes a spoonful.
        System.Action<int, Well_Ingredient> dose = delegate (int iSpoon, Well_Ingredient ing)
        {
            Click(mg.aSpoon[iSpoon].gameObject);
            Click(ing.gameObject);
            Click(mg.container.gameObject);
        };
        // Both doses are right, but the rare opium went in before the honey.
        dose(0, opium);
        dose(1, honey);
        Assert.True(mg.container.IsFull());
        Click(mg.goWater);
        Engine.Run(5);
        // The failed pour empties the container and resets the honey's used measures to 0, with
        // nothing sent to the stage.
        Assert.True(mg.container.IsEmpty());
        Assert.Equal(0, honey.iQuantityUsed);
        Assert.Empty(m_Stage.calls);

        // Honey, the normal ingredient, goes first this time, then the opium.
        dose(1, honey);
        dose(0, opium);
        Click(mg.goWater);
        // The crank's clip pours the water at its end, so the end reaches the stage only after it
        // plays.
        RunUntil(() => m_Stage.calls.Count > 0);
        Assert.Equal(new[] { "end LevelMG_Well" }, m_Stage.calls);
        Assert.True(Singleton<RiddleManager>.Instance.IsRiddleFinish());
        Assert.Empty(Engine.Exceptions);
    }
}
