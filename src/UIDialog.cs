/*
 * Builds a dialog from an XML layout. Init must run first: it creates the fade sprite and an empty
 * touch list. Load then reads image, text-display, collumn and label entries and creates child
 * objects under a DisplayList object. Each object is named after the dialog plus the entry's
 * @name, so GetDisplayObject, GetObject and GetTextDisplay can find it again. The CreateButton
 * family wraps already loaded images in touch controls and registers them, and IncomingTouchEvent
 * passes each touch to them in creation order. An owning UIScreen drives UpdateTimed, which
 * advances FadeIn or FadeOut and tints the fade sprite.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;




public class UIDialog : MonoBehaviour
 {
    /// <summary>
    /// Fade length in milliseconds; UpdateTimed divides the elapsed timer by it, so alpha moves by
    /// 1 over 700 ms of deltas.
    /// </summary>
    private const int FADE_TIME = 700;
	/// <summary>
	/// Controls that receive touches; filled only by the Create* methods and emptied again by Init.
	/// </summary>
	protected List<UIObject> m_touchContainer = new List<UIObject>();
	private string m_filename;
	private float m_alpha;
	/// <summary>
	/// Milliseconds since the last FadeIn or FadeOut, summed from UpdateTimed deltas.
	/// </summary>
	protected float m_timer;
	private bool m_fadeInStarted;
	private bool m_fadeOutStarted;
	/// <summary>
	/// Set when the running fade clamps; only FadeIn and FadeOut clear it, and the started flags
	/// stay set after the fade has finished.
	/// </summary>
	private bool m_fadeFinished;
	private Sprite m_oFadeSprite;
	/// <summary>
	/// Parent of everything Load creates, so ClearDisplayList removes a whole layout with one
	/// Destroy.
	/// </summary>
	private GameObject m_oDisplayList;
	
	public UIDialog()
	{
	}
	
	/// <summary>
	/// Makes a new GameObject and attaches a UIDialog; Init still has to be called before use.
	/// </summary>
	public static UIDialog Create(string name)
	{
        GameObject oObj = new GameObject(name);
        return (UIDialog)(oObj.AddComponent(typeof(UIDialog)));
	}
	
	
	public virtual void Release()
	{
		// Destroying the GameObject also removes its children: the fade sprite, the display list
		// and the controls parented here.
		GameObject.Destroy(gameObject);
	}
	
	public virtual void Init(UIScreen oScreen)
	{
		// Replaces any existing list, so controls created before Init stop receiving touches; call
		// Init before the Create* methods.
		m_touchContainer = new List<UIObject>();		
		
		
		m_alpha = 0.0f;
		m_timer = 0.0f;
		
		m_fadeInStarted = false;
		m_fadeOutStarted = false;
		m_fadeFinished = false;
		
		Material dialogFadeMaterial = new Material(Shader.Find("2D Art for iPhone Color"));
		dialogFadeMaterial.mainTexture =  (Texture)Resources.Load("common_interface/fade", typeof(Texture));
		
		
		int width = dialogFadeMaterial.mainTexture.width;
		int height = dialogFadeMaterial.mainTexture.height;
		
		// A 4 by 2 sprite at (-1, 1, -1.9), anchored at its upper-left corner, showing the
		// texture's full pixel rectangle.
		m_oFadeSprite = Sprite.Create("DialogFader", new Vector3(-1,1,-1.9f));
		m_oFadeSprite.Setup(4, 2, new Vector2(0, height), new Vector2(width, height), dialogFadeMaterial);
		
		
		m_oFadeSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		m_oFadeSprite.transform.parent = this.transform;
		
		
		
	}
	
	public void ClearDisplayList()
	{
		// Unity's Destroy takes effect at the end of the frame, so the old objects and their names
		// still exist until then.
		Destroy(m_oDisplayList);
	}
	
	/// <summary>
	/// Expects a TextAsset at the resources prefix plus dialogFile; if none loads, oTxtAsset is
	/// null and reading its text throws. Each call adds a new DisplayList without removing the
	/// previous one, which is why ReloadDialog clears first.
	/// </summary>
	public void Load(string dialogFile)
	{
		m_oDisplayList = new GameObject("DisplayList");
		m_oDisplayList.transform.parent = this.transform;
		
		m_filename = dialogFile;
		
		
		Debug.Log(UserInterface.ResourcesPathPrefix() + dialogFile);
	
		TextAsset oTxtAsset = Resources.Load(UserInterface.ResourcesPathPrefix() + dialogFile, typeof(TextAsset)) as TextAsset;
		
		XMLNode rootNode = XMLParser.Parse(oTxtAsset.text);
		// GetNodeList returns null when there are no such entries; images get an empty list, and
		// the other kinds are skipped by their null checks.
		XMLNodeList oImages = rootNode.GetNodeList("objects>0>image");
		if (oImages == null)
		{
			oImages = new XMLNodeList();
		}
		
		// Images start at z -1.5 and each following one gets 0.001 less, so no two images share a
		// depth and their stacking follows document order.
		float baseZ = -1.5f;
		foreach(XMLNode image in oImages)
		{
			// OBJECT ID
			string objectName = gameObject.name + "_" + image.GetValue("@name");
			
            // The image file is looked up relative to the folders of the dialog file's own path.
            string[] path = m_filename.Split('/');

            string folderPath = string.Empty;

			// GET FILE NAME
			string file = image.GetValue("@file");
			// Strips the last four characters, i.e. a three-letter extension and its dot; together
			// with the prefix check below, @file needs at least six characters or Substring
			// throws.
			file = file.Substring(0, file.Length-4);
            int dialogDepth = 0;
            //remove "../" if existend
            if (file.Substring(0, 2) == "..") 
            {
                // A leading ../ is dropped and one more folder is cut from the end of the dialog
                // path.
                file = file.Substring(3, file.Length-3);
                dialogDepth = 1;
            }

            // Example: m_filename menus/options/main with @file ../bg.png gives file bg, depth 1
            // and folderPath menus/; @file btn.png gives btn and menus/options/.
            for (int i = 0; i < path.Length-(1+dialogDepth); i++)
            {
                folderPath += path[i];
                folderPath += "/";
            }


			int x = Convert.ToInt32(image.GetValue("@x"));
			// XML y grows downward and world y grows upward, so image y is negated before
			// UIDisplayObject.SetPosition shifts it.
			int y = -Convert.ToInt32(image.GetValue("@y"));
			
			string visib = image.GetValue("@visible");
			
			// If no texture loads from the prefixed path, UIDisplayObject.Create tries the path
			// made of common_ plus the same folder and name.
			UIDisplayObject oImage = UIDisplayObject.Create(objectName, x, y, baseZ, UserInterface.ResourcesPathPrefix() + folderPath + file, "common_" + folderPath + file);
			
			oImage.transform.parent= m_oDisplayList.transform;
			
			if (image.GetValue("@scale") != null)
			{
				// Parsed with the invariant culture, so 0.5 reads the same whatever the device
				// locale.
				float scale = Convert.ToSingle (image.GetValue ("@scale"), CultureInfo.InvariantCulture);
				
				oImage.SetScale(scale);
			}
			
			// Only the exact text false hides an image; a missing @visible leaves it shown.
			if (visib == "false")
			{
				oImage.SetUIVisible(false);
			}
			
			
			baseZ -= 0.001f;
			
		}
		
		
		XMLNodeList oTextDisplays = rootNode.GetNodeList("objects>0>text-display");
		
		if(oTextDisplays != null)
		{
			foreach (XMLNode textDisplay in oTextDisplays)
			{
				// OBJECT ID
				string objectName = gameObject.name + "_" + textDisplay.GetValue("@name");
				
				
				int x = Convert.ToInt32(textDisplay.GetValue("@x"));
				int y = -Convert.ToInt32(textDisplay.GetValue("@y"));
				int w = Convert.ToInt32(textDisplay.GetValue("@w"));
				int h = Convert.ToInt32(textDisplay.GetValue("@h"));
				string textString = textDisplay.GetValue("@tid");
	
				// Text displays get z 0 rather than a place in the image depth sequence.
				UITextDisplay oText = UITextDisplay.Create(objectName, x, y, 0.0f, textString, w, h);		
				oText.transform.parent = m_oDisplayList.transform;

				
			}
		}
		
			
		XMLNodeList oColumns = rootNode.GetNodeList("objects>0>collumn");
		if(oColumns != null)
		{
			foreach (XMLNode column in oColumns)
			{
				string objectName = gameObject.name + "_" + column.GetValue("@name");
				int x = Convert.ToInt32(column.GetValue("@x"));
				int y = -Convert.ToInt32(column.GetValue("@y"));
				int w = Convert.ToInt32(column.GetValue("@w"));
				int h = Convert.ToInt32(column.GetValue("@h"));						
				string fontString = column.GetValue("@font");
				// Each column gets its own GlFont object, parented to the display list so
				// ClearDisplayList removes it together with the column.
				GlFont oFont = GlFont.Create("ColumnFont");
				oFont.Init(fontString);
				oFont.transform.parent = m_oDisplayList.transform;
				
				UIScrollableColumn oColumn = UIScrollableColumn.Create(objectName, oFont, x, y, 0.0f, w, h);
				oColumn.transform.parent = m_oDisplayList.transform;
			}
		}
		
		XMLNodeList oLabels = rootNode.GetNodeList("objects>0>label");
		if (oLabels != null)
		{
			foreach (XMLNode label in oLabels)
			{
				string objectName = gameObject.name + "_" + label.GetValue("@name");
				Debug.Log("LABEL: " + objectName);
				int x = Convert.ToInt32(label.GetValue("@x"));
				// Unlike images, text displays and columns, a label's y is passed on without
				// negation.
				int y = Convert.ToInt32(label.GetValue("@y"));
				string text = label.GetValue("@text");
				string fontString = label.GetValue("@font");
				string visib = label.GetValue("@visible");
				// Parameters
				string max_width_string = label.GetValue("@max-width");
				// -1 stands for a missing or empty @max-width.
				int maxWidth = -1;
				if (!string.IsNullOrEmpty(max_width_string))
				{
					maxWidth = Convert.ToInt32(max_width_string);
				}
				
				GlFont oFont = GlFont.Create("LabelFont");
				oFont.Init(fontString);
				oFont.transform.parent = m_oDisplayList.transform;
				
				UILabel oLabel = UILabel.Create(objectName);
				oLabel.Init(
					this, 
					oFont, 
					x, 
					y,					
					text,
					maxWidth);				
				oLabel.transform.parent = m_oDisplayList.transform;
				
				// Only false hides the label; a null or other value leaves it visible.
				if (visib != string.Empty && visib == "false")
				{
					oLabel.SetVisible(false);	
				}
				
			}
		}

	
	}
	
	
	public virtual void IncomingTouchEvent(
		TouchEvent touchEvent,
		Vector2 position, 
		Vector2 lastPosition)
	{

		// Every registered control sees every event and runs its own hit test against position and
		// lastPosition.
		foreach (UIObject oObject in m_touchContainer)
		{
			oObject.IncomingTouchEvent(touchEvent,position, lastPosition);
		}
	}
	
	public virtual void UpdateTimed(
		int delta)
	{

		// Fade-in: alpha falls from 1 to 0. It is computed before the delta is added, so it lags
		// one update; a timer of 350 gives 0.5. Alpha only drops below 0, clamps and finishes once
		// the timer has passed 700.
		if (m_fadeInStarted)
		{

			m_alpha = 1-m_timer/FADE_TIME;
			if (m_alpha < 0.0f)
			{
				m_alpha = 0.0f;

				m_fadeFinished = true;
			}
		}
		
		if (m_fadeOutStarted)
		{			
			// Fade-out: alpha rises from 0 to 1, e.g. 0.25 at 175 ms, and finishes once the timer
			// has passed 700.
			m_alpha = m_timer/FADE_TIME;
			if (m_alpha > 1.0f)
			{
				m_alpha = 1.0f;
				
				m_fadeFinished= true;
			}
		}
		
		// The timer keeps counting after a fade finishes; the clamped alpha simply stays at its
		// end value.
		m_timer += delta;
		
				
		// At alpha 0 the sprite is hidden rather than drawn fully transparent; otherwise its
		// material gets grey 0.5 with the current alpha.
		if (m_alpha != 0.0f)
		{
			m_oFadeSprite.gameObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,m_alpha);			
			m_oFadeSprite.Hide(false);
		}
		else
		{
			m_oFadeSprite.Hide(true);
		}
	}
	
	
	
	public UIDisplayObject GetDisplayObject(string name)
	{
		// Looks the object up by dialog name, underscore and name, the scheme Load uses;
		// GameObject.Find searches the whole scene and returns only active objects.
		UnityEngine.GameObject oObj = UnityEngine.GameObject.Find(gameObject.name + "_" + name);
		
		if (oObj != null)
		{
			// Null if the object exists but has no UIDisplayObject component.
			return (UIDisplayObject)oObj.GetComponent("UIDisplayObject");
		}
		else
		{
			Debug.Log("ERROR: UIDIalog::GetDisplayObject(). Object " + name);
		}
		
		
		
		return null;
	}
	
	public UnityEngine.GameObject GetObject(string name)
	{
		UnityEngine.GameObject oObj = UnityEngine.GameObject.Find(gameObject.name + "_" + name);
		
		if (oObj != null)
		{			
			return oObj;
		}
		else
		{
			Debug.Log("ERROR: UIDIalog::GetObject(). Object " + name);
		}
		
		return null;
	}
	
	
	public UITextDisplay GetTextDisplay(string name)
	{
				
		UnityEngine.GameObject oObj = UnityEngine.GameObject.Find(gameObject.name + "_" + name);
		
		if (oObj != null)
		{
			
			// A missing component is only logged; the cast below then returns null.
			if (oObj.GetComponent(typeof(UITextDisplay)) == null)
			{
				Debug.Log("ERROR: no UITextDisplay-Component");
			}
			return (UITextDisplay)oObj.GetComponent(typeof(UITextDisplay));
		}
		else
		{
			Debug.Log("ERROR: UIDIalog::GetTextDisplay(). Object " + name);
		}
		
		return null;
	}
	
	
	/// <summary>
	/// The named images must already exist from Load, otherwise GetDisplayObject returns null and
	/// SetUIVisible throws. The button starts with its inactive image shown and its active one
	/// hidden.
	/// </summary>
	public virtual UIButton CreateButton(int id, string inactiveImageName, string activeImageName, int flags)
	{	
		// The GameObject name comes from the inactive image name, so two buttons on the same image
		// share a name.
		UIButton oButton = UIButton.Create("Button_" + inactiveImageName);
		oButton.transform.parent = this.transform;
		
		oButton.Init(this, id, flags, inactiveImageName, activeImageName);
		
		m_touchContainer.Add(oButton);
	
		GetDisplayObject(activeImageName).SetUIVisible(false);
		GetDisplayObject(inactiveImageName).SetUIVisible(true);
		
		return oButton;
	}
	
	public UIButton CreateButton(
		int id, 
		string inactiveImageName, 
		string activeImageName)
	{	
		return CreateButton(id, inactiveImageName, activeImageName, 0);
	}
	
	public UITextView CreateTextView(
		int id,
		string displayName)
	{
		UITextView oTextView = UITextView.Create("Textview_" + displayName);
		oTextView.transform.parent = this.transform;
		
		oTextView.Init(this, id, displayName);
	
		m_touchContainer.Add(oTextView);
		
		return oTextView;
	}
	
	public UISwitchButton CreateSwitchButton(
		int id, 
		string inactiveImageName, 
		string activeImageName, 
		string offImage)
	{	
		// Switch buttons always get flags 0.
		int flags = 0;
		
		UISwitchButton oButton = UISwitchButton.Create("SwitchButton_" + inactiveImageName);
		oButton.transform.parent = this.transform;
		
		oButton.Init(this, id, flags , inactiveImageName, activeImageName,offImage);
		
		GetDisplayObject(activeImageName).SetUIVisible(false);
		GetDisplayObject(inactiveImageName).SetUIVisible(true);
		// The off image starts hidden, matching the ON state that UISwitchButton.Init sets.
		GetDisplayObject(offImage).SetUIVisible(false);
		
		m_touchContainer.Add(oButton);
		
		return oButton;
		
	}
	
	
	/// <summary>
	/// Hooks that UIObject's touch handlers call with the control's id; empty here, for subclasses
	/// to override.
	/// </summary>
	public virtual void OnTouchBegin(int sender){}
	public virtual void OnTouchRelease(int sender){}
	public virtual void OnTouchExit(int sender){}
	public virtual void OnTouchEnter(int sender){}
	public virtual void OnTouchMove(int sender){}
	
	/// <summary>
	/// Resets the timer and starts at full alpha, so the next UpdateTimed shows the fade sprite
	/// opaque and then thins it out.
	/// </summary>
	public void FadeIn()
	{
		m_fadeInStarted = true;
		m_fadeOutStarted = false;
		m_fadeFinished = false;
		
		
		m_timer = 0.0f;
		m_alpha = 1.0f;
	}
	
	/// <summary>
	/// Starts at alpha 0, so the sprite is hidden on the first UpdateTimed and then becomes more
	/// opaque.
	/// </summary>
	public void FadeOut()
	{
		m_fadeInStarted = false;
		m_fadeOutStarted = true;
		m_fadeFinished = false;
		
		
		m_timer = 0.0f;
		m_alpha = 0.0f;
	}
	
	/// <summary>
	/// True from FadeOut until the next FadeIn, even after the fade has finished; FadeFinished
	/// reports completion.
	/// </summary>
	public bool FadingOut()
	{
		return m_fadeOutStarted;
	}
	
	public bool FadingIn()
	{
		return m_fadeInStarted;
	}
	
	public bool FadeFinished()
	{
		return m_fadeFinished;
	}
	
	/// <summary>
	/// Rebuilds the layout from the file last passed to Load; controls made with the Create*
	/// methods stay in the touch list.
	/// </summary>
	public void ReloadDialog()
	{
		ClearDisplayList();
		Load(m_filename);
	}
}
