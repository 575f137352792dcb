using UnityEngine;

public class Bonus : MonoBehaviour
{
    public int index;
    public float TimeForBreak;
    public int Level;
    public int CubeDestroy;
    public Cube target;

    private float breakTime = 0;

    // Update is called once per frame: the time runs while there is a cube to break
    void Update()
    {
        if (!FindTarget())
        {
            return;
        }
        breakTime += Time.deltaTime;
        if (breakTime < TimeForBreak)
        {
            return;
        }
        breakTime -= TimeForBreak;
        for (int i = 0; i < CubeDestroy && FindTarget(); i++)
        {
            target.Hit();
        }
    }

    // Holds a cube of the outer shell that no other tool holds
    bool FindTarget()
    {
        if (!target)
        {
            Cube cube = CubeBuilder.instance.GetRandomExternalCube();
            if (cube && !cube.IsAttackedByBonus)
            {
                target = cube;
                target.IsAttackedByBonus = true;
                target.OnCubeDestroyed = ResetBonus;
            }
        }
        return target;
    }

    public void ResetBonus()
    {
        if (target)
        {
            target.OnCubeDestroyed = null;
        }
        target = null;
    }
}
