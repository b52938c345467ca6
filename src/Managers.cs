using UnityEngine;

public class Managers : MonoBehaviour
{
    #region Properties
    FontManager fontManager;
    TextManager textManager;
    #endregion
	
    // Use this for initialization
    void Start ()
    {
        fontManager = FontManager.Instance;
        // Fonts load before texts, which may look them up; the chapter is fixed to "Chap1".
        fontManager.Load();
        textManager = TextManager.Instance;
        textManager.Load("Chap1", string.Empty);
    }
	
    // Update is called once per frame
    void Update () 
    {
        
    }
}
