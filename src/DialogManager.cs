/*
 * Keeps a list of Dialog objects built from nodes of the "Dialog" XML resource and routes calls to
 * them by name. Load adds the "IDialog" scene. Once that scene is in, Initialize reads the XML and
 * finds and hides the dialog UI. LoadDialog needs that XML, and the other calls search the list by
 * Name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class DialogManager : Singleton<DialogManager>
{
    #region properties
    List<Dialog> m_lstDialog;
    IDialog m_DialogUI;
    XmlDocument m_DialogsXML;
    #endregion

    protected override void OnCreate()
    {
        base.OnCreate();
        m_lstDialog = new List<Dialog>();
    }

    public void Update()
    {
        // The list must not change during a dialog's Update, since a foreach over a List throws if
        // it is modified.
        foreach (Dialog dialog in m_lstDialog)
        {
            dialog.Update();
        }
    }

    /// <summary>
    /// Charge le xml des dialogues et récupère l'interface de dialogue
    /// </summary>
    public void Initialize()
    {
        m_DialogsXML = ResManager.Instance.GetXML("Dialog");
        // The UI is looked up only once, and a leading slash in Find matches only a root object;
        // later calls reload the XML but keep this UI.
        if (m_DialogUI == null)
        {
            m_DialogUI = GameObject.Find("/IDialog").GetComponent<IDialog>();
            m_DialogUI.SetActive(false);
        }
    }

    public void Load()
    {
        SceneManager.Instance.LoadScene("IDialog", true);
    }

    public bool IsLoaded()
    {
        return SceneManager.Instance.IsSceneLoaded("IDialog");
    }

    public void Unload()
    {
        SceneManager.Instance.UnloadScene("IDialog");
    }

    /// <summary>
    /// Charge un dialogue
    /// </summary>
    public void LoadDialog(string strDialog)
    {
        // Takes the first Dialog element under the root whose name attribute equals strDialog,
        // plus the root's chap attribute; loading the same name twice adds a second entry.
        m_lstDialog.Add(new Dialog(m_DialogsXML.DocumentElement.SelectSingleNode("descendant::Dialog[@name='" + strDialog + "']"), m_DialogsXML.DocumentElement.Attributes["chap"].InnerText));
    }

    public void UnloadDialog(string strDialog)
    {
        Dialog dialogToDelete = null;
        foreach (Dialog dialog in m_lstDialog)
        {
            // Every match is unloaded, but only the last match is removed from the list.
            if (dialog.Name == strDialog)
            {
                dialog.Unload();
                dialogToDelete = dialog;
            }
        }

        if (dialogToDelete != null)
        {
            m_lstDialog.Remove(dialogToDelete);
        }

        dialogToDelete = null;
    }

    public bool IsDialogLoaded(string strDialog)
    {
        foreach (Dialog dialog in m_lstDialog)
        {
            if (dialog.Name == strDialog)
            {
                // Gives the stopped state of the first match, and a name not in the list gives
                // true.
                return dialog.IsStopped();
            }
        }

        return true;
    }
    
    public IDialog GetDialogUI()
    {
        return m_DialogUI;
    }

    public void LaunchDialog(string strDialog, CallBack callback)
    {
        foreach (Dialog dialog in m_lstDialog)
        {
            if (dialog.Name == strDialog)
            {
                dialog.Play(callback);
                return;
            }
        }
    }

    public void LaunchDialog(string strDialog, CallBack callback, CallBackCutscene cbMess)
    {
        foreach (Dialog dialog in m_lstDialog)
        {
            if (dialog.Name == strDialog)
            {
                dialog.Play(callback, cbMess);
                return;
            }
        }
    }
}
