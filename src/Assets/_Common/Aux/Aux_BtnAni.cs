/*
 * Plays tween-driven enter, exit, idle and click animations on a UI object, and lets other scripts
 * drive all such objects that share a tag as one group. On Awake, tweens kept on other objects are
 * copied onto this one, clicks are routed to ui_onClick, and the component joins a static
 * tag-to-set registry; OnDestroy takes it out again. Start defers a reset that disables every
 * tween, restores the starting transform and, if auto-start is on, plays the enter set. The enter,
 * exit and click methods work the same way: each tween's end listeners are replaced with one
 * counting closure, and the method acts once every tween in that set has ended.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using CommonCode;
using UnityEngine.Events;

public class Aux_BtnAni : MonoBehaviour
{
    /// <summary>
    /// Enter tweens, replayed together by ui_in; once all have ended the _default set starts.
    /// </summary>
    [SerializeField]
    private Tween[] _in;

    [SerializeField]
    private Tween[] _out;

    /// <summary>
    /// Idle tweens, replayed after ui_in finishes (or at once if _in is empty) and after a click
    /// sequence ends.
    /// </summary>
    [SerializeField]
    private Tween[] _default;

    [SerializeField]
    private Tween[] _click;

    /// <summary>
    /// Group key in the static registry; an empty value is filed under "base".
    /// </summary>
    [SerializeField]
    private string _tag = string.Empty;

    [SerializeField]
    private bool _autoStart = true;

    /// <summary>
    /// Registry shared by all instances; a HashSet holds each component once, so registering it
    /// twice has no effect.
    /// </summary>
    static private Dictionary<string, HashSet<Aux_BtnAni>> _glbList = new Dictionary<string, HashSet<Aux_BtnAni>>(32);
    /// <summary>
    /// Creates the set the first time a tag is seen, then adds the component.
    /// </summary>
    static private void reg( Aux_BtnAni btnAni  )
    {
        string tag = 0 < btnAni._tag.Length? btnAni._tag : "base";
        HashSet<Aux_BtnAni> grp;
        _glbList.TryGetValue( tag, out grp );
        if ( null == grp ) { grp = new HashSet<Aux_BtnAni>( ); _glbList[tag] = grp; }
        grp.Add( btnAni );
    }

    static private void remove( Aux_BtnAni btnAni  )
    {
        string tag = 0 < btnAni._tag.Length? btnAni._tag : "base";
        HashSet<Aux_BtnAni> grp;
        _glbList.TryGetValue( tag, out grp );
        if ( null == grp ) return;
        grp.Remove( btnAni );
    }

    /// <summary>
    /// Runs ui_in on each member and calls endCall when the finished count equals the set size;
    /// with 3 members, the third completion fires it. grp.Count is read at each completion, so
    /// members added or removed meanwhile shift the target. An unknown tag returns without calling
    /// endCall.
    /// </summary>
    static public void grpIn( string tag = "base", System.Action endCall = null )
    {                
        HashSet<Aux_BtnAni> grp;
        _glbList.TryGetValue( tag, out grp );
        if ( null == grp ) return;
        
        int endCount = 0;
        System.Action fullEndCall = ()=>
        {
            ++endCount;
            if ( endCount == grp.Count && null != endCall) endCall();            
        };
        foreach ( Aux_BtnAni ani in grp ) ani.ui_in( fullEndCall );          
    }
    
    /// <summary>
    /// Same counting scheme as grpIn but drives ui_out, and logs the tag at the start and when the
    /// whole group has finished.
    /// </summary>
    static public void grpOut( string tag = "base", System.Action endCall = null )
    {    	        
        HashSet<Aux_BtnAni> grp;
        Common_Expand.logConsole(tag + " out");
        _glbList.TryGetValue( tag, out grp );
        
        if ( null == grp ) return;
        
        int endCount = 0;
        System.Action fullEndCall = ()=>{
            ++endCount;
            if ( endCount == grp.Count ) {
                Common_Expand.logConsole(tag + " out end");
                if( null != endCall ) endCall();
            }
        };     
        foreach ( Aux_BtnAni ani in grp ) ani.ui_out( fullEndCall ); 
    }
    
    /// <summary>
    /// Replays the click sequence on every member as if each were clicked; the null sender and
    /// event data are never read by ui_onClick.
    /// </summary>
    static public void grpClick( string tag = "base" )
    {            	
        HashSet<Aux_BtnAni> grp;
        _glbList.TryGetValue( tag, out grp );
        if ( null == grp ) return;
                
        foreach ( Aux_BtnAni ani in grp ) ani.ui_onClick( null, null ); 
    }

    /// <summary>
    /// Tween arrays are first rebuilt with copies living on this object, then clicks are hooked
    /// through Common_Expand.onGui, and finally the component becomes visible to group calls.
    /// </summary>
    void Awake()
    {
        initTween( _default );
        initTween( _click );
        initTween( _out );
        initTween( _in );        

        Common_Expand.onGui( this.gameObject ).click += this.ui_onClick;

        Aux_BtnAni.reg( this );
    }

    /// <summary>
    /// Leaves the tag group so later group calls skip this component.
    /// </summary>
    void OnDestroy()
    {        
        Aux_BtnAni.remove( this );
    }



    // Use this for initialization
    void Start()    
    {                
        // The transform is captured here and written back inside the deferred call, because
        // disableAll(true) replays every enabled tween before switching it off, and those tweens
        // may have changed position, rotation or scale.
        var trans = transform;
        var oriPos = trans.localPosition;
        var oriRot = trans.localRotation;
        var oriScale = trans.localScale;

        Common_Expand.delayCall( this, ()=>{            
            disableAll(   );

            trans.localPosition = oriPos;
            trans.localRotation = oriRot;
            trans.localScale = oriScale;
            
            if ( _autoStart ) this.ui_in(  );
        }, 0 );
    }

    /// <summary>
    /// Each tween on a different GameObject is replaced in the array by a new component of the same
    /// type added here and filled by copyTo, so later replays act on this object; tweens already
    /// here are kept as they are.
    /// </summary>
    void initTween(Tween[] tweenList)
    {
        for ( int i = 0; i < tweenList.Length; ++i )
        {
            if ( tweenList[i].gameObject != this.gameObject )
            {
                Tween n  = gameObject.AddComponent( tweenList[i].GetType( ) ) as Tween;
                tweenList[i].copyTo( n );
                tweenList[i] = n;
            }
        }
    }

    /// <summary>
    /// Filled on the first disableAll call, in the order in, out, default, click; a tween listed in
    /// two arrays appears twice.
    /// </summary>
    List<Tween> _allTween;
    /// <summary>
    /// Switches off every enabled tween and skips disabled ones. With reset true (only from Start)
    /// each is replayed first; ui_out and ui_onClick pass false to stop running tweens without
    /// replaying them.
    /// </summary>
    void disableAll( bool reset = true )
    {
        if ( null == _allTween  )
        {
            _allTween = new List<Tween>( _in.Length + _out.Length + _default.Length + _click.Length );
            if ( 0 < _in.Length ) _allTween.AddRange( _in );
            if ( 0 < _out.Length ) _allTween.AddRange( _out );
            if ( 0 < _default.Length ) _allTween.AddRange( _default );
            if ( 0 < _click.Length ) _allTween.AddRange( _click );
        }

        foreach ( Tween tween in _allTween )
        {
            if ( tween.enabled )
            {
                if ( reset ) tween.replay();
                tween.enabled = false;
            }
        }

    }

    /// <summary>
    /// True while an enter or exit sequence runs; click sequences leave it alone.
    /// </summary>
    bool _inTween;    
    public bool rInTween{ get { return _inTween; } }

    /// <summary>
    /// Removing all end listeners first stops closures from earlier sequences firing here. With 2
    /// enter tweens, the second end event replays the default set, runs endCall and clears
    /// _inTween. With no enter tweens the default set and endCall run at once and _inTween is not
    /// set.
    /// </summary>
    public void ui_in( System.Action endCall = null )
    {                 
        
        if ( 0 < _in.Length )
        {            
            _inTween = true;
            int endCount = 0;
            UnityAction fullEndCall = ()=>{
                ++endCount;

                if ( endCount == _in.Length )
                {                    
                    foreach ( Tween tween in _default ) tween.replay();
                    if ( null != endCall ) endCall();
                    _inTween = false;  
                }
            };
            foreach ( var tween in _in ){ 
                tween._onEnd.RemoveAllListeners( ); 
                tween._onEnd.AddListener( fullEndCall ); 
                tween.replay();
            }
        }
        else
        {
            foreach ( Tween tween in _default ) tween.replay();
            if ( null != endCall ) endCall();
        }        
    }

    /// <summary>
    /// Stops running tweens without replay, then plays the exit set with the same end counting as
    /// ui_in; the default set is not restarted afterwards. With no exit tweens endCall runs
    /// immediately.
    /// </summary>
    public void ui_out( System.Action endCall = null )
    {
        disableAll( false );

        if ( 0 < _out.Length )
        {               
            _inTween = true;
            int endCount = 0;
            UnityAction fullEndCall = ()=>{
                ++endCount;
                if ( endCount == _out.Length )
                {                    
                    if ( null != endCall ) endCall();
                    _inTween = false;
                   
                }
            };
            foreach ( var tween in _out ) { 
                tween._onEnd.RemoveAllListeners( );  
                tween._onEnd.AddListener( fullEndCall ); 
                tween.replay( ); 
            }
        }
        else
        {
            if ( null != endCall ) endCall();
        }
    }

    /// <summary>
    /// Does nothing without click tweens. Otherwise it stops running tweens, replays the click set
    /// and restarts the default set once every click tween has ended; it takes no end callback and
    /// never touches _inTween.
    /// </summary>
    public void ui_onClick( GameObject sender, PointerEventData e )
    {                                
        if ( 0 < _click.Length )            
        {    
            disableAll( false );  

            int endCount = 0;
            UnityAction fullEndCall = ()=>{
                ++endCount;
                if ( endCount == _click.Length )
                {                    
                    foreach ( Tween tween in _default ) tween.replay();
                }            
            };

            foreach( var tween in _click )
            {
                tween._onEnd.RemoveAllListeners( );
                tween._onEnd.AddListener( fullEndCall );                  
                tween.replay();            
            }

        }
    }

    
}
