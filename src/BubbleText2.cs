/*
 * Fills a CCText component with a line from the text manager's "Cutscene" table, once from strText
 * at start and again whenever UpdateText receives a new id.
 */
using UnityEngine;

[RequireComponent(typeof(CCText))]
public class BubbleText2 : MonoBehaviour
{
    public string strDictionary;
    public string strText;

    private CCText m_ccText;

    // Use this for initialization
    void Start()
    {
        m_ccText = gameObject.GetComponent<CCText>();
        m_ccText.Text = Singleton<TextManager>.Instance.GetText(strText, "Cutscene", strDictionary);
    }

    public void UpdateText(string strID)
    {
        m_ccText.Text = Singleton<TextManager>.Instance.GetText(strID, "Cutscene", strDictionary);
    }
}
