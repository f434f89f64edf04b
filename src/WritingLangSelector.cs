/*
 * Sets a TextMesh to the French or English string according to ReferenceKeeper's language, once in
 * Awake and again on each TranslateText call.
 */
using UnityEngine;

public class WritingLangSelector : MonoBehaviour
{
    [SerializeField] private ReferenceKeeper _refKeeper;
    [SerializeField] private string _french;
    [SerializeField] private string _english;

    private TextMesh _text;

    private void Awake()
    {
        _text = GetComponent<TextMesh>();

        TranslateText();
    }

    public void TranslateText()
    {
        // Any language value other than EN or FR leaves the text unchanged.
        switch (_refKeeper.lang)
        {
            case Language.EN:
                _text.text = _english;
                break;
            case Language.FR:
                _text.text = _french;
                break;
        }
    }
}
