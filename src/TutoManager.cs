/*
 * Singleton that loads tutorials from the Tutorials XML and runs at most one at a time, tracked by
 * m_iCurrentTuto (-1 means none). Update and OnGUI forward to the current Tutorial and clear the
 * index once it reports it has stopped, and DoAction passes input actions to it. It also plays UI
 * animations on the ITuto scene root and counts them, so the root is hidden only when the last one
 * stops. Load expects that root to exist, as it does after LoadScene.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class TutoManager : Singleton<TutoManager>
{
    XmlDocument m_TutoXML;
    List<Tutorial> m_lstTutorials;
    int m_iCurrentTuto;
    Texture2D m_fadeTexture;
    GameObject m_rootUI;
    int iAnimPlaying;

    protected override void OnCreate()
    {
        m_iCurrentTuto = -1;
    }

    public void LoadScene()
    {
        Singleton<SceneManager>.Instance.LoadScene("ITuto", true);      
    }

    public void Load()
    {
        m_rootUI = GameObject.Find("/ITuto");
        m_rootUI.SetActive(false);
        m_lstTutorials = new List<Tutorial>();
        m_TutoXML = Singleton<ResManager>.Instance.GetXML("Tutorials");
        m_fadeTexture = Resources.Load("Common/Standard/UI/Textures/Black") as Texture2D;

        if (m_TutoXML == null) return;

        XmlNodeList aNodeList = m_TutoXML.SelectNodes("/tutos/tuto");
        foreach (XmlNode node in aNodeList)
        {
            // Every tutorial gets the chapter name from the root element's chap attribute.
            m_lstTutorials.Add(new Tutorial(node, m_TutoXML.DocumentElement.Attributes["chap"].InnerText, m_fadeTexture));
        }
    }

    public bool IsSceneLoaded()
    {
        return Singleton<SceneManager>.Instance.IsSceneLoaded("ITuto");
    }

    public void Unload()
    {
        Stop();
        m_lstTutorials.Clear();
        m_lstTutorials = null;
        Singleton<SceneManager>.Instance.UnloadScene("ITuto");

    }

    public void Start(string strTuto)
    {
        for(var i = 0; i < m_lstTutorials.Count; ++i)
        {
            // If several tutorials share the name, each is started and the last match becomes
            // current.
            if (m_lstTutorials[i].Name == strTuto)
            {
                m_lstTutorials[i].Start();
                m_iCurrentTuto = i;
            }
        }
    }

    public void Update()
    {
        if (m_iCurrentTuto < 0) return;

        // Polled every frame, so a finished tutorial, including its background fade-out, frees the
        // slot here.
        if (m_lstTutorials[m_iCurrentTuto].IsStopped())
        {
            m_iCurrentTuto = -1;
        }
        else
        {
            m_lstTutorials[m_iCurrentTuto].Update();
        }
    }

    public void OnGUI()
    {
        if (m_iCurrentTuto < 0) return;

        m_lstTutorials[m_iCurrentTuto].OnGUI();
    }

    public void Stop()
    {
        m_iCurrentTuto = -1;
    }

    public bool IsStarted()
    {
        return m_iCurrentTuto > -1;
    }

    public bool DoAction(string strAction)
    {
        if (m_iCurrentTuto > -1)
        {
            return m_lstTutorials[m_iCurrentTuto].DoAction(strAction);
        }

        // With no tutorial running, every action is allowed.
        return true;
    }

    public void PlayAnimation(string strAnim)
    {
        m_rootUI.SetActive(true);
        m_rootUI.animation.Play(strAnim);
        // The counter lets several overlapping animations keep the root active until all are
        // stopped.
        ++iAnimPlaying;
    }

    public void StopAnimation(string strAnim)
    {
        --iAnimPlaying;
        m_rootUI.animation.Stop(strAnim);
        // Samples frame 0 so the UI is left in the clip's first pose instead of where it stopped.
        m_rootUI.SampleAnimation(m_rootUI.animation[strAnim].clip, 0);

        if (iAnimPlaying == 0)
        {
            m_rootUI.SetActive(false);
        }
    }
}
