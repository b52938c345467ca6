using UnityEngine;

[RequireComponent(typeof(CCText))]
public class BubbleText2 : MonoBehaviour
{
    public string strDictionary;
    public string strText;

    private CCText m_textMesh;

    // Use this for initialization
    void Start()
    {
        m_textMesh = gameObject.GetComponent<CCText>();
        m_textMesh.Text = Singleton<TextManager>.Instance.GetText(strText, "Cutscene", strDictionary);
    }

    public void UpdateText(string strID)
    {
        m_textMesh.Text = Singleton<TextManager>.Instance.GetText(strID, "Cutscene", strDictionary);
    }
}
