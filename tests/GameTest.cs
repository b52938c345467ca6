using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world: no objects, no managers, a fresh save folder.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        NewWorld();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("save").FullName;
    }

    /// <summary>
    /// No objects, no managers; the save folder stays.
    /// </summary>
    protected static void NewWorld()
    {
        Engine.Clear();
        foreach (Type type in typeof(Corto).Assembly.GetTypes())
        {
            for (Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Singleton<>))
                    baseType.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
    }

    /// <summary>
    /// The boot object as the boot scene gives it.
    /// </summary>
    protected static Corto StartCorto()
    {
        Corto corto = new GameObject("Corto").AddComponent<Corto>();
        corto.texBlack = new Texture2D(1, 1);
        corto.styleBT = new GUIStyle();
        corto.styleBTDev = new GUIStyle();
        return corto;
    }

    /// <summary>
    /// Runs frames until the condition holds; fails after the limit.
    /// </summary>
    protected static void RunUntil(Func<bool> condition, int iLimit = 600)
    {
        for (int i = 0; i < iLimit && !condition(); i++)
            Engine.Frame();
        Assert.True(condition(), "condition not reached in " + iLimit + " frames");
    }

    /// <summary>
    /// Loads a bundle through ResManager, driving its Update as Corto does.
    /// </summary>
    protected static void LoadBundle(string strBundle)
    {
        Singleton<ResManager>.Instance.Load(strBundle);
        for (int i = 0; i < 600 && !Singleton<ResManager>.Instance.IsLoaded(strBundle); i++)
            Singleton<ResManager>.Instance.Update();
        Assert.True(Singleton<ResManager>.Instance.IsLoaded(strBundle));
    }

    /// <summary>
    /// A loaded chapter's texts and tutorials, as the chapter hands them on, with popups ready.
    /// </summary>
    protected static void LoadTutorials(string strChap)
    {
        Singleton<TextManager>.Instance.Load();
        Singleton<TextManager>.Instance.Add(strChap);
        Singleton<PopupManager>.Instance.Load();
        new GameObject("ITuto");
        Singleton<TutoManager>.Instance.Load();
    }

    protected static T Field<T>(object obj, string strName)
    {
        for (Type type = obj.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
                return (T)field.GetValue(obj);
        }
        throw new MissingFieldException(obj.GetType().Name, strName);
    }

    /// <summary>
    /// A click at a point of the 1280x800 GUI layout (origin top-left).
    /// </summary>
    protected static void ClickGUI(float x, float y)
    {
        Engine.Click(new Vector2(x, Screen.height - y));
    }
}
