/*
 * Component that holds a popup's title, message and result callback.
 */
using UnityEngine;

public class MNPopup : MonoBehaviour {

	public string title;
	public string message;
	
	public System.Action<MNDialogResult> OnComplete = delegate{};


}
