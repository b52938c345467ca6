/*
 * Runs a scripted dialog read from one XML element. Its name and ingame attributes are read, and a
 * resource bundle named after the dialog is created. Loading turns each text, act, popup or wait
 * child into a step, skipping other names, then loads the bundle. Play starts at step 0 and shows
 * the dialog UI. Each frame all steps are updated, and when the current one reports finished, its
 * GetNextStep offset is added to the index. Moving past the last step resets the UI, invokes the
 * end callback with the dialog name and stops the graph.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Représente un dialogue complet.
/// </summary>
public class Dialog : StateGraph
{
	private CallBack m_EndBallback;
	private CallBackCutscene m_MessageCallBack;
	
	private string m_strName;
	
	private List<DialogStep> m_lstStep;
	
	// Sous-états
	private State Loading;
	private State Playing;
	
	private XmlNode m_rootNode;
	private int m_iCurrentStep;
	
	private string m_strChapter;
	
	private bool m_bInGame;
	
	public string Name
	{
		get { return m_strName; }
	}
	
	public string ChapName
	{
		get { return m_strChapter; }
	}
	
	public bool InGame
	{
		get { return m_bInGame; }
	}
	
	/// <summary>
	/// Constructeur.
	/// </summary>
	/// <param name="node">
	/// Structure XML.
	/// </param>
	public Dialog(XmlNode node, string strChap)
	{
		m_strChapter = strChap;
		m_rootNode = node;
		
		m_strName		= m_rootNode.Attributes["name"].InnerText;	
		// A missing name or ingame attribute throws, and bool.Parse accepts only true or false in
		// any case.
		m_bInGame = bool.Parse(m_rootNode.Attributes["ingame"].InnerText);
		
		Loading			= new State(this, "Loading", 
									new StateMethod(StateLoadingBegin), 
									new StateMethod(StateLoadingUpdate), 
									new StateMethod(StateLoadingEnd), 
									null);
		Playing			= new State(this, "Playing", 
									new StateMethod(StatePlayingBegin), 
									new StateMethod(StatePlayingUpdate), 
									new StateMethod(StatePlayingEnd),
									null);
		
		Singleton<ResManager>.Instance.CreateBundle(m_strName);
		
		m_lstStep = new List<DialogStep>();
		ChangeState(Loading);
	}
	
	/// <summary>
	/// Lance le dialogue.
	/// </summary>
	/// <param name="callback">
	/// Appelé à la fin du dialogue.
	/// </param>
	public void Play(CallBack callback)
	{
		// Play relies on Loading having filled the step list; the index restarts at 0 on each
		// call, so the dialog can be replayed.
		m_EndBallback = callback;
		m_iCurrentStep = 0;
		ChangeState(Playing);
	}
	
	public void Play(CallBack callback, CallBackCutscene callbackCutscene)
	{
		m_MessageCallBack = callbackCutscene;
		Play (callback);
	}
	
	public void Unload()
	{
		Singleton<ResManager>.Instance.Unload(m_strName);
	}
	
	#region StateLoading
	private void StateLoadingBegin()
	{
		foreach(XmlNode node in m_rootNode.ChildNodes)
		{
			switch(node.Name)
			{
			case "text" :
				m_lstStep.Add(new DialogTXT(node, this));
				break;
			case "act" :
				m_lstStep.Add(new DialogCutscene(node, this));
				break;
			case "popup" :
				m_lstStep.Add(new DialogPopup(node, this));
				break;
			case "wait" :
				m_lstStep.Add(new DialogWait(node, this));
				break;
			}
		}
		// The steps are built first because text steps add their character textures to this bundle
		// in their constructors, so the bundle has to be loaded after them.
		Singleton<ResManager>.Instance.LoadBundle(m_strName);
	}
	
	private void StateLoadingUpdate()
	{
		if (Singleton<ResManager>.Instance.IsLoaded(m_strName))
			StopState();
	}
	
	private void StateLoadingEnd()
	{
	}
	#endregion
	
	#region StatePlaying
	private void StatePlayingBegin()
	{
		Singleton<DialogManager>.Instance.GetDialogUI().SetActive(true);
		Singleton<DialogManager>.Instance.GetDialogUI().Reset();
		LaunchStep();
	}
	
	private void StatePlayingUpdate()
	{
		// Every step is updated, not only the current one; only the current step's finished flag
		// moves the dialog on.
		foreach(DialogStep ds in m_lstStep)
		{
			ds.Update();
		}
		
		if (m_lstStep[m_iCurrentStep].IsFinished())
			NextStep();
	}
	
	private void StatePlayingEnd()
	{
		
	}
	#endregion
	
	#region Methods
		
	private void LaunchStep()
	{
		m_lstStep[m_iCurrentStep].Play(m_MessageCallBack);
	}
	
	private void NextStep()
	{
		Singleton<DialogManager>.Instance.GetDialogUI().Clear();
		// The offset is relative: from step 2 an offset of 3 leads to step 5, and with 5 steps
		// that is past the end, which finishes the dialog.
		m_iCurrentStep += m_lstStep[m_iCurrentStep].GetNextStep();
		if (m_iCurrentStep >= m_lstStep.Count)
		{
			Singleton<DialogManager>.Instance.GetDialogUI().Reset();
			m_EndBallback.Invoke(m_strName);
			StopState();
		}
		else
		{
			m_lstStep[m_iCurrentStep].Play(m_MessageCallBack);
		}
	}
	#endregion
}
