using UnityEngine;

/// <summary>
/// Holds only an index; Start and Update are empty.
/// </summary>
public class Layer : MonoBehaviour
{
    public int Index;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
