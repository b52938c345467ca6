/*
 * Shows a localized line from the text manager's "Cutscene" table on a TextMesh, uppercased when
 * bUpper is set, and plays, pauses and resumes one named animation clip. When isAlphaAnimated is
 * set, Update copies the alpha of the parent renderer's first material onto this text each frame
 * and keeps the text's own colour.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
public class BubbleText : MonoBehaviour
{
    public string strDictionary;
    public string strText;
	public bool bUpper = true;

    public bool isAlphaAnimated = false;
    Color m_baseColor;
    Material m_refMaterial;

    private TextMesh m_textMesh;


    public string strAnim;
	// Use this for initialization
	void Start ()
    {
        m_textMesh = gameObject.GetComponent<TextMesh>();
        UpdateText(strText);
        if (isAlphaAnimated)
        {
            Color color = renderer.materials[0].color;
            m_baseColor = new Color(color.r, color.g, color.b, color.a);
            m_refMaterial = transform.parent.renderer.materials[0];
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (isAlphaAnimated)
        {
            m_baseColor.a = m_refMaterial.color.a;
            renderer.material.color = m_baseColor;
        }
	}

    /// <summary>
    /// Writes through m_textMesh, which Start assigns, so it must not be called before Start has
    /// run.
    /// </summary>
    public void UpdateText(string strID)
    {
		if(bUpper)
		{
        	m_textMesh.text = Singleton<TextManager>.Instance.GetText(strID, "Cutscene", strDictionary).ToUpper();
		}
        else
		{
			m_textMesh.text = Singleton<TextManager>.Instance.GetText(strID, "Cutscene", strDictionary);
		}
    }

    public void Play()
    {
        animation[strAnim].speed = 0.5f;
        animation.Play();
    }

    public void Pause()
    {
        // Pausing sets the clip speed to zero instead of stopping the clip, so UnPause resumes
        // from the same frame at the 0.5 speed that Play uses.
        animation[strAnim].speed = 0.0f;
    }

    public void UnPause()
    {
        animation[strAnim].speed = 0.5f;
    }
}
