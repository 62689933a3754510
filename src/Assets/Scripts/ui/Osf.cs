/*
 * Base overlay whose Show overloads activate the GameObject and whose Hide deactivates it; the
 * base Show(BattleManager) ignores its argument.
 */
using UnityEngine;

public class Osf : MonoBehaviour {

    public Osf()
    {
    }

	public virtual void Show()
    {
        this.gameObject.SetActive(true);
    }

    public virtual void Show(BattleManager battle)
    {
        this.gameObject.SetActive(true);
    }

	public virtual void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
