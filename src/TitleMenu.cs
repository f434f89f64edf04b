/*
 * Drives the title object. At Start it makes itself the ReferenceKeeper's focus, enters menu mode
 * and waits for the first cut to start the game. It sways by ±5 degrees through FixedUpdate, and
 * after a delay it shows the WiiMote or Mouse tutorial if the menu is still up.
 */
using UnityEngine;

public class TitleMenu : MonoBehaviour
{
    public ReferenceKeeper refKeeper;
    private string tutoToShow;
    private Cutable cutable;
    private Cutable.EventCut startFunction;
    [SerializeField] private float _delayBeforeMenuTuto = 2f;

    void Start()
	{
        cutable = GetComponent<Cutable>();
        startFunction = new Cutable.EventCut(StartGame);
        cutable.OnCut += startFunction;
        refKeeper.currentFocus = gameObject;

        refKeeper.inMenu = true;
        refKeeper.cutToPlay.SetActive(true);
        refKeeper.ShowMenu();

        tutoToShow = refKeeper.cut.wiimoteControl ? "WiiMote" : "Mouse";

        StartCoroutine(MenuTuto());
    }

    private void StartGame()
    {
        cutable.OnCut -= startFunction;
        if (GetComponent<FeatherFall>())
        {
            // If this object still has FeatherFall it is the piece passed on; otherwise
            // refKeeper.rightObject is passed.
            refKeeper.MenuStartGame(gameObject);
        }
        else
        {
            refKeeper.MenuStartGame(refKeeper.rightObject);
        }
        enabled = false;
    }

    void FixedUpdate()
    {
        transform.rotation = Quaternion.Euler(0f, -180f, Mathf.Sin(t) * 5f);
        t += Time.fixedDeltaTime;
    }

    private float t;

    private System.Collections.IEnumerator MenuTuto()
    {
        yield return new WaitForSeconds(_delayBeforeMenuTuto);

        if (refKeeper.inMenu)
        {
            refKeeper.tuto.SetBool(tutoToShow, true);
        }
    }
}
