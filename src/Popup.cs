/*
 * Draws one timed message popup with Unity's immediate-mode GUI: a text label framed by left and
 * right end-cap textures, an optional row of answer buttons below it, and an optional dimmed
 * full-screen backdrop. The constructor looks the message up through TextManager and calls Start,
 * which begins a fade-in. Update advances the fade and reads input, and OnGUI lays out and draws
 * with the current alpha, so both must be called every frame. A button click, or any left click
 * when there are no answers, reports the popup name and answer index to the callback. Exit fades
 * the popup out, after which IsStopped turns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup
{
                   Texture2D   texLeft = null;
                   Texture2D   texRight = null;
                   Texture2D   texBlack = null;
                  
                   GUIStyle    myStyle;
                   GUIStyle    myBTStyle;
                  
                   string      strText;
                   EPopupAnchor         anchor;
                   bool        m_bBKG;
                  
                  private float  widthMin = 100f;
                   float      widthMax = 475f;
                  
                   /// <summary>
                   /// Number of steps CalcWidth takes between widthMax and widthMin, giving (475 -
                   /// 100) / 5 = 75 pixels per step.
                   /// </summary>
                   int      iStepWidth = 5;
                  
                   readonly float     btHeight = 32f;
                   readonly float     btWidth = 128f;
                  
                   readonly float     gapV = 5f;
                   readonly float     gapH = 10f;
                   
                   float       fHeight;
                   float       fWidth;
                  
                   float       lineHeight;
                   float       leftWidth, rightWidth, totalWidth, textWidth;
                   float      totalHeight;
                  
                   GUIContent       textContent;
                   string[]         answersContent;
                  
                   UnityEngine.Vector2        vPosition;
                   float       posX, posY;
        
                   float       fAlpha;
                   float      fStartTime, fFadeTime = 0.3f;
        
                   /// <summary>
                   /// True from Start until the fade-out ends or Stop is called; Update and OnGUI
                   /// do nothing while it is false.
                   /// </summary>
                   bool        bStart;
                   bool        bExtro;
                   bool        bIntro;
                   bool        bInit;
                  
                   /// <summary>
                   /// Set once an answer has been reported, so that a held or repeated button click
                   /// invokes the callback only once.
                   /// </summary>
                   bool        bWait;
       
                   CallBackPopup       mCallBack;
        
        private string m_strName;
       
       public Popup(string strName, string strBase, CallBackPopup callBack, string[] strAnswer, UnityEngine.Vector2 vPos, GUIStyle styleText, GUIStyle styleBT, Texture2D tLeft, Texture2D tRight, Texture2D tBKG, Texture2D tAnswerBKG, EPopupAnchor a, Texture2D texBlackk, bool bBKG)
       {
		m_bBKG = bBKG;
		m_strName = strName;
		
		vPosition = vPos;
    		
    		mCallBack = callBack;
        
    		texBlack = texBlackk;
    		texLeft = tLeft;
    		texRight = tRight;
    		
    		myStyle = styleText;
    		myBTStyle = styleBT;
    		
    		anchor = a;
    		
    		textContent = new GUIContent(TextManager.Instance.GetText(strName, "Dictionary", strBase));
    		answersContent = strAnswer;
    		
    		// Height of one text line including the style's vertical padding; the layout compares
    		// text heights against multiples of it.
    		lineHeight = myStyle.lineHeight + myStyle.padding.top + myStyle.padding.bottom;
    		
    		Start();
	}
	
	public string Name
	{
		get
		{
			return m_strName;
		}
	}
	
	public bool IsStopped()
	{
		return !bStart;
	}
	
	// Start.
	private void Start()
	{
		bInit = false;
		bIntro = true;
		bStart = true;
		
		fStartTime = Time.time;
		
		bWait = false;
	}
	
        public void Stop()
	{
		bStart = false;
	}
    
        public void Update()
	{
		if(!bStart)
			return;
		
		// Fade-in: alpha rises linearly over fFadeTime, so 0.15 s into a 0.3 s fade gives 0.5.
		// Input is ignored until the fade finishes.
		if(bIntro)
		{
			if(Time.time - fStartTime > fFadeTime)
			{
				bIntro = false;
				
				fAlpha = 1;
			}
			else
			{
				fAlpha = (Time.time - fStartTime) / fFadeTime;
			}
			
			return;
		}
		
		// Fade-out: alpha falls from 1 to 0, then Stop makes IsStopped true so the manager drops
		// the popup.
		if(bExtro)
		{
			if(Time.time - fStartTime > fFadeTime)
			{
				bExtro = false;
				
				fAlpha = 0;
				
				Stop();
			}
			else
			{
				fAlpha = 1 - (Time.time - fStartTime) / fFadeTime;
			}
			
			return;
		}
		
		fAlpha = 1;
		
		// A popup without answers is dismissed by any left click; -1 tells the callback that no
		// button was chosen.
		if(bStart && !bIntro && !bExtro && answersContent.Length == 0 && Input.GetMouseButtonDown(0)) 
		{
			mCallBack.Invoke(m_strName, -1);
			
			bWait = true;
		}
	}
    
        public void OnGUI()
	{
		if(!bStart)
			return;

		GUIManager.Instance.BeginGUI();
		
		// This block runs whenever bInit is false, which Start sets and nothing here changes, so
		// sizes and position are recomputed on every GUI pass.
		if(!bInit)
		{
			// Height the wrapped text needs at the widest allowed width; it decides whether the
			// label is sized for one, two or three lines.
			fHeight = myStyle.CalcHeight(textContent, widthMax);
			fWidth = 0;

			bool bWidthFound = false;
			
			// For one or two lines, the label is narrowed as long as the text keeps that same
			// height. Longer text is sized against three line heights instead.
			if(fHeight <= lineHeight)
			{
				bWidthFound = true;
				
				fWidth = CalcWidth(fHeight, textContent);
			}
			
			if(!bWidthFound && fHeight <= lineHeight * 2)
			{
				bWidthFound = true;

				fWidth = CalcWidth(fHeight, textContent);
			}
				
			if(!bWidthFound)
			{
				bWidthFound = true;
				
				fWidth = CalcWidth(3 * lineHeight, textContent);
			}
	
			// End caps are scaled to the label height while keeping their aspect ratio, so a 20x60
			// texture at height 45 becomes 15 wide.
			leftWidth = (fHeight / texLeft.height) * texLeft.width;
			rightWidth = (fHeight / texRight.height) * texRight.width;
			
			textWidth = leftWidth + rightWidth + fWidth;
			// The popup is as wide as the framed text or the button row, whichever is larger; two
			// answers need (128 + 10) * 2 = 276.
			totalWidth = Mathf.Max(textWidth, (btWidth + gapH) * answersContent.Length);
			
			totalHeight = answersContent.Length == 0 ? fHeight : fHeight + gapV + btHeight;
			
			// vPosition is the anchor point: the popup corner, edge middle or center named by the
			// anchor is placed on it. For example, MIDDLECENTER subtracts half the width and half
			// the height.
			switch(anchor)
			{
				case EPopupAnchor.ANCHOR_TOPLEFT:
					
					posX = vPosition.x;
					posY = vPosition.y;
					
					break;
				
				case EPopupAnchor.ANCHOR_TOPCENTER:
					
					posX = vPosition.x - totalWidth / 2;
					posY = vPosition.y;
				
					break;
				
				case EPopupAnchor.ANCHOR_TOPRIGHT:
					
					posX = vPosition.x - totalWidth;
					posY = vPosition.y;
				
					break;
				
				case EPopupAnchor.ANCHOR_MIDDLELEFT:
					
					posX = vPosition.x;
					posY = vPosition.y - totalHeight / 2;
				
					break;
					
				case EPopupAnchor.ANCHOR_MIDDLECENTER:
					
					posX = vPosition.x - totalWidth / 2;
					posY = vPosition.y - totalHeight / 2;

					break;
				
				case EPopupAnchor.ANCHOR_MIDDLERIGHT:
					
					posX = vPosition.x - totalWidth;
					posY = vPosition.y - totalHeight / 2;

					break;
				
				case EPopupAnchor.ANCHOR_BOTTOMLEFT:
					
					posX = vPosition.x;
					posY = vPosition.y - totalHeight;

					break;
				
				case EPopupAnchor.ANCHOR_BOTTOMCENTER:
					
					posX = vPosition.x - totalWidth / 2;
					posY = vPosition.y - totalHeight;

					break;

				case EPopupAnchor.ANCHOR_BOTTOMRIGHT:
					
					posX = vPosition.x - totalWidth;
					posY = vPosition.y - totalHeight;

					break;
			}
		}
		
        	if(m_bBKG)
    		{
        		// The backdrop covers the whole reference screen at 75% opacity, independent of
        		// the fade.
        		GUI.color = new Color(1, 1, 1, 0.75f);
    			GUI.DrawTexture(new Rect(0, 0, GUIManager.Instance.OriginalWidth, GUIManager.Instance.OriginalHeight), texBlack);
        	}
		
		GUI.color = new Color(1, 1, 1, fAlpha);
		
		// These styles are the manager's shared instances, so each popup sets its own text alpha
		// on them right before drawing.
		myStyle.normal.textColor = new Color(1, 1, 1, fAlpha);
		myBTStyle.normal.textColor = new Color(1, 1, 1, fAlpha);
		
		
    		GUI.BeginGroup(new Rect(posX, posY, totalWidth, totalHeight));

    		// The inner group centers the framed text horizontally when the button row is wider.
    		GUI.BeginGroup(new Rect((totalWidth - textWidth) / 2, 0, textWidth, totalHeight));

    		GUI.DrawTexture(new Rect(0, 0, leftWidth, fHeight), texLeft);
    		GUI.Label(new Rect(leftWidth, 0, fWidth, fHeight), textContent, myStyle);
    		GUI.DrawTexture(new Rect(leftWidth + fWidth, 0, rightWidth, fHeight), texRight);

    		GUI.EndGroup();
    		
    		if(answersContent.Length > 0)
    		{
	    		int iIndex = 0; 
	    
	    		// Buttons are 128 wide with 10-pixel gaps between them, so two answers span 266,
	    		// centered under the text.
	    		float fTotalWidth =  btWidth * answersContent.Length + gapH * (answersContent.Length - 1);

	    		GUI.BeginGroup(new Rect(totalWidth / 2 - fTotalWidth / 2, fHeight + gapV, fTotalWidth, btHeight));
	    
				foreach(string strText in answersContent)
				{
				    	// GUI.Button returns true on the pass where the click happens; bWait keeps
				    	// any later click from reporting again.
				    	if(GUI.Button(new Rect((btWidth * iIndex) + (iIndex * gapH), 0, btWidth, btHeight), strText, myBTStyle) && !bWait)
					{
						mCallBack.Invoke(m_strName, iIndex);

						bWait = true;
					} 
		    
		    			iIndex ++;
				}
	    
	    		GUI.EndGroup();
    		}
    
    		GUI.EndGroup();
    
    		// Resets the global GUI tint so that later GUI code is not faded.
    		GUI.color = new Color(1, 1, 1, 1);
		
		GUIManager.Instance.EndGUI();
	}
	
	public void Exit()
	{
		// Calling Exit during the intro ends it and fades out from the alpha reached.
		bExtro = true;
		
		// With a 0.3 s fade, an Exit 0.1 s into the intro finds alpha at 0.33; moving fStartTime
		// back 0.2 s makes the fade-out start at 1 - 0.2 / 0.3 = 0.33.
		if(bIntro)
			fStartTime = Time.time - (fFadeTime - (Time.time - fStartTime));
		else
			fStartTime = Time.time;
		bIntro = false;
	}

        /// <summary>
        /// Tests widths of 475, 400, 325, 250, 175 and 100 and returns the narrowest one at which
        /// the text height still equals fHeight. The first width that changes the height ends the
        /// search, so a target that differs at widthMax returns widthMax. If every step matches,
        /// the result is widthMin.
        /// </summary>
        private float CalcWidth(float fHeight, GUIContent content)
	{
		float fFoundWidthMax = widthMax;
		float fTestWidth = widthMax;
		
		while(fTestWidth >= widthMin)
		{
			float fCalculHeight = myStyle.CalcHeight(content, fTestWidth);

			
			if(fCalculHeight == fHeight)
			{
				fFoundWidthMax = fTestWidth;
			}
			else
			{
				return fFoundWidthMax;
			}

			fTestWidth -= (widthMax - widthMin) / iStepWidth;
		}
		
		return widthMin;
	}
}
