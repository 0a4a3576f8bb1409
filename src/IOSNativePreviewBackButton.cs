/*
 * Keeps a persistent object that, once the active scene differs from the one active when it woke,
 * draws a green Back button in the top-right corner that passes that first scene's name to
 * LoadLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IOSNativePreviewBackButton : BaseIOSFeaturePreview
{

	string initialSceneName = "scene";
	
	public static IOSNativePreviewBackButton Create() {
		GameObject go = new GameObject("BackButton");
		IOSNativePreviewBackButton button = go.AddComponent<IOSNativePreviewBackButton>();

		return button;
	}
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
		initialSceneName = loadedLevelName;
	}
	
	void OnGUI() {

		
		float buttonSideSize = 120;
		
		// With side 120 the button is 120 by 48 at x = width − 144, y = 24, so its right edge sits
		// 24 pixels in from the screen edge.
		float xPos = (Screen.width - buttonSideSize * 1.2f);
		float yPos = (buttonSideSize * 0.2f);
		
		
		if(!loadedLevelName.Equals(initialSceneName)) {
			
			Color storeColor = GUI.color;
			GUI.color = Color.green;

			if(GUI.Button(new Rect(xPos, yPos,  buttonSideSize, buttonSideSize * 0.4f), "Back")) {
				LoadLevel(initialSceneName);
			}
		
			GUI.color = storeColor;

		}

		
	}
	
	public string loadedLevelName {
		get {
			return SceneManager.GetActiveScene().name;
		}
	}

}
