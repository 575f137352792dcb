using UnityEngine;
using System.Collections;

/// Automatically destroy particle system when it's finished.
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	/// Destroys the game object if there are no more living particles or child particle systems
	public bool OnlyDeactivate;

    public Transform Parent;

	/// <summary>
	/// Restarts on every enable so pooled, reactivated effects are checked again. The string form
	/// lets StopCoroutine("CheckIfAlive") stop it.
	/// </summary>
	void OnEnable() {
		StartCoroutine("CheckIfAlive");
	}
	
	IEnumerator CheckIfAlive () {
		ParticleSystem ps = GetComponent<ParticleSystem>();
		
		while(ps != null) {
			yield return new WaitForSeconds(0.5f);
			// true includes child systems, so the object stays until every child has finished too.
			if(!ps.IsAlive(true)) {
				if(OnlyDeactivate) {
					gameObject.SetActive(false);
                    if (Parent)
                    {
                        // In deactivate mode the effect is returned under Parent so it can be
                        // reused.
                        transform.SetParent(Parent);
                    }
				}
				else
				{
					GameObject.Destroy(gameObject);
				}
				break;
			}	
		}
	}
}
