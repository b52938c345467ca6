using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each compass mini-game played by a CompassFaceMG on the shipped riddle's MINIGAME phase, from its first
/// level until the face has ended the phase.
/// </summary>
public class CompassMiniGameTests : GameTest
{
    Camera cam;
    CompassFaceMG face;

    [Fact]
    public void MiniGame1TracedToEachFinishCountLoadsTheNextLevelAndEndsThePhase()
    {
        MiniGame1 game = new GameObject("MiniGame1").AddComponent<MiniGame1>();
        game.ampoule = Ampoule();
        game.caseMg1 = Prefab("caseMg1");
        game.order1 = game.order2 = game.order3 = Prefab("order");
        Board("P_{0}_{1}", 3, 3, "Capsule_1");
        game.usrCamera = cam;
        StartFace(game, null);
        RunUntil(() => game.Path.Count == 1);
        Assert.Equal(1, game.gameType);
        // The empty cell stops the path.
        Press(1, 0, 1, 1);
        Assert.Equal(2, game.Path.Count);
        Press(2, 0);
        RunUntil(() => game.gameType == 2);
        Assert.True(Lit(0));
        Press(0, 1, 0, 2);
        EndsThePhase();
    }

    [Fact]
    public void MiniGame2LinkingEachPairsEndsWinsItsBoardsAndEndsThePhase()
    {
        MiniGame2 game = new GameObject("MiniGame2").AddComponent<MiniGame2>();
        game.circle = Prefab("circle");
        game.up = game.down = game.left = game.right = Prefab("line");
        game.ampoule = Ampoule();
        game.plane = new GameObject("plane");
        game.mg2Off = new GameObject("mg2Off");
        game.mg2On = new GameObject("mg2On");
        foreach (GameObject go in Board("Point_{0}_{1}", 3, 3, "Capsule_"))
            go.AddComponent<MG2_ActionClick>().game = game;
        StartFace(game, "MG2_RiddleViewer");
        Engine.Frame();
        // A key press does not solve the board.
        Input.SetKey(KeyCode.A, true);
        Engine.Frame();
        Input.SetKey(KeyCode.A, false);
        Assert.False(game.IsFinish());
        // The far end is no neighbour of the path's start: not linked.
        Press(0, 0, 2, 0);
        Assert.Equal(0, game.capsuleId);
        Press(1, 0, 2, 0);
        Assert.Equal(1, game.capsuleId);
        Assert.True(Lit(0));
        Press(0, 0, 1, 0, 2, 0, 2, 1, 1, 1, 0, 1);
        EndsThePhase();
    }

    [Fact]
    public void Minigame3ChainedFromItsStartsWinsItsBoardsAndEndsThePhase()
    {
        Minigame3 game = new GameObject("Minigame3").AddComponent<Minigame3>();
        game.casePuzzle = Prefab("casePuzzle");
        game.caseStart = new[] { Prefab("caseStart0"), Prefab("caseStart1") };
        game.ampoule = Ampoule();
        game.aGrid = new GameObject[33];
        foreach (GameObject go in Board("Grid_{0}_{1}", 3, 2, "Capsule_1"))
            game.aGrid[(int)go.transform.position.x * 11 + (int)go.transform.position.y] = go;
        game.usrCamera = cam;
        StartFace(game, "MG3_RiddleViewer");
        // A tile that is not next to the chain's end is not taken.
        Press(2, 0, 1, 0);
        Assert.False(Lit(0));
        Press(2, 0);
        Assert.True(Lit(0));
        Press(0, 1, 2, 1);
        EndsThePhase();
    }

    [Fact]
    public void Minigame4PathsCoveringTheBoardWinItAndEndThePhase()
    {
        Minigame4 game = new GameObject("Minigame4").AddComponent<Minigame4>();
        game.Bases = new[] { Prefab("end"), Prefab("up"), Prefab("right"), Prefab("down"), Prefab("left") };
        game.ampoule = Ampoule();
        game.Cases = Board("Case_{0}_{1}", 7, 7, "Capsule_").Select(go => go.collider).ToArray();
        game.usrCamera = cam;
        StartFace(game, "MG4_RiddleViewer");
        // The pair linked along the edge leaves cells bare: no win.
        Drag(Enumerable.Range(0, 7).Select(x => new Vector2(x, 0)).Concat(Enumerable.Range(1, 6).Select(y => new Vector2(6, y))));
        Assert.False(Lit(0));
        Drag(Serpentine(0, 6));
        Assert.True(Lit(0));
        Drag(Serpentine(0, 2));
        Drag(Serpentine(3, 6));
        EndsThePhase();
    }

    /// <summary>
    /// Rows y0 to y1, the first left to right, the next back, and so on.
    /// </summary>
    static IEnumerable<Vector2> Serpentine(int y0, int y1)
    {
        for (int y = y0; y <= y1; y++)
            for (int i = 0; i < 7; i++)
                yield return new Vector2((y - y0) % 2 == 0 ? i : 6 - i, y);
    }

    /// <summary>
    /// Plays Compass's Face state (the face's Update) and Corto's fade (FadeManager.OnGUI).
    /// </summary>
    class FaceDriver : MonoBehaviour
    {
        public CompassFace face;
        void Update() { face.Update(); }
        void OnGUI() { Singleton<FadeManager>.Instance.OnGUI(); }
    }

    /// <summary>
    /// The riddle in its MINIGAME phase (its file swapped for strFile), and the face zoomed in until it plays.
    /// </summary>
    void StartFace(CompassMG game, string strFile)
    {
        LoadBundle("Chap0");
        LoadBundle("Chap0_RiddleViewer");
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Add("Chap0");
        IHelp help = new GameObject("IHelp").AddComponent<IHelp>();
        help.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "IHelp_In");
        help.animation.AddClip(new AnimationClip(), "IHelp_Out");
        help.m_aButtons = new IHelp_Button[5];
        for (int i = 0; i < 5; i++)
            (help.m_aButtons[i] = new GameObject("Clue" + i).AddComponent<IHelp_Button>()).transform.parent = help.transform;
        help.outCollider = new Collider[] { help.gameObject.AddComponent<BoxCollider>(), help.gameObject.AddComponent<BoxCollider>() };

        RiddleManager riddleMng = Singleton<RiddleManager>.Instance;
        riddleMng.InitializeUI();
        riddleMng.Load("RiddleViewer");
        riddleMng.StartRiddle();
        Assert.True(riddleMng.SetCode(123));
        riddleMng.ChangePhase();
        riddleMng.ChangePhase();
        Assert.Equal(EPhaseType.MINIGAME, riddleMng.GetPhaseType());
        if (strFile != null)
            ((Phase)Field<Dictionary<int, Riddle>>(riddleMng, "aRiddleGroups")[123].PhaseList[2]).FileName = strFile;

        CompassCamera compassCam = new GameObject("CameraMG").AddComponent<CompassCamera>();
        compassCam.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), cam.name + "ToUser");
        compassCam.unityCamera = cam;
        face = new CompassFaceMG(new GameObject("FaceMG").AddComponent<BoxCollider>(), compassCam, new GameObject("OnMG"), game);
        new GameObject("Compass").AddComponent<FaceDriver>().face = face;
        Singleton<FadeManager>.Instance.Initialize(new Texture2D(1, 1));
        Engine.Frame();
        face.Start();
        RunUntil(() => face.GetState().Name == "Playing");
        // The player sees the face once the screen has faded back in.
        RunUntil(() => Singleton<FadeManager>.Instance.IsFadeIn());
    }

    void EndsThePhase()
    {
        RunUntil(() => face.IsStopped());
        Assert.Equal(EPhaseType.REWARD, Singleton<RiddleManager>.Instance.GetPhaseType());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// w x h cells (a unit box each at x, y), row by row, the two capsule anchors, and an orthographic camera on them.
    /// </summary>
    List<GameObject> Board(string strCell, int w, int h, string strAnchor)
    {
        List<GameObject> cells = new List<GameObject>();
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                GameObject go = new GameObject(string.Format(strCell, x, y));
                go.AddComponent<BoxCollider>();
                go.transform.position = new Vector3(x, y, 0);
                cells.Add(go);
            }
        new GameObject(strAnchor + 0);
        new GameObject(strAnchor + 1);
        cam = new GameObject("CamMG").AddComponent<Camera>();
        cam.orthographic = true;
        cam.transform.position = new Vector3((w - 1) / 2f, (h - 1) / 2f, -10);
        return cells;
    }

    static GameObject Prefab(string strName)
    {
        GameObject go = new GameObject(strName);
        go.AddComponent<MeshRenderer>();
        go.SetActive(false);
        return go;
    }

    static GameObject Ampoule()
    {
        GameObject go = Prefab("ampoule");
        go.AddComponent<Animation>().AddClip(new AnimationClip { length = 100 }, "AmpouleOnToGreen");
        return go;
    }

    static bool Lit(int i)
    {
        return GameObject.Find("Amp_" + i).animation.IsPlaying("AmpouleOnToGreen");
    }

    Vector2 At(float x, float y)
    {
        Vector3 d = new Vector3(x, y, 0) - cam.transform.position;
        float fHeight = cam.orthographicSize;
        return new Vector2((d.x / (fHeight * Screen.width / Screen.height) + 1) / 2 * Screen.width, (d.y / fHeight + 1) / 2 * Screen.height);
    }

    /// <summary>
    /// A click on each cell of the (x, y) pairs in turn.
    /// </summary>
    void Press(params float[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
            Engine.Click(At(xy[i], xy[i + 1]));
    }

    /// <summary>
    /// Holds the button from the first cell to the last, a frame a cell, and lets go in the next frame.
    /// </summary>
    void Drag(IEnumerable<Vector2> cells)
    {
        Input.SetMouseButton(0, true);
        foreach (Vector2 pos in cells)
        {
            Input.mousePosition = At(pos.x, pos.y);
            Engine.Frame();
        }
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }
}
