/// <summary>
/// Callbacks shared by the states, managers and screens.
/// </summary>
public delegate void StateMethod();
public delegate void ActionMethod();
public delegate void CallBack(string strName);
public delegate void CallBackCutscene(string strObject, string strMessage);
public delegate void CallBackPopup(string strName, int iAnswer);
public delegate void CallBackHUD();
