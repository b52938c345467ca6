using UnityEngine;

/// <summary>
/// Shrinks the text width to the narrowest value that still keeps a single line, then shows the
/// box.
/// </summary>
public class IDialogAutoTextField : MonoBehaviour {
	
	float	fWidthMax;
	int		iStringLenght;
	
	public CCText	textField;
	
	public	GameObject	BackGround;
	
	bool bWaitOneFrame;
	
	// Use this for initialization
	void Start () 
	{
		fWidthMax = textField.Width;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Renderers are turned on a frame after the resize so the box never shows at its old
		// width.
		if(bWaitOneFrame)
		{
			this.renderer.enabled = true;
			BackGround.renderer.enabled = true;
		}
		// si on a produit un changement
		if(iStringLenght != textField.Length)
		{
			// Si on change la largeur pour tenir dans la box
			// ou si on n'a pas besoin de resize
			if(textField.Width < fWidthMax || textField.LineCount == 1)
			{
				iStringLenght = textField.Length;
				
				// on revient a la width initial
				textField.Width = fWidthMax;
				// on la diminue jusqu'a ce qu'on sorte de une ligne
				while(textField.LineCount == 1 && textField.Width > 1) 
				{	
					textField.Width --;
				}			
				
				// on rajoute 1 pixel pour nous remettre dans la boucle
				if(textField.Width < fWidthMax)
					textField.Width ++;			
				
				bWaitOneFrame = true;
			}		
		}
		if(textField.LineCount > 1)
		{
			bWaitOneFrame = true;
		}
	}
}
