using UnityEngine;

/// <summary>
/// A block of text laid out in lines of at most Width units; each character takes one unit and
/// lines break between words.
/// </summary>
public class CCText : MonoBehaviour
{
    string m_strText = string.Empty;
    float m_fWidth = 26f;
    public Color Color = Color.white;

    public string Text
    {
        get { return m_strText; }
        set { m_strText = value ?? string.Empty; }
    }

    public float Width
    {
        get { return m_fWidth; }
        set { m_fWidth = value; }
    }

    public int Length { get { return m_strText.Length; } }

    public int LineCount
    {
        get
        {
            int iLines = 0;
            foreach (string strLine in m_strText.Split('\n'))
            {
                iLines++;
                int iUsed = 0;
                foreach (string strWord in strLine.Split(' '))
                {
                    int iNeeded = iUsed == 0 ? strWord.Length : iUsed + 1 + strWord.Length;
                    if (iUsed > 0 && iNeeded > m_fWidth)
                    {
                        iLines++;
                        iUsed = strWord.Length;
                    }
                    else
                        iUsed = iNeeded;
                }
            }
            return iLines;
        }
    }
}
