using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A stage that records what its levels tell it; like a stage's StopMinigame, the end of a
/// mini-game stops it.
/// </summary>
public class RecordingStage : Stage
{
    public readonly List<string> calls = new List<string>();
    public LevelMG MiniGame;

    public RecordingStage() : base(null) { }

    public override void OnInteractiveObjectClick(GameObject objClick) { calls.Add("click " + objClick.name); }
    public override void OnChangeCamera(string strCamera) { calls.Add("camera " + strCamera); }

    public override void OnMinigameEnd(string strLevelMG)
    {
        calls.Add("end " + strLevelMG);
        if (MiniGame != null)
            MiniGame.Stop();
    }
}

/// <summary>
/// What a level scene gives: a camera whose world units are screen pixels, boxes under it, the
/// pause camera and the help cursor.
/// </summary>
public static class LevelScene
{
    public static GameObject Child(string strName, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(strName);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    public static Camera PixelCamera(string strName, Transform parent)
    {
        Camera cam = Child(strName, parent, Screen.width / 2, Screen.height / 2, -100).AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / 2;
        return cam;
    }

    /// <summary>
    /// An 80 pixel cube at a screen point.
    /// </summary>
    public static GameObject Box(string strName, Transform parent, float x, float y)
    {
        GameObject go = Child(strName, parent, x, y);
        go.transform.localScale = new Vector3(80, 80, 80);
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>
    /// A box with the "Dummy" that ObjectLevel hangs its help cursor on.
    /// </summary>
    public static GameObject Interactive(string strName, Transform parent, float x, float y)
    {
        GameObject go = Box(strName, parent, x, y);
        Child("Dummy", go.transform, x, y);
        return go;
    }

    /// <summary>
    /// Two viewpoints 1000 pixels apart, the first in front of the camera, that it looks around from.
    /// </summary>
    public static void Viewpoints(LevelBase level, string strFirst, string strSecond)
    {
        Transform root = level.transform;
        level.bLookAtGyro = true;
        level.posCamera1 = Child(strFirst, root, 640, 400, -100).transform;
        level.posCamera2 = Child(strSecond, root, -360, 400, -100).transform;
        level.usrTargetCamera1 = Child("Target1", root, 640, 400).transform;
        level.usrTargetCamera2 = Child("Target2", root, -360, 400).transform;
    }

    public static Animation Clips(GameObject go, params string[] aNames)
    {
        Animation anim = go.animation ?? go.AddComponent<Animation>();
        foreach (string strName in aNames)
            anim.AddClip(new AnimationClip { length = 0.1f }, strName);
        return anim;
    }

    public static T Level<T>(string strName) where T : LevelBase
    {
        GameObject root = new GameObject(strName);
        T level = root.AddComponent<T>();
        level.usrCamera = PixelCamera("Camera", root.transform);
        level.FOV_IOS = level.FOV_Android = level.FOV_16_9 = Screen.height / 2;
        level.bLookAtGyro = false;

        GameObject pause = Child("CameraLevel", root.transform);
        pause.AddComponent<Camera>();
        level.m_cameraLevel = pause.AddComponent<CameraLevel>();
        level.m_cameraLevel.mLevel = level;
        pause.SetActive(false);

        GameObject cursor = Child("Cursor", root.transform);
        Clips(cursor, "Take 001", "Cursor_Intro", "Cursor_Extro");
        cursor.SetActive(false);
        level.aCursor = cursor.transform;
        return level;
    }
}

public class LevelTests : GameTest
{
    Level m_Level;
    RecordingStage m_Stage = new RecordingStage();

    /// <summary>
    /// A level of two viewpoints 1000 pixels apart with a door in the middle of the first, played
    /// by its stage; the scene's own settings, if any, are made before it starts.
    /// </summary>
    void PlayLevel(Vector4 v4Constraint = default(Vector4), System.Action scene = null)
    {
        LoadBundle("Common");
        m_Level = LevelScene.Level<Level>("Level");
        Transform root = m_Level.transform;
        LevelScene.Viewpoints(m_Level, "Cam1", "Cam2");
        m_Level.bScroll = true;
        m_Level.v4ConstraintCamera = v4Constraint;
        m_Level.aInteractiveObjects = new[] { LevelScene.Interactive("Door", root, 640, 400) };
        scene?.Invoke();

        Engine.Frame();
        m_Level.SetStage(m_Stage);
        m_Level.Play();
        Engine.Run(2);
    }

    [Fact]
    public void AClickOnAnInteractiveObjectReachesTheStageExceptWhilePaused()
    {
        PlayLevel();
        Engine.Click(new Vector2(640, 400));
        Assert.Equal(new[] { "click Door" }, m_Stage.calls);

        m_Level.Pause(false);
        Assert.True(m_Level.IsInPause());
        Assert.False(m_Level.usrCamera.enabled);
        Assert.True(m_Level.m_cameraLevel.gameObject.activeSelf);
        Engine.Click(new Vector2(640, 400));
        Assert.Single(m_Stage.calls);

        m_Level.Play();
        Assert.False(m_Level.IsInPause());
        Assert.True(m_Level.usrCamera.enabled);
        Assert.False(m_Level.m_cameraLevel.gameObject.activeSelf);
        Engine.Run(2);
        Engine.Click(new Vector2(640, 400));
        Assert.Equal(new[] { "click Door", "click Door" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DraggingTheScrollBarMovesTheCameraWithinItsEndsThenToTheNearerOne()
    {
        PlayLevel();
        Transform cam = m_Level.usrCamera.transform;
        // The bar rests at the right edge of the screen, 64 pixels wide.
        Input.mousePosition = new Vector3(1250, 400);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Assert.Equal("Scrolling", m_Level.GetState().Name);

        // The camera follows the bar over its 1000 pixels as the bar crosses the screen.
        Input.mousePosition = new Vector3(600, 400);
        Engine.Frame();
        float x = cam.position.x;
        Assert.Equal(640f - 650f * 1000f / (1280f - 64f), x, 2);
        // The bar stays on the screen: past the left edge nothing moves.
        Input.mousePosition = new Vector3(10, 400);
        Engine.Frame();
        Assert.Equal(x, cam.position.x);

        Input.SetMouseButton(0, false);
        RunUntil(() => m_Level.GetState().Name == "Play");
        Assert.Equal(m_Level.posCamera2.position, cam.position);
        Assert.Equal(new[] { "camera Cam2" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AScrollingLevelWithoutTheGyroChangesViewpointTurningTheShortWayBack()
    {
        // The camera rests looking two degrees up; it looks two degrees down when the change starts.
        PlayLevel(default(Vector4), delegate
        {
            m_Level.bLookAtGyro = false;
            m_Level.usrCamera.transform.rotation = Quaternion.Euler(-2, 0, 0);
        });
        Transform cam = m_Level.usrCamera.transform;
        cam.rotation = Quaternion.Euler(2, 0, 0);
        m_Level.ChangeCamera();
        while (m_Level.GetState().Name == "Moving")
        {
            Assert.True(cam.eulerAngles.x <= 2.01f || cam.eulerAngles.x >= 357.99f, "pitch " + cam.eulerAngles.x);
            Engine.Frame();
        }
        Assert.Equal("Play", m_Level.GetState().Name);
        Assert.Equal(m_Level.posCamera2.position, cam.position);
        Assert.Equal(new[] { "camera Cam2" }, m_Stage.calls);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADragLooksAroundStepByStepWithinTheConstraintIsNoClickAndGlidesBack()
    {
        PlayLevel(new Vector4(20, 20, 20, 20));
        Transform cam = m_Level.usrCamera.transform;
        Input.mousePosition = new Vector3(640, 400);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        // 100 pixels of drag from the press move the camera a unit the other way, step after
        // step, upward then to the left; 3000 pixels would move it 30, it is held within 20.
        var steps = new[] { (640f, 700f, 640f, 397f), (640f, 1000f, 640f, 394f), (340f, 1000f, 643f, 394f), (-2360f, 1000f, 660f, 394f) };
        foreach (var (mouseX, mouseY, camX, camY) in steps)
        {
            Input.mousePosition = new Vector3(mouseX, mouseY);
            Engine.Frame();
            Assert.Equal(new Vector2(camX, camY), new Vector2(cam.position.x, cam.position.y));
        }

        // Let go over the door where the press began: a drag is no click.
        Input.mousePosition = new Vector3(640, 400);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
        Assert.Empty(m_Stage.calls);
        RunUntil(() => cam.position.x == 640f && cam.position.y == 400f, 60);
        Assert.Empty(Engine.Exceptions);
    }
}
