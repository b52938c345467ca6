using UnityEngine;

public class IDialogInGame : MonoBehaviour
{
	public	CCText	textField;
	
	Transform	initParent;
	
	// Use this for initialization
	void Awake () {
		// Remembered so Stop can reattach the box where it was created, before the parented
		// Start below first activates and moves it.
		initParent = transform.parent;
	}
	
	/// <summary>
	/// Overload distinct from Unity's Start; shows the line and follows the given parent until
	/// Stop.
	/// </summary>
	public void Start(Transform parent, string strText, string strChap)
	{
		gameObject.SetActive(true);
		textField.Text = Singleton<TextManager>.Instance.GetText(strText, "Dialog", strChap);
		transform.parent = parent;
	}
	
	public void Stop()
	{
		transform.parent = initParent;
		textField.Text = string.Empty;
		gameObject.SetActive(false);
	}
}
