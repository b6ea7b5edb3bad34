/*
 * Warms up Spine skeletons on Awake: for each listed animation it loads the state data, spawns a
 * copy, sets each of the copy's animations on track 0, then deactivates the copy and keeps it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Aux_SpinePreload : MonoBehaviour {
    [SerializeField]
    private SkeletonAnimation[] _preloadList;

    private List<GameObject> _cache = new List<GameObject>();
    
    void Awake()
    {
        preload();
    }
    
    void preload()
    {        
        for ( int i = 0; i < _preloadList.Length; ++i )
        {
            var ani = _preloadList[i];
            ani.skeletonDataAsset.GetAnimationStateData();
            var aniObj = Instantiate(ani.gameObject);
            ani = aniObj.GetComponent<SkeletonAnimation>();
            ani.skeletonDataAsset.GetAnimationStateData();
            
            // Each SetAnimation replaces the previous one on track 0, so only the last stays set.
            foreach ( Spine.Animation anim in ani.Skeleton.Data.Animations )
            {
                ani.state.SetAnimation( 0, anim.Name, false );
            }
            aniObj.SetActive( false );
            _cache.Add( aniObj );
        }
    }    
}
