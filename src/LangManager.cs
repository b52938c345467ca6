/*
 * Chooses a three-letter language code once, from the system language, when the singleton is
 * built.
 */
using UnityEngine;

public class LangManager : Singleton<LangManager> 
{
    #region Properties
    //Nom de la langue en cours
    string m_strCurrentLang = null;
    #endregion

    public LangManager()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                m_strCurrentLang = "FRE";
            break;

            case SystemLanguage.English:
                m_strCurrentLang = "ENG";
            break;

            case SystemLanguage.Italian:
                m_strCurrentLang = "ITA";
            break;

            case SystemLanguage.Spanish:
                m_strCurrentLang = "SPA";
            break;

            case SystemLanguage.German:
                m_strCurrentLang = "GER";
            break;

            // Any system language other than French, English, Italian, Spanish or German falls
            // back to "ENG".
            default:
                m_strCurrentLang = "ENG";
            break;
        }
		
    }

    /// <summary>
    /// Méthode permettant de renvoyer le nom de la langue déjà sélectionnée
    /// </summary>
    public string GetLang()
    {
        // Never null after construction, because every case, including the default, sets a code.
        return m_strCurrentLang;
    }
}
