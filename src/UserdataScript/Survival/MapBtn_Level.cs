/*
 * Shows one level button on the map, and all of its state comes from the rwIndex setter. Setting
 * the index writes the 1-based label and picks a font size by label length. It then reads saved
 * game data to style the button as passed, current or locked. Passed and current buttons get star
 * sprites. When a new level has just opened, the setter clones the serialized template tweens onto
 * the object and replays them as an intro.
 */
using UnityEngine;
using System;
using CommonCode;


[Serializable]
public class Map_BtnLevelCfg
{
    public Color _colorPassed;
    public Color _colorCur;
    public Sprite _frameSprPassed;
    public Sprite _frameSprCur;
    public Sprite _starSprGet;
}

public class Map_BtnLevel : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image _frame;


    [SerializeField]
    private UnityEngine.UI.Text _mapId;

    [SerializeField]
    private UnityEngine.UI.Image _lock;

    [SerializeField]
    private UnityEngine.UI.Image[] _stars;


    [SerializeField]
    private Map_BtnLevelCfg _cfg;
    private Map_BgCloud _onCloud;

    [SerializeField]
    private Tween[] _in;

    ///////////////////////////////////////////////////////////////

    int _index = -1;
    public int rwIndex 
    {
        get { return _index; }

        set
        {
            _index = value;
            _mapId.text = (_index+1).ToString();
            // Labels up to 99 use the largest font, and labels up to 999 use the middle one.
            if ( _index < 99 ) 
            {
                _mapId.fontSize = 128;
            }
            else if ( _index < 999 )
            {
                _mapId.fontSize = 116;
            }
            else 
            {
                _mapId.fontSize = 96;
            }

            // Zero-based index of the latest unlocked level.
            int lastLevelIndex = M_GameData.getLastLevel() - 1;

            // Treated as passed in test mode, or before the latest level, or when the final level
            // is reached and already has stars.
            if (    M_Functions.IsTestMod || 
                    _index < lastLevelIndex ||
                    (   M_GameData.getLastLevel() == Vals.Inst._totalLevelCount && 
                        M_GameData.getLevelStar(Vals.Inst._totalLevelCount) > 0
                    )
                )
            {
                _frame.sprite = _cfg._frameSprPassed;
                int starCount = M_GameData.getLevelStar( _index+1 );
                // Caps the loop at three star images even if more stars are stored.
                starCount = Mathf.Min(3, starCount);

                for ( int i=0; i<starCount; ++i ) 
                    _stars[i].sprite = _cfg._starSprGet;
            }
            else
            {
                if ( _index == lastLevelIndex ) 
                {
                    _mapId.color = _cfg._colorCur;
                    int starCount = M_GameData.getLevelStar(_index+1);
                    starCount = Mathf.Min(3,starCount);

                    for ( int i=0; i<starCount; ++i )
                        _stars[i].sprite = _cfg._starSprGet;

                    if ( M_GameData.getIsOpenNewLevel() )
                    {
                        for ( int i=0, c=_in.Length; i<c; ++i )
                        {
                            // Each template is cloned as a new component and its settings are
                            // copied across. Replay goes through delayCall with zero delay rather
                            // than being called directly.
                            Tween tween = gameObject.AddComponent( _in[i].GetType() ) as Tween;
                            _in[i].copyTo( tween );

                            this.delayCall(()=>{ tween.replay(); }, 0);
                        }
                    }
                }
                else 
                {
                    _lock.gameObject.SetActive(true);
                    _mapId.gameObject.SetActive(false);
                    _frame.gameObject.SetActive(false);

                    // Locked buttons animate only when the new latest index starts a 30-level
                    // block and this button lies inside that block. For example, last level 31
                    // gives index 30 and block 30..59, so buttons below 60 animate.
                    if (    M_GameData.getIsOpenNewLevel() &&
                            (M_GameData.getLastLevel()-1) % 30 == 0 &&
                            _index < (M_GameData.getLastLevel()-1) / 30 * 30 + 30
                        )
                    {
                        for ( int i=0, c=_in.Length; i<c; ++i )
                        {
                            Tween tween = gameObject.AddComponent( _in[i].GetType() ) as Tween;
                            _in[i].copyTo( tween );

                            // Staggers buttons by 0.03 s per step within the block, e.g. index 35
                            // waits 0.3 + 5 × 0.03 = 0.45 s.
                            tween.setDelay( 0.3f + (_index - (M_GameData.getLastLevel()-1) / 30 * 30) * 0.03f );
                            this.delayCall(()=>{ tween.replay(); }, 0);
                        }
                    }
                }


                // In both the current and locked cases the star images end up hidden.
                for ( int i=0; i<_stars.Length; ++i ) _stars[i].gameObject.SetActive(false);
            }
        }
    }
    public Map_BgCloud rwOnCloud { get { return _onCloud; } set { _onCloud = value; } }

}
