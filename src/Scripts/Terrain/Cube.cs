using UnityEngine;

public class Cube : MonoBehaviour
{
    public bool IsAttackedByBonus;
    public System.Action OnCubeDestroyed;

    bool broken = false;

    public void Hit()
    {
        Hit(true);
    }

    // Hit by the player or a tool: the cube's value in coins, and the hit effect at its place
    public void Hit(bool effect)
    {
        if (!Break())
        {
            return;
        }
        BonusManager.instance.coins += BonusManager.instance.CubeValue;
        if (effect)
        {
            GameObject hitEffect = Instantiate(CubeBuilder.instance.HitEffect);
            hitEffect.transform.position = transform.position;
        }
        CubeBuilder.instance.CubeBroken(false);
    }

    // Broken while the player was away: the offline reward pays for it
    public void HitFromPassive()
    {
        if (Break())
        {
            CubeBuilder.instance.CubeBroken(true);
        }
    }

    bool Break()
    {
        if (broken)
        {
            return false;
        }
        broken = true;
        gameObject.SetActive(false);
        Destroy(gameObject);
        if (OnCubeDestroyed != null)
        {
            OnCubeDestroyed();
        }
        return true;
    }
}
