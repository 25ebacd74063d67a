/*
 * Shows a waiting panel, optionally for a set number of seconds, after which it hides itself and
 * passes any error text to the shared message dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameGlobal;

public class DialogWaiting : MonoBehaviour {
  float? _timeToHide;
  string _errorMessage;

  void Update() {
    // Only the topmost dialog counts down, so the timer pauses while another dialog covers this
    // one.
    if (!GameGlobal.IsTopmostDialog(this.gameObject)) return;

    GameManager.CheckResolutionKeys();

    // Show for N seconds
    if (_timeToHide != null) {
      _timeToHide -= Time.deltaTime;
      if (_timeToHide <= 0) {
        _timeToHide = null;
        if (_errorMessage != null && _errorMessage != "") GameGlobal.MessageDialog.Show(DialogMessageType.OKOnly, _errorMessage);
        Hide();
      }
    }
  }

  /// <summary>
  /// A null timeToHide keeps the panel open until Hide is called.
  /// </summary>
  public void Show(float? timeToHide, string errorMessage) {
    _timeToHide = timeToHide;
    _errorMessage = errorMessage;
    this.gameObject.SetActive(true);
  }

  public void Hide() {
    _timeToHide = null;
    _errorMessage = null;
    this.gameObject.SetActive(false);
  }

}
