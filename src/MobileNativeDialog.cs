/*
 * Wraps MNAndroidDialog. Each constructor creates the dialog at once, with Yes and No labels by
 * default, and relays its result to OnComplete, which starts as an empty delegate so it can be
 * raised without subscribers.
 */
using UnityEngine;

public class MobileNativeDialog  {

	

	public System.Action<MNDialogResult> OnComplete = delegate{};

	public MobileNativeDialog(string title, string message) {
		init(title, message, "Yes", "No");
	} 

	public MobileNativeDialog(string title, string message, string yes, string no) {
		init(title, message, yes, no);
	}  

	private void init (string title, string message, string yes, string no) {

			
		MNAndroidDialog dialog = MNAndroidDialog.Create(title, message, yes, no);
		dialog.OnComplete += OnCompleteListener;


	} 

	
	private void OnCompleteListener(MNDialogResult res) {
		OnComplete(res);
	}
}
