/*
 * Builds the big breakable cube out of small cubes grouped into nested shells, and counts breaks
 * toward level progress. BuildCube replaces any current cube. Each break reaches CubeBroken, which
 * gives GameManager the fraction broken. On the last cube CubeBroken shows the chest, or after a
 * passive break rebuilds the cube at the level's size. Tools pick their targets through
 * GetRandomExternalCube, outermost shell first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CubeBuilder : MonoBehaviour
{
    public static CubeBuilder instance;

    public Cube CubePrefab;
    public GameObject HitEffect;
    public float CubeSize = 6.0f;

    private Transform currentCube;
    private List<Layer> layers = new List<Layer>();
    private int cubeCount;
    private int brokenCount;

    void Awake()
    {
        instance = this;
    }

    // size x size x size small cubes, each shell under a Layer (Index 0 is the core)
    public void BuildCube(int size)
    {
        DeleteCurrentCube();
        currentCube = new GameObject("Cube").transform;
        currentCube.SetParent(transform);
        // Each small cube is scaled so that the whole spans CubeSize; size 3 makes each cube 2
        // units.
        currentCube.localScale = Vector3.one * (CubeSize / size);
        int center = size / 2;
        // There is one Layer per shell from 0 to center: size 3 gives center 1, two layers, one
        // core cube in shell 0 and 26 cubes in shell 1.
        for (int i = 0; i <= center; i++)
        {
            Layer layer = new GameObject("Layer " + i).AddComponent<Layer>();
            layer.Index = i;
            layer.transform.SetParent(currentCube);
            layers.Add(layer);
        }
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                for (int z = 0; z < size; z++)
                {
                    // A cube's shell is its largest offset from the center on any axis.
                    int shell = Mathf.Max(Mathf.Max(Mathf.Abs(x - center), Mathf.Abs(y - center)), Mathf.Abs(z - center));
                    Cube cube = Instantiate(CubePrefab);
                    cube.gameObject.tag = shell == 0 ? "CoreCube" : "Cube";
                    cube.transform.SetParent(layers[shell].transform);
                    cube.transform.localPosition = new Vector3(x - center, y - center, z - center);
                }
            }
        }
        cubeCount = size * size * size;
        brokenCount = 0;
    }

    public void RotateCube(Vector3 angles)
    {
        currentCube.Rotate(angles, Space.World);
    }

    public void DeleteCurrentCube()
    {
        if (currentCube)
        {
            Destroy(currentCube.gameObject);
        }
        // Layers are cleared even with no cube. Unity's Destroy takes effect only at the end of
        // the frame, so the stale layers must not be searched.
        layers.Clear();
    }

    // A random cube of the outermost shell that still has cubes
    public Cube GetRandomExternalCube()
    {
        // The search goes from the last, outermost layer inward.
        for (int i = layers.Count - 1; i >= 0; i--)
        {
            List<Cube> cubes = GetCubes(layers[i]);
            if (cubes.Count > 0)
            {
                return cubes[Random.Range(0, cubes.Count)];
            }
        }
        return null;
    }

    public void ResethitByBonus()
    {
        foreach (Layer layer in layers)
        {
            foreach (Cube cube in GetCubes(layer))
            {
                cube.IsAttackedByBonus = false;
            }
        }
    }

    List<Cube> GetCubes(Layer layer)
    {
        List<Cube> cubes = new List<Cube>();
        for (int i = 0; i < layer.transform.childCount; i++)
        {
            Transform child = layer.transform.GetChild(i);
            // Break hides a cube before its deferred Destroy, so inactive children are skipped as
            // already broken.
            if (child.gameObject.activeSelf)
            {
                cubes.Add(child.GetComponent<Cube>());
            }
        }
        return cubes;
    }

    public void CubeBroken(bool passive)
    {
        brokenCount++;
        // With 27 cubes, the 9th break reports 1/3.
        GameManager.instance.CubeProgress((float)brokenCount / cubeCount);
        if (brokenCount < cubeCount)
        {
            return;
        }
        if (passive)
        {
            GameManager.instance.CubeDestroyedHidden();
            BuildCube(GameManager.instance.GetSizeForLevel(GameManager.instance.Level));
        }
        else
        {
            GameManager.instance.ShowChest();
        }
    }
}
