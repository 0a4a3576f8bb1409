/*
 * Shows a sequence of tutorial images one at a time and keeps the navigation arrows and link
 * button in step with the current index. ShowTutorialBoard records the index and enables that
 * image. MoveRight and MoveLeft switch the neighbouring toggle on, then recompute the arrows and
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfoController : MonoBehaviour {

	[SerializeField]
	private List<Image> _Tutorials;
	[SerializeField]
	private List<Toggle> _Toggles;
	private int _currentTutorialID;
	[SerializeField]
	private GameObject _leftArrowGameObject;
	[SerializeField]
	private GameObject _rightArrowGameObject;
	[SerializeField]
	private GameObject _openURLButton;

	/// <summary>
	/// Enables only the requested image and leaves the others as they are, so HideAllBoards must
	/// run first for a single board to be visible.
	/// </summary>
	public void ShowTutorialBoard(int number) {
		_currentTutorialID = number;
		_Tutorials [_currentTutorialID].enabled = true;
		CheckArrows ();
		CheckOpenURLButton ();
	}

	public void HideAllBoards() {
		for (int i = 0; i < _Tutorials.Count; i++) {
			_Tutorials [i].enabled = false;
		}
	}

	public void MoveRight() {
		if (_currentTutorialID + 1 < _Tutorials.Count) {
			// Setting isOn raises the toggle's onValueChanged listeners synchronously, so they run
			// before CheckArrows reads _currentTutorialID.
			_Toggles [_currentTutorialID + 1].isOn = true;
			CheckArrows ();
			CheckOpenURLButton ();
		}
	}

	public void MoveLeft() {
		if (_currentTutorialID - 1 >= 0) {
			_Toggles [_currentTutorialID - 1].isOn = true;
			CheckArrows ();
			CheckOpenURLButton ();
		}
	}

	/// <summary>
	/// The left arrow is hidden on the first board and the right arrow on the last, so with a
	/// single tutorial both are hidden.
	/// </summary>
	private void CheckArrows() {
		if (_currentTutorialID == 0) {
			_leftArrowGameObject.SetActive (false);
		} else {
			_leftArrowGameObject.SetActive (true);
		}

		if (_currentTutorialID == _Tutorials.Count - 1) {
			_rightArrowGameObject.SetActive (false);
		} else {
			_rightArrowGameObject.SetActive (true);
		}
	}

	/// <summary>
	/// The link button is visible only while the first board is current.
	/// </summary>
	private void CheckOpenURLButton() {
		if (_currentTutorialID == 0) {
			_openURLButton.SetActive (true);
		} else {
			_openURLButton.SetActive (false);
		}
	}
}
