/*
 * Sets a random uniform X/Y scale once on wake, optionally mirroring X.
 */
using UnityEngine;
using CommonCode;

public class Aux_ImgRand : MonoBehaviour
{

    [SerializeField]
    private ValMinMax _randScale;

    [SerializeField]
    private bool _randFlip = false;

	// Use this for initialization
	void Awake ()
    {
        var trans = this.transform;

        var val = _randScale.RandVal;
        var scale = new Vector3( val, val, 1f ); 
        // Integer Random.Range excludes 2, so this is a coin flip.
        if ( _randFlip && Random.Range( 0, 2 ) == 1 ) scale.x *= -1;        

        trans.localScale = scale;
	}	
}
