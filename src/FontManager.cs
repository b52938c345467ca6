/*
 * Loads a fixed set of fonts from Resources once and serves them by name.
 */
using UnityEngine;
using System.Collections.Generic;


public class FontManager : Singleton<FontManager>
{
   Dictionary<string, Font> m_Fonts;

   string[] m_Fonts_Name = {"CCDaveGibbonsLowerRegular",
                            "MyriadPro-Bold",
                            "SourceSansPro-Regular",
                            "HelveticaNeueLTStd-BdCn",
                            "HelveticaNeueLTStd-LtCn"};


    public void Load()
    {
        // A second Load does nothing, so the fonts are loaded at most once.
        if (m_Fonts != null)
        {
            return;
        }
        
        //Instancie la liste contenant les polices
        m_Fonts = new Dictionary<string, Font>();

        foreach (string fontName in m_Fonts_Name)
        {
            Font font = Resources.Load("Common/Standard/Fonts/" + fontName) as Font;

            // Keyed by the loaded font's own name, which the name passed to GetFont must match.
            m_Fonts.Add(font.name, font);
        }
    }

    public Font GetFont(string name)
    {
        if (m_Fonts != null && m_Fonts.ContainsKey(name))
        {
            return m_Fonts[name];
        }

        // Also returned before Load has run, or for an unknown name.
        return null;
    }
}
