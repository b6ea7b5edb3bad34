/*
 * Destroys its GameObject when a Spine animation track completes.
 */
using UnityEngine;
using Spine;

public class Aux_SpineFx : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation _ani;

    void Awake()
    {
        if ( null == _ani ) _ani = this.GetComponent<SkeletonAnimation>( );
    }

	// Use this for initialization
	void Start ()
    {
        _ani.state.Complete += state_Complete;
	}

    void state_Complete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
    	// Any track's first completion, even a loop's end, removes the effect.
    	Destroy( this.gameObject );
    }
}
