/*
 * Drives a presentation walkthrough: Space or Wiimote right moves the paper guy to the next
 * transform in _goTos, Backspace or Wiimote left sends him back to the previous one, and P or
 * Wiimote up toggles the cursor. GoToNext is public, so other scripts can advance the walkthrough
 * as well.
 */
using UnityEngine;


public class Soutenance : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField]
    private GameObject _menu = null;

    [SerializeField]
    private ReferenceKeeper _refKeeper = null;

    [SerializeField]
    private Transform[] _goTos = null;

    #endregion Serialized Fields

    #region Private Fields

    /// <summary>
    /// Number of targets visited so far; the guy stands at _goTos[index - 1], and 0 means none has
    /// been visited yet.
    /// </summary>
    private int index = 0;
    /// <summary>
    /// Set false after each move or cursor toggle and back to true only once left, right and up are
    /// all released, so a held Wiimote button acts just once.
    /// </summary>
    private bool upButWiimote = true;
    private bool cursor = true;

    #endregion Private Fields

    #region Methods

    #region UnityCalls

    private void Awake()
    {
        // Gives the menu object focus at start.
        _refKeeper.currentFocus = _menu;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || (_refKeeper.cut.wiimoteControl && _refKeeper.cut.wiimote.Button.d_right && upButWiimote))
        {
            GoToNext();
        }
        else if (Input.GetKeyDown(KeyCode.Backspace) || (_refKeeper.cut.wiimoteControl && _refKeeper.cut.wiimote.Button.d_left && upButWiimote))
        {
            GoToPrevious();
        }
        else if (Input.GetKeyDown(KeyCode.P) || (_refKeeper.cut.wiimoteControl && _refKeeper.cut.wiimote.Button.d_up && upButWiimote))
        {
            cursor = !cursor;
            _refKeeper.ShowCursor(cursor);
            upButWiimote = false;
        }

        // Only checked while Wiimote control is on; keyboard input uses GetKeyDown, so it needs no
        // release latch.
        if (_refKeeper.cut.wiimoteControl && 
            (!_refKeeper.cut.wiimote.Button.d_left && !_refKeeper.cut.wiimote.Button.d_right && !_refKeeper.cut.wiimote.Button.d_up))
        {
            upButWiimote = true;
        }
    }

    #endregion UnityCalls

    #region Autre

    public void GoToNext()
    {
        // Once index reaches the array length, further Next presses do nothing.
        if (_goTos == null || index >= _goTos.Length)
            return;

        _refKeeper.PaperGuyGoto(_goTos[index]);
        ++index;
        upButWiimote = false;
    }

    public void GoToPrevious()
    {
        // Example: with index 3 the guy is at _goTos[2]; going back sends him to _goTos[1] and
        // sets index to 2. Below 2 there is no earlier target.
        if (_goTos == null || index < 2)
            return;

        _refKeeper.PaperGuyGoto(_goTos[index - 2]);
        --index;
        upButWiimote = false;
    }

    #endregion Autre

    #endregion Methods
}
