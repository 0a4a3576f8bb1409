/*
 * Wraps MNAndroidMessage. Each constructor creates the message box at once, with an Ok label by
 * default, and raises the parameterless OnComplete when the box completes, discarding the dialog
 * result.
 */
using UnityEngine;

public class MobileNativeMessage  {
	

	public System.Action OnComplete = delegate{};

	public MobileNativeMessage(string title, string message) {
		init(title, message, "Ok");
	} 
	
	public MobileNativeMessage(string title, string message, string ok) {
		init(title, message, ok);
	}  

	private void init (string title, string message, string ok) {
		
		
		MNAndroidMessage messagebox = MNAndroidMessage.Create(title, message, ok);
		messagebox.OnComplete += OnCompleteListener;
		
		
	} 


	
	private void OnCompleteListener(MNDialogResult res) {
		OnComplete();
	}
}
